/*
 * Tracks three guild activity flags and shows red when any of them is set; Convert maps BOSS,
 * DINNER and Break to slots 0, 1 and 2. SetListeners reads the role's GuildName, binds changes to
 * it, appends OnRedPointChange to the role's guildActivityStateCallBack, and then sends two server
 * queries. OnRedPointChange stores the flag in the activity's slot and ORs all slots into the node
 * state. A guild-name change either clears the state or forces a refresh. The node registers with
 * RedPointTiperManager on init and unregisters on release.
 */
using Galletro.PetBehavior;
using Galletro.Client;
using Galletro.Client.Core;
using RedPoint;

public class GuildActivityRedPointTipper : RPTTreeNode
{
    /// <summary>
    /// Indexed by Convert's result, so the array's length must cover every index Convert can
    /// return.
    /// </summary>
    private bool[] guildActivityStates;

    private string guildName = string.Empty;

    protected override void OnInit()
    {
        funcType = CRoleObject.FuncType.Guild;
        guildActivityStates = new bool[3]; // 需要扩充的请在此进行修改
        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.GuildActivityRedPointTipper, this, 0);
    }

    protected override void OnRelease()
    {
        Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.GuildActivityRedPointTipper, 0);
    }

    protected override void SetListeners()
    {
        if(ObjectManager.mRole != null)
        {
            // 初始化参数
            ObjectManager.mRole.mDataObject.QueryPropString("GuildName", ref guildName);

            // 添加事件响应监听
            BindPropManager.BindProp(ObjectManager.mRole, "GuildName", OnGuildNameChange);
            ObjectManager.mRole.guildActivityStateCallBack.AppendCalls(OnRedPointChange);

            // 发送一条数据可用的请求
            MessageHandler.OnLogicQueryGuildBossActivity();
            // The queries go out after the callback is appended, so a reply that arrives through
            // guildActivityStateCallBack finds the handler already in place.
            MessageHandler.OnLogincQueryDancerState();
        }
    }
    
    protected override void UnsetListeners()
    {
        if(ObjectManager.mRole != null)
        {
            ObjectManager.mRole.guildActivityStateCallBack.RemoveCalls(OnRedPointChange);
        }
    }

    protected override void OnEvaluate()
    {
        Update(true);
    }

    private void OnRedPointChange(params object[] args)
    {
        // Expects exactly two arguments, an activity mode and a flag; any other count is ignored
        // and the state is left unchanged.
        if (args.Length != 2)
            return;

        // 考虑到服务器发送状态可能存在时序问题，改用下别的刷新机制
        int index = Convert((GuildActivityMode)(int)args[0]);
        // Example: args (DINNER, 1) sets slot 1 to true, and with slots 0 and 2 false the OR loop
        // gives true; a later (DINNER, 0) brings the state back to false.
        int flag = (int) args[1];
        guildActivityStates[index] = flag==1;
        bool state = false;
        for(int i=0; i<guildActivityStates.Length; ++i)
        {
            state |= guildActivityStates[i];
        }
        Update(state);
    }

    private void OnGuildNameChange(IGameSceneObject obj)
    {
        if(ObjectManager.mRole!=null)
        {
            string name = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("GuildName", ref name);
            // Nothing happens unless the name differs from the stored one and guildInfo.level is
            // at least 2; in that case an empty new name turns the point off and any other name
            // forces a refresh.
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

    public int Convert(GuildActivityMode mode)
    {
        switch(mode)
        {
            case GuildActivityMode.BOSS:
                return 0;
            case GuildActivityMode.DINNER:
                return 1;
            case GuildActivityMode.Break:
                return 2;
            default:
                // Modes outside the three cases map to slot 0, so they share the BOSS flag.
                return 0;
        }
    }
    
    public void GetRedPointsState()
    {
        base.Action();
    }
}
