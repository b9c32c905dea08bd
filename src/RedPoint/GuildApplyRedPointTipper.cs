/*
 * Shows a guild application red point driven by the role's guildRedPointApplyCallBack. A first
 * argument of 1 forces a refresh, and OnEvaluate always passes true; any other value turns the
 * point off directly.
 */
namespace RedPoint
{
    public class GuildApplyRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Guild;   
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.guildRedPointApplyCallBack.AppendCalls(OnRedPointChange);
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.guildRedPointApplyCallBack.RemoveCalls(OnRedPointChange);
        }

        protected override void OnEvaluate()
        {
            Update(true);
        }

        private void OnRedPointChange(params object[] args)
        {
            // Empty argument arrays are ignored, and the state stays as it was.
            if (args.Length == 0)
                return;

            int state = (int)args[0];
            if(state == 1)
            {
                ForceRefresh();
            }
            else
            {
                Update(false);
            }
        }
    }
}
