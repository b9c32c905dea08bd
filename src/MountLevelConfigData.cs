/*
 * Looks up mount level rows by level; a level with no row is logged as an error and returns null.
 */
using CSProtocol;

public class MountLevelConfigData : TemplateDict<int, MountLevelConfigTpl>
{
		public override void Init ()
		{
				base.Init ();
		}

		public MountLevelConfigTpl GetMountLevelConfig (int level)
		{
				if (this.HasTemplate (level)) {
						return this.GetTemplate (level);
				} else {
						LogSystem.LogError (new object[]{" Dont have MountLevelConfig!  Sure this id TopLevel!  Level：" + level});
				}
				return null;
		}
}
