/// <summary>
/// 
/// 本类用于处理系统“公示表”对应的数据类型 AuctionClient,管理，并处理系统相关功能。
/// 如需构建或初始化数据，请重载相关方法。
/// 使用本类对象的地方不应该直接缓存本类对象。如果确实需要缓存，那么需要同时缓存templates属性。否则在热更新或者开发中可能会出现不同步的问题。
/// AuctionClientData 插件生成的类，你可以直接使用它
/// AuctionClient 插件生成的类，你可以直接使用它
/// </summary>
public class AuctionClientData : TemplateDict<int,AuctionClient>
    {
		
		///<summary>
		///AuctionClientData 构造函数
		///</summary>
		public AuctionClientData()
		{
		}

	}
