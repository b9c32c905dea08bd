/*
 * A dictionary of MountFeedingConfig rows whose row hook only passes each row to the base.
 */
using CSProtocol;

public class MountFeedingConfigData : TemplateDict<string, MountFeedingConfig>
{
		public override void Init ()
		{
				base.Init ();
		}

		protected override void OnRowFinished (MountFeedingConfig template)
		{
				base.OnRowFinished (template);
		}
}
