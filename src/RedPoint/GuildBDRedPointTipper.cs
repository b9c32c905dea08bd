/*
 * Shows a guild boss donation red point that is gated on guild level 2 or higher. The role's
 * guildRedPointBossDonateCallBack reports whether a donation is possible, and a GuildName property
 * binding reacts to changes of the guild name. Each handler either forces a refresh, where
 * OnEvaluate always passes true, or calls Update(false). The node registers with
 * RedPointTiperManager under GuildBossDonateRedPointTipper on init and unregisters on release.
 */
using Galletro.PetBehavior;
using Galletro.Client;
using Galletro.Client.Core;

namespace RedPoint
{
    public class GuildBDRedPointTipper : RPTTreeNode
    {
        private string guildName = string.Empty;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Guild;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.GuildBossDonateRedPointTipper, this, 0);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.GuildBossDonateRedPointTipper, 0);
        }
        protected override void SetListeners()
        {
            // 初始化参数
            if(ObjectManager.mRole!=null)
            {
                // The stored name is the baseline that OnGuildNameChange compares against, so it
                // is read before the binding is added.
                ObjectManager.mRole.mDataObject.QueryPropString("GuildName", ref guildName);
                // 添加事件响应监听
                BindPropManager.BindProp(ObjectManager.mRole, "GuildName", OnGuildNameChange);
                // The GuildName binding and this callback are both removed in UnsetListeners.
                ObjectManager.mRole.guildRedPointBossDonateCallBack.AppendCalls(OnRedPointChange);

            }

        }

        protected override void UnsetListeners()
        {
            if(ObjectManager.mRole!=null)
            {
                BindPropManager.UnBindProp(ObjectManager.mRole, "GuildName", OnGuildNameChange);
                ObjectManager.mRole.guildRedPointBossDonateCallBack.RemoveCalls(OnRedPointChange);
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

            // 能否捐献的状态发生变化
            int canDonate = (int)args[0];
            // Example: args[0] = 1 with guild level 1 still turns the point off; a refresh needs
            // both flag 1 and a guild level of 2 or higher.
            if(canDonate == 1 && ObjectManager.mRole.guildInfo.level>=2)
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
                // An unchanged name does nothing. Below guild level 2 the stored name is not
                // updated either, so a later change made at level 2 still compares against the
                // older name.
                if(this.guildName != name && ObjectManager.mRole.guildInfo.level>=2)
                {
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
            else
            {
                Update(false);
            }
        }
    }
}
