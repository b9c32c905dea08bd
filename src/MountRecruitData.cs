/*
 * A dictionary of MountRecruitTpl rows keyed by integer, with no added logic.
 */
using CSProtocol;

public class MountRecruitData : TemplateDict<int, MountRecruitTpl>
{
		public override void Init()
		{
				base.Init();
		}
}
