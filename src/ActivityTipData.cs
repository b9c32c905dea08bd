/// <summary>
/// 
/// 本类用于处理系统“活动提示”对应的数据类型 ActivityTip,管理，并处理系统相关功能。
/// 如需构建或初始化数据，请重载相关方法。
/// 使用本类对象的地方不应该直接缓存本类对象。如果确实需要缓存，那么需要同时缓存templates属性。否则在热更新或者开发中可能会出现不同步的问题。
/// ActivityTipData 插件生成的类，你可以直接使用它
/// ActivityTip 插件生成的类，你可以直接使用它
/// </summary>
public class ActivityTipData : TemplateDict<int,ActivityTip>
    {
		
		///<summary>
		///ActivityTipData 构造函数
		///</summary>
		public ActivityTipData()
		{

		}



	}
