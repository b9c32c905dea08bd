/*
 * Shows a guild donation red point from the role's guildRedPointDonateCallBack. A first argument
 * of 1 forces a refresh, where OnEvaluate always passes true, while any other value clears the
 * point. A GuildName binding clears the point when the name becomes empty and refreshes it when
 * the name changes to another non-empty value. This node has no guild level check and does not
 * register with RedPointTiperManager.
 */
using Galletro.PetBehavior;
using Galletro.Client;
using Galletro.Client.Core;

namespace RedPoint
{
    public class GuildNDRedPointTipper : RPTTreeNode
    {
        private string guildName = string.Empty;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Guild;
        }

        protected override void SetListeners()
        {
            if(ObjectManager.mRole!=null)
            {
                // Reads the current name as the comparison baseline before the binding is added.
                ObjectManager.mRole.mDataObject.QueryPropString("GuildName", ref guildName);

                // 添加事件响应监听
                ObjectManager.mRole.guildRedPointDonateCallBack.AppendCalls(OnRedPointChange);
                BindPropManager.BindProp(ObjectManager.mRole, "GuildName", OnGuildNameChange);
            }
        }

        protected override void UnsetListeners()
        {
            if(ObjectManager.mRole!=null)
            {
                ObjectManager.mRole.guildRedPointDonateCallBack.RemoveCalls(OnRedPointChange);
                BindPropManager.UnBindProp(ObjectManager.mRole, "GuildName", OnGuildNameChange);
            }
        }

        protected override void OnEvaluate()
        {
            Update(true);
        }

        private void OnRedPointChange(params object[] args)
        {
            if (args.Length == 0)
                return;

            int donateState = (int) args[0];
            // 如果是可捐献状态
            if(donateState == 1)
            {
                ForceRefresh();
            }
            else
            {
                Update(false);
            }
        }

        private void OnGuildNameChange(IGameSceneObject obj)
        {
            if(ObjectManager.mRole!=null)
            {
                string name = string.Empty;
                ObjectManager.mRole.mDataObject.QueryPropString("GuildName", ref name);
                // Example: going from "A" to "" stores "" and calls Update(false), going from ""
                // to "B" stores "B" and forces a refresh, and reporting the same name twice does
                // nothing.
                if(this.guildName != name)
                {
                    // 说明更换公会了需要刷新,或者更换公会
                    guildName = name;
                    if(string.IsNullOrEmpty(name))
                    {
                        Update(false);
                    }
                    else
                    {
                        ForceRefresh();
                    }
                }
            }
        }
    }
}
