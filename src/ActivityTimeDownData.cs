/*
 * Looks up a day's activity schedule by the weekUnit value that each ActivityTimeDownTpl returns
 * from GetKey, and can also find one activity of a given type within that day.
 */
using Meta;
using System.Collections.Generic;
/// <summary>
/// 
/// 本类用于处理系统“活动时刻表”对应的数据类型 ActivityTimeDownTpl,管理，并处理系统相关功能。
/// 如需构建或初始化数据，请重载相关方法。
/// 使用本类对象的地方不应该直接缓存本类对象。如果确实需要缓存，那么需要同时缓存templates属性。否则在热更新或者开发中可能会出现不同步的问题。
/// ActivityTimeDownData 插件生成的类，你可以直接使用它
/// ActivityTimeDownTpl 插件生成的类，你可以直接使用它
/// ActivityUnit 插件生成的类，你可以直接使用它
/// </summary>
public class ActivityTimeDownData : TemplateDict<int,ActivityTimeDownTpl>
    {
		
		///<summary>
		///ActivityTimeDownData 构造函数
		///</summary>
		public ActivityTimeDownData()
		{
		}

        /// <summary>
        /// 初始化方法，数据表构造、加载、与数据关系建立完成后自动回调/调用。
        /// 请在本函数内进行与系统相关的以及跨表间逻辑初始化。
        /// 本函数为重写函数，您可以更改他的内容，并且不需要调用基类对应方法。但是强烈建议您不要更改方法定义，若确实需要更改亦不能移除它。
        /// </summary>
        public override void Init()
        {
    		base.Init();
        }

        /// <summary>
        /// 通过周几的参数获得活动单元
        /// </summary>
        public ActivityTimeDownTpl GetActivityUnits(int day)
        {
            // Checking HasTemplate first turns a missing day into a null result.
            if (HasTemplate(day))
            {
                return GetTemplate(day);
            }
            return null;
        }

        /// <summary>
        /// 通过周几和类型的参数获得活动单元
        /// </summary>
        public ActivityUnit GetActivityUnit(int day, int type)
        {
            if (HasTemplate(day))
            {
                List<ActivityUnit> units = GetTemplate(day).Units;
                // Scans in list order and returns the first unit whose Type matches, so a later
                // unit with the same type is never reached.
                for (int i = 0; i < units.Count; i++)
                {
                    if (units[i].Type == type)
                        return units[i];
                }
            }
            // Null covers both a missing day and a day with no unit of that type.
            return null;
        }

	}
