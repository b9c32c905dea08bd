/*
 * Hosts the red packet window: three tabs (world, nation, guild) whose lists come from server
 * requests, a pooled list of RedPacketItem rows, send buttons that open a sending sub panel, and a
 * success popup. A tab click asks MessageHandler for a list, and the reply arrives through
 * RefreshRPItems, which sorts the packets and rebuilds the rows. Take replies arrive through
 * OnSuccessTake and OnFailedTake, which find the row by uid. The public isC2Sing flag is shared
 * with the rows and sub panels to block new requests while one is pending, and each reply handler
 * clears it.
 */
using Games.GlobeDefine;
using GCGame.Table;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RedPacketPanel : PanelLogic
{
    /// <summary>
    /// Values double as indices into subUIs, so RP, PW and Rank map to slots 0, 1 and 2.
    /// </summary>
    public enum SubUIType
    {
        RP = 0,
        PW,
        Rank,
        Success,
    }
    private Transform redpacketItemParent;
    private GameObject successPanel;
    private UnityEngine.UI.Text textSuccess;
    private GameObject helpPanel;
    private UnityEngine.UI.Text textHelp;


    private Transform selected;//选择中的区域框
    private UnityEngine.UI.Button btnWorld;
    private UnityEngine.UI.Button btnCamp;
    private UnityEngine.UI.Button btnGuild;
    private GameObject emptyImg;

    /// <summary>
    /// Sub panels are created on demand and indexed by SubUIType; Success is drawn by successPanel
    /// instead.
    /// </summary>
    SubPanelLogic[] subUIs;
    private List<RedPacketItem> listRedPacketItems;
    /// <summary>
    /// Parallel to listRedPacketItems: entry i is the uid shown by row i, which lets replies that
    /// carry only a uid find their row.
    /// </summary>
    private List<string> listRedPacketUid;

    /// <summary>
    /// True while a request is pending; the rows, the tabs and the password panel check or set it,
    /// and the reply handlers clear it.
    /// </summary>
    public bool isC2Sing = false;

    /// <summary>
    /// Starts at the MAX value so that the first tab click is not taken for the tab already shown.
    /// </summary>
    private SendRPType curRPType = SendRPType.MAX_RED_PACKET_TYPE_NUM;

    public SendRPType CurRpType
    {
        get { return curRPType; }
    }

    public RedPacketPanel()
        : base("RedPacketPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        subUIs = new SubPanelLogic[3];
        listRedPacketItems = new List<RedPacketItem>();
        listRedPacketUid = new List<string>();

        redpacketItemParent = Extensions.FindChild<Transform>(gameObject, "Root/BG/Middle/Scroll View/Viewport/Content");
        selected = Extensions.FindChild<Transform>(gameObject, "Root/BG/Middle/WorldRPBtn/Selected");
        emptyImg = Extensions.FindChild(gameObject, "Root/BG/Middle/Scroll View/EmptyImg");

        // The template row gets its RedPacketItem component here and then seeds the item pool that
        // RefreshRPItems pops from.
        GameObject _RedPacketItem = Extensions.FindChild(gameObject, "RedPacketItem");
        _RedPacketItem.AddComponent<RedPacketItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_RedPacketItem, _RedPacketItem);

        btnWorld = Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Middle/WorldRPBtn");
        btnCamp = Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Middle/CampRPBtn");
        btnGuild = Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Middle/GuildRPBtn");
        BindButton(btnWorld, OnClickWorldRPBtn, ButtonAniType.shake);
        BindButton(btnCamp, OnClickCampRPBtn, ButtonAniType.shake);
        BindButton(btnGuild, OnClickGuildRPBtn, ButtonAniType.shake);
        BindButton(Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Bottom/SendWorldRPBtn"), OnClickSendWorldRPBtn, ButtonAniType.shake);
        BindButton(Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Bottom/SendCampRPBtn"), OnClickSendCampRPBtn, ButtonAniType.shake);
        BindButton(Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Bottom/SendGuildRPBtn"), OnClickSendGuildRPBtn, ButtonAniType.shake);
        BindButton(Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Up/CloseBtn"), HideSelf, ButtonAniType.shake);
        BindButton(Extensions.FindChild<UnityEngine.UI.Button>(gameObject, "Root/BG/Middle/HelpBtn"), OpenHelpPanel, ButtonAniType.shake);

        successPanel = Extensions.FindChild(gameObject, "Root/SuccessPanel");
        textSuccess = Extensions.FindChild<UnityEngine.UI.Text>(successPanel, "BG/Content");
        // Both the confirm button and the backdrop button close the success popup; the help popup
        // below works the same way.
        BindButton(Extensions.FindChild<UnityEngine.UI.Button>(successPanel, "BG/ConfirmBtn"),()=> { successPanel.SetActive(false); },ButtonAniType.shake);
        BindButton(successPanel.GetComponent<Button>(),()=> { successPanel.SetActive(false); },ButtonAniType.shake);

        helpPanel = Extensions.FindChild(gameObject, "Root/HelpPanel");
        textHelp = Extensions.FindChild<UnityEngine.UI.Text>(helpPanel, "BG/TipText");
        BindText(textHelp, TextManager.GetUIString("RedPacketPanel_HelpTips"));
        BindButton(helpPanel.GetComponent<Button>(), ()=> { helpPanel.SetActive(false); }, ButtonAniType.shake);
        BindButton(Extensions.FindChild<UnityEngine.UI.Button>(helpPanel,"CloseBtn"), ()=> { helpPanel.SetActive(false); }, ButtonAniType.shake);

    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // A single argument is an int tab type; anything else opens the world tab.
        if (showParams.Length == 1)
        {
            SendRPType rt = (SendRPType)((int)showParams[0]);
            OpenTab(rt);
        }
        else
        {
            OnClickWorldRPBtn();
        }
        
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Closing releases every row, clears the uid index, destroys the row pool and clears the
        // red packet tip on the main panel.
        if (listRedPacketItems != null && listRedPacketItems.Count > 0)
        {
            for (int i = 0; i < listRedPacketItems.Count; i++)
            {
                listRedPacketItems[i].Close();
            }
            listRedPacketItems.Clear();
        }
        if (listRedPacketUid != null)
        {
            listRedPacketUid.Clear();
        }
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_RedPacketItem);
        PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (panel != null)
        {
            panel.SetRedPacketTip(false);
        }
    }

    public void RefreshRPItems(List<RedPacketInfo> list)
    {
        // A list reply ends the pending request, including one set by a camp or guild tab click.
        isC2Sing = false;
        emptyImg.SetActive(list.Count == 0);
        listRedPacketUid.Clear();
        // Sorting happens in place before rows are reused, so the rows show unclaimed packets
        // first.
        SortRP(ref list);
        int lastCount = listRedPacketItems.Count;
        if (list == null || listRedPacketItems == null)
        {
            return;
        }
        // Rows are pooled: only the difference in count is popped or pushed, and then every row is
        // reopened with the new data.
        if (list.Count > lastCount)
        {
            for (int i = 0; i < list.Count - lastCount; i++)
            {
                RedPacketItem rpItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_RedPacketItem).GetComponent<RedPacketItem>();
                rpItem.Init();
                rpItem.redpacketPanel = this;
                rpItem.transform.AttachTo(redpacketItemParent);
                listRedPacketItems.Add(rpItem);
            }
        }
        else if (list.Count < lastCount)
        {
            // Rows are removed from the front, highest index first so the remaining indexes stay
            // valid. Example: 5 rows and 3 packets remove index 1 and then 0, leaving 3 rows.
            for (int i = lastCount - list.Count - 1; i >= 0; i--)
            {
                GameObject removeGo = listRedPacketItems[i].gameObject;
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_RedPacketItem, removeGo);
                listRedPacketItems.RemoveAt(i);
            }
        }
        for (int i = 0; i < listRedPacketItems.Count; i++)
        {
            // Open redraws each reused row with its new packet, and the uid list is rebuilt in the
            // same order.
            listRedPacketItems[i].Open(list[i]);
            listRedPacketUid.Add(list[i].uid);
        }
    }

    public void OnSuccessTake(string uid,int count)
    {
        isC2Sing = false;
        if (listRedPacketUid == null)
        {
            return;
        }
        int index = listRedPacketUid.IndexOf(uid);
        // The success popup with the amount appears even when the uid no longer matches a row.
        OpenSubUI(SubUIType.Success, count);

        if (listRedPacketItems == null || index > listRedPacketItems.Count - 1 || index < 0)
        {
            return;
        }
        // Refresh(true) redraws the row as received and plays the gift effect.
        listRedPacketItems[index].Refresh(true);
    }
    
    public void OnFailedTake(string uid,int reason)
    {
        isC2Sing = false;
        if (listRedPacketUid == null)
        {
            return;
        }
        int index = listRedPacketUid.IndexOf(uid);
        if (listRedPacketItems == null || index > listRedPacketItems.Count - 1 || index < 0)
        {
            return;
        }
        RedPacketItem rpItem = listRedPacketItems[index];
        // No specific reason or a missing packet closes the row and removes it from both lists;
        // empty marks it opened with none left; a wrong key only shows a message; other codes do
        // nothing beyond clearing the pending flag.
        switch ((TakeRPResult)reason)
        {
            case TakeRPResult.TRPR_NONE_FAILED:
            case TakeRPResult.TRPR_FAILED_NOT_EXIST:
                rpItem.Close();
                listRedPacketItems.Remove(rpItem);
                listRedPacketUid.Remove(uid);
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_NotExist"), true);
                break;
            case TakeRPResult.TRPR_FAILED_EMPTY:
                rpItem.Refresh(true,true);
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_IsEmpty"), true);
                break;
            case TakeRPResult.TPPR_FAILED_WRONG_KEY:
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_KeyError"), true);
                break;
            default:
                break;
        }
    }

    public void OnAddRedPacket(int type)
    {
        // A new packet notice refetches only when it matches the open tab; other tabs load their
        // list when clicked.
        if ((int)curRPType == type)
        {
            MessageHandler.OnLogicRequstRedPacketList(type);
        }

    }

    private void OpenHelpPanel()
    {
        helpPanel.SetActive(true);
    }

    private void OnClickWorldRPBtn()
    {
        // Clicking the current tab, or clicking while a request is pending, does nothing.
        if (curRPType != SendRPType.WORLD_RED_PACKET && !isC2Sing)
        {
            MessageHandler.OnLogicRequstRedPacketList((int)SendRPType.WORLD_RED_PACKET);
            curRPType = SendRPType.WORLD_RED_PACKET;
            selected.AttachTo(btnWorld.transform);
            // The selection frame is moved under the clicked button at sibling index 1, which
            // draws it above that button's first child.
            selected.SetSiblingIndex(1);
        }
    }

    private void OnClickCampRPBtn()
    {
        // Players without a nation get a message and are sent to the world tab instead.
        if (ObjectManager.mRole == null || ObjectManager.mRole.Nation == (int)ENationType.NationType_None)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_NationNone"), true);
            OnClickWorldRPBtn();
            return;
        }
        if (curRPType != SendRPType.NATION_RED_PACKET && !isC2Sing)
        {
            MessageHandler.OnLogicRequstRedPacketList((int)SendRPType.NATION_RED_PACKET);
            curRPType = SendRPType.NATION_RED_PACKET;
            // Set here so the tab stays locked until RefreshRPItems clears it when the list
            // arrives.
            isC2Sing = true;
            selected.AttachTo(btnCamp.transform);
            selected.SetSiblingIndex(1);
        }
    }

    private void OnClickGuildRPBtn()
    {
        // Players with an empty guild name get a message and fall back to the world tab.
        if (ObjectManager.mRole == null || string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_GuildNone"), true);
            OnClickWorldRPBtn();
            return;
        }
        if (curRPType != SendRPType.GUILD_RED_PACKET && !isC2Sing)
        {
            MessageHandler.OnLogicRequstRedPacketList((int)SendRPType.GUILD_RED_PACKET);
            curRPType = SendRPType.GUILD_RED_PACKET;
            isC2Sing = true;
            selected.AttachTo(btnGuild.transform);
            selected.SetSiblingIndex(1);
        }
    }

    private void OnClickSendWorldRPBtn()
    {
        // Sending needs the configured level; a send button opens the RP sub panel with the packet
        // type as its argument.
        if (ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("RedPacketLevelLimit"))
        {
            OpenSubUI(SubUIType.RP, SendRPType.WORLD_RED_PACKET);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_LevelLow"),true);
        }
    }

    private void OnClickSendCampRPBtn()
    {
        if (ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("RedPacketLevelLimit"))
        {
            // Nation membership is checked only after the level check passes.
            if (ObjectManager.mRole == null || ObjectManager.mRole.Nation == (int)ENationType.NationType_None)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_NationNone"), true);
                return;
            }
            OpenSubUI(SubUIType.RP, SendRPType.NATION_RED_PACKET);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_LevelLow"), true);
        }
    }

    private void OnClickSendGuildRPBtn()
    {
        if (ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("RedPacketLevelLimit"))
        {
            if (ObjectManager.mRole == null || string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_GuildNone"), true);
                return;
            }
            OpenSubUI(SubUIType.RP, SendRPType.GUILD_RED_PACKET);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_LevelLow"), true);
        }
    }
    public void OpenSubUI(SubUIType type, params object[] args)
    {
        // Success with exactly one argument, the amount, fills the popup's text and never reaches
        // subUIs.
        if (type == SubUIType.Success && args.Length == 1)
        {
            successPanel.SetActive(true);
            BindText(textSuccess, string.Format(TextManager.GetUIString("RedPacketPanel_SuccessTakeContent"),args[0]));
            return;
        }
        int i = (int)type;
        // Each sub panel is created on first use by adding its component to a fixed child object;
        // it is linked back to this panel, initialized and cached by enum index.
        if (subUIs[i] == null)
        {
            switch (type)
            {
                case SubUIType.RP:
                    SubRPPanel rpPanel = Extensions.FindChild(gameObject, "Root/RedPacketPanel").AddComponent<SubRPPanel>();
                    rpPanel.redPacketPanel = this;
                    rpPanel.Init();
                    subUIs[i] = rpPanel;
                    break;
                case SubUIType.PW:
                    SubRPPWPanel pwPanel = Extensions.FindChild(gameObject, "Root/PasswordPanel").AddComponent<SubRPPWPanel>();
                    pwPanel.redPacketPanel = this;
                    pwPanel.Init();
                    subUIs[i] = pwPanel;
                    break;
                case SubUIType.Rank:
                    SubRPRankPanel rankPanel = Extensions.FindChild(gameObject, "Root/RankPanel").AddComponent<SubRPRankPanel>();
                    rankPanel.redPacketPanel = this;
                    rankPanel.Init();
                    subUIs[i] = rankPanel;
                    break;
                default:
                    break;
            }
        }
        subUIs[i].Open(args);
    }

    public void OpenTab(SendRPType type)
    {
        // Routed through the click handlers so the same guards and fallbacks apply; unknown types
        // do nothing.
        switch (type)
        {
            case SendRPType.WORLD_RED_PACKET:
                OnClickWorldRPBtn();
                break;
            case SendRPType.NATION_RED_PACKET:
                OnClickCampRPBtn();
                break;
            case SendRPType.GUILD_RED_PACKET:
                OnClickGuildRPBtn();
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Splits packets by the local take record and refills the same list with untaken packets
    /// first, keeping the order within each group. Example: [A taken, B, C taken, D] becomes [B, D,
    /// A, C].
    /// </summary>
    private void SortRP(ref List<RedPacketInfo> list)
    {
        List<RedPacketInfo> taked = new List<RedPacketInfo>();
        List<RedPacketInfo> notTake = new List<RedPacketInfo>();
        for (int i = 0; i < list.Count; i++)
        {
            if (ObjectManager.mRole.takeRedPacketRecord.CheckTakeRP(list[i].uid))
            {
                taked.Add(list[i]);
            }
            else
            {
                notTake.Add(list[i]);
            }
        }
        list.Clear();
        list.AddRange(notTake);
        list.AddRange(taked);
    }
}
