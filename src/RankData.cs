using System;

public class RankData
{
	/// <summary>
	/// 排行榜一条数据
	/// </summary>
	public class RankInfo : IComparable{
		
		public int totleNum;			// 总数
		public int localNum;			// 本服排名
		
		public string uid;				// 角色id
		public string roleName;			// 角色名
		public int job;					// 职业
		public int sex;					// 性别
		public int nation;				// 国家
		public object info;				// 信息
		public int online;
		public RoleModel modelInfo;		// 角色模型数据
		public int power;				// 战力
		public int account;				// 账户 
		public int level;				// 角色等级
        
		public int arenaState;			//角色状态
		
		public int roleFlag;			//角色小旗帜

		public string arena_sn;			// 跨服id
		
		public string petId;
		public int petScore;


		public RankInfo() {
		}

		/// <summary>
		/// Throws if other is not a RankInfo, and a null other throws NullReferenceException.
		/// </summary>
		public int CompareTo (object other) {
			int otherInt = ((RankInfo)other).localNum;
			if (this.localNum > otherInt) 
				return 1;
			else if (this.localNum < otherInt) 
				return -1;
			else 
				return 0;
		}
	}
	
}
