/*
 * Drives a guild list window. It requests pages of guilds from the server, stores them, shows them
 * as pooled row objects, and lets the player search, create a guild, apply or cancel an
 * application, bulk-apply, or message a guild leader. Server replies arrive through callbacks on
 * the role object; OnInit registers them and OnClose removes them. Each reply updates the stored
 * units and calls RefreshGuildListData, which writes units into rows by index and selects the
 * first row. guildsAllList accumulates paged results, guildsList holds the latest name search, and
 * mSearchflag picks which list the rows show. lastGuildListItemsCount records the row count last
 * requested, so count changes turn into pool pops and pushes.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GuildListPanel : PanelLogic
{
    //行会列表父控件
    Transform mGuildListItemParent;
    /// <summary>
    /// Sub panel for typing a new guild name. The create button shows it and its own close button
    /// hides it; OnClose does not touch it.
    /// </summary>
    GameObject mCreateGuildPanel;
    InputField mInputGuildName;
    Button mBtnSearch;
    Button mBtnCreate;
    Button mBtnClosed;
    Button mBtnCreateGuildClosed;
    Button mBtnComfirmCreate;
    InputField mInputCreateGuildName;
    /// <summary>
    /// Template row found under this panel. It receives a GuildListItem component and becomes the
    /// pool prefab that every list row is copied from.
    /// </summary>
    GameObject guildListItem;
    Text textGuildAnounce;
    Text textApply;
    Button btnOneKeyApply;
    Button btnContentLeader;


    public enum SearchType
    {
        None,
        All,
        Keyword,
    }

    /// <summary>
    /// Chooses the source for RefreshGuildListData: All reads guildsAllList and Keyword reads
    /// guildsList. None is not assigned anywhere in this class.
    /// </summary>
    SearchType mSearchflag = SearchType.All;
    //请求行会列表页数
    int mSearchPage;

    //储存行会列表
    List<GuildListItem> listGuildItems;
    //保存本次搜索到的行会列表
    List<GuildListUnit> guildsList = new List<GuildListUnit>();
    //保存全部的行会列表
    List<GuildListUnit> guildsAllList = new List<GuildListUnit>();
    //上一次的行会列表(剔除本次)
    int lastGuildListItemsCount;
    //是否顺便打开帮会信息面板(有帮会退出等有帮会--》无帮会情况)
    bool isNeedOpenInfoPanel = false;
    /// <summary>
    /// The highlighted row. Apply, one-key apply and contact all act on it, and each does nothing
    /// while it is null.
    /// </summary>
    GuildListItem curSelectGuildItem;

    public GuildListPanel() : base("GuildListPanel")
    {
    }

    /// <summary>
    /// Resolves child widgets by path, builds the row pool and subscribes five handlers to the
    /// role's server callbacks. OnClose removes the same five, so the two lists must change
    /// together.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        if (listGuildItems == null)
        {
            listGuildItems = new List<GuildListItem>();
        }
        mCreateGuildPanel = this.gameObject.FindChild("BG/CreateGuildPanel");
        mInputGuildName = this.gameObject.FindChild<InputField>("BG/BGRoot/LBG/Bottom/InputField");
        // Emptying the search box while keyword results are shown switches back to the full list
        // (see OnSearchNameToNull).
        mInputGuildName.onValueChanged.AddListener(OnSearchNameToNull);
        mBtnSearch = this.gameObject.FindChild<Button>("BG/BGRoot/LBG/Bottom/SearchBtn");
        mBtnCreate = this.gameObject.FindChild<Button>("BG/BGRoot/RBG/CreateBtn");
        mBtnClosed = this.gameObject.FindChild<Button>("BG/CloseBG/CloseBtn");
        mBtnCreateGuildClosed = this.gameObject.FindChild<Button>("BG/CreateGuildPanel/AllPanel/ClosedBtn");
        mBtnComfirmCreate = this.gameObject.FindChild<Button>("BG/CreateGuildPanel/AllPanel/ConfirmBtn");
        mInputCreateGuildName = this.gameObject.FindChild<InputField>("BG/CreateGuildPanel/AllPanel/InputField");
        mGuildListItemParent = this.gameObject.FindChild<Transform>("BG/BGRoot/LBG/ScrollView/Viewport/RankGroup");
        textGuildAnounce = this.gameObject.FindChild<Text>("BG/BGRoot/RBG/GuildAnounce");
        ScrollRect scroll = this.gameObject.FindChild<ScrollRect>("BG/BGRoot/LBG/ScrollView");
        // The normalized position reaching (0,0) is what triggers loading of the next page.
        scroll.onValueChanged.AddListener(OnScrollRectValueChanged);
        BindButtons();
        //使用role身上数据刷新玩家信息
        if (!ObjectManager.mRole.IsJionGuild())
            BindPropManager.BindProp(ObjectManager.mRole, "GuildName", OnGuildNameChanged);
        else
            mBtnCreate.gameObject.SetActive(false);
        //实例化队伍列表的预设
        guildListItem = this.gameObject.FindChild("GuildListItem");
        // Adding the component to the template means every pooled copy already carries
        // GuildListItem, which AddGuildItem relies on when it calls GetComponent.
        guildListItem.AddComponent<GuildListItem>();
        //创建对象池的队伍列表预设
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildListItem, guildListItem, false);
        // The role object forwards server replies through these callback lists. Handlers receive
        // either a list of units or a VarList plus the index where the message's fields start.
        ObjectManager.mRole.guildListItemAddCallbBack.AppendCalls(AddGuildList);
        ObjectManager.mRole.createGuildCallBack.AppendCalls(OnCreateGuild);
        ObjectManager.mRole.searchGuildCallBack.AppendCalls(OnSearchGuildList);
        ObjectManager.mRole.applyJoinGuildCallBack.AppendCalls(OnJoinGuild);
        ObjectManager.mRole.applyQuitGuildCallBack.AppendCalls(OnCanelJoinGuild);

        textApply = this.gameObject.FindChild<Text>("BG/BGRoot/RBG/ApplyBtn/Text");
        btnOneKeyApply = this.gameObject.FindChild<Button>("BG/BGRoot/LBG/Bottom/OneKeyApplyBtn");
        btnContentLeader = this.gameObject.FindChild<Button>("BG/BGRoot/RBG/ContactBtn");
        // Apply, one-key apply and contact are shown only for a role that has not joined a guild.
        textApply.transform.parent.gameObject.SetActive(!ObjectManager.mRole.IsJionGuild());
        btnOneKeyApply.gameObject.SetActive(!ObjectManager.mRole.IsJionGuild());
        btnContentLeader.gameObject.SetActive(!ObjectManager.mRole.IsJionGuild());
        // The apply button is found as the parent of its label, so textApply both labels the
        // button and locates it.
        BindButton(textApply.transform.parent.GetComponent<Button>(), OnClickApplyBtn, UIBase.ButtonAniType.shake);
        BindButton(btnOneKeyApply, OnClickOnKeyApply, UIBase.ButtonAniType.shake);
        BindButton(btnContentLeader, OnContentLeaderBtn, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // When a first show parameter is present it must be a bool; true makes OnClose open the
        // guild info panel.
        if (showParams.Length > 0)
        {
            isNeedOpenInfoPanel = (bool)showParams[0];
        }
        else
        {
            isNeedOpenInfoPanel = false;
        }
        //发送请求行会列表信息的消息
        MessageHandler.OnLogicQueryGuildList(mSearchPage);
        // mSearchPage counts page requests already sent. OnClose does not reset it, and paging
        // compares against it (see OnScrollRectValueChanged).
        mSearchPage++;
        // Opening always starts in full-list mode, whatever mode was last used.
        mSearchflag = SearchType.All;
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Unbinding runs on every close, including when OnInit skipped the binding because the
        // role already had a guild.
        BindPropManager.UnBindProp(ObjectManager.mRole, "GuildName", OnGuildNameChanged);
        if (listGuildItems != null)
        {
            listGuildItems.Clear();
        }
        if (guildsList != null)
        {
            guildsList.Clear();
        }
        if (guildsAllList != null)
        {
            guildsAllList.Clear();
        }
        // The whole row pool is destroyed at once rather than pushing rows back one by one.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildListItem);


        ObjectManager.mRole.guildListItemAddCallbBack.RemoveCalls(AddGuildList);
        ObjectManager.mRole.createGuildCallBack.RemoveCalls(OnCreateGuild);
        ObjectManager.mRole.searchGuildCallBack.RemoveCalls(OnSearchGuildList);
        ObjectManager.mRole.applyJoinGuildCallBack.RemoveCalls(OnJoinGuild);
        ObjectManager.mRole.applyQuitGuildCallBack.RemoveCalls(OnCanelJoinGuild);

        UIManager.HideUILoadingPanel(false);
        // Any open info panel is hidden first, so CreatePanel builds a fresh one.
        if (isNeedOpenInfoPanel)
        {
            if (UIManager.HasPanel<GuildInfoPanel>())
            {
                UIManager.HidePanel(UIManager.GetPanelScript<GuildInfoPanel>());
            }
            UIManager.CreatePanel<GuildInfoPanel>();
        }
    }

    void BindButtons()
    {
        BindButton(mBtnClosed, () =>
        {
            HideSelf(false);
        }, UIBase.ButtonAniType.shake);    //关闭界面

        BindButton(mBtnSearch, () =>
        {
            OnClickSearchBtnHandler();
        }, UIBase.ButtonAniType.shake);	//搜索

        BindButton(mBtnCreate, () =>
        {
            // This button only shows the sub panel; the create request is sent from its confirm
            // button.
            mCreateGuildPanel.SetActive(true);
        }, UIBase.ButtonAniType.shake);

        BindButton(mBtnCreateGuildClosed, () =>
        {
            mCreateGuildPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);
        BindButton(mBtnComfirmCreate, () =>
        {
            OnClickGuildCreateBtnHandler();
        }, UIBase.ButtonAniType.shake);
    }

    //当点击行会创建按钮的时候
    void OnClickGuildCreateBtnHandler()
    {
        // The checks run in order: quit cooldown, empty name, the GuildNameNum length limit, then
        // the GuildCreateCost gold check. The request is sent only when all of them pass.
        if (!CheckQuitCD())
        {
            return;
        }
        if (string.IsNullOrEmpty(mInputCreateGuildName.text))
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildListPanel_NullGuildName"), true);
            return;
        }
        // Length counts UTF-16 characters; for example, with a limit of 6, a 7-character name is
        // rejected.
        if (mInputCreateGuildName.text.Length > GameConfigManager.GetIntVal("GuildNameNum"))
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildListPanel_GuildNameWarning1"), true);
            return;
        }
        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, (int)GameConfigManager.GetIntVal("GuildCreateCost")))
        {
            WideStr guildName = WideStr.Make(mInputCreateGuildName.text);
            // Success is handled in OnCreateGuild when the server replies.
            MessageHandler.OnLogicCreateGuild(guildName);
        }
        else
        {
            // Without enough gold, the whole list panel is hidden with HideSelf(true).
            HideSelf(true);
        }
    }

    //按下搜索按钮后的方法
    void OnClickSearchBtnHandler()
    {
        // An empty box in All mode does nothing. An empty box in Keyword mode only resets the flag
        // to All, without touching the rows.
        if (string.IsNullOrEmpty(mInputGuildName.text))
        {
            if (mSearchflag == SearchType.All)
            {
                return;
            }
            else
            {
                mSearchflag = SearchType.All;
            }
        }
        else
        {
            WideStr guildName = WideStr.Make(mInputGuildName.text);
            // Results arrive in OnSearchGuildList. The flag switches to Keyword as soon as the
            // request is sent, so the reply is displayed from guildsList.
            MessageHandler.OnLogicSearchGuildListByName(guildName);
            mSearchflag = SearchType.Keyword;
        }
    }

    //按下一键申请加入按钮的时候
    void OnClickOnKeyApply()
    {
        if (!CheckQuitCD())
        {
            return;
        }

        // The bulk request does not use the selected row, but it is still refused while no row is
        // selected.
        if (this.curSelectGuildItem == null)
        {
            return;
        }

        // The cooldown in seconds comes from the GuildOnKeyApplyCD config template and falls back
        // to 0 when the value does not parse.
        int time = UtilTools.IntParse(TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("GuildOnKeyApplyCD").Value, 0);
        long nextTime = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt64("OneKeyJoinTime", ref nextTime);
        // OneKeyJoinTime holds the time of the last bulk apply, and this is the time elapsed since
        // then. Example: with a CD of 60, a last apply at 1000 and now at 1045, elapsed is 45 <
        // 60, so the tip shows 15 seconds left.
        long currentTime = UtilTools.GetTotleSeconds() - nextTime;
        if (currentTime < time)
        {
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("GuildListPanel_Tips_TimeCD"), time - currentTime), true);
            return;
        }
        MessageHandler.OnLogicRequestGuildOneKeyApply();
    }

    void OnContentLeaderBtn()
    {
        if (this.curSelectGuildItem == null)
        {
            return;
        }

        // Opens a private chat addressed to the selected guild's leader name.
        ChatModule.OpenChatForPrivate(curSelectGuildItem.data.captainName);
    }

    //按下行会申请按钮的时候发生的方法
    void OnClickApplyBtn()
    {
        if (!CheckQuitCD())
        {
            return;
        }
        if (this.curSelectGuildItem == null)
        {
            return;
        }
        GuildListUnit data = this.curSelectGuildItem.data;
        if (this.curSelectGuildItem == null)
            return;

        // clickPoint is a per-guild timestamp that blocks repeat clicks for 5 seconds of real
        // time, and 0 means unlocked. Example: a click at 12.0 followed by one at 15.5 shows the
        // tip. The reply handlers reset it to 0, which unlocks the button at once.
        if (data.clickPoint > 0 && Time.realtimeSinceStartup - data.clickPoint < 5)
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildListPanel_Tips_ClickTime"), true);
            return;
        }

        data.clickPoint = Time.realtimeSinceStartup;
        // apply == 1 means an application is already pending, so the same button sends a cancel
        // instead.
        if (data.apply == 1)
        {
            MessageHandler.OnLogicCancelApplyGuildByName(WideStr.Make(data.guildName)); //发送消息:取消申请加入行会
        }
        else
        {
            MessageHandler.OnLogicApplyGuildByName(WideStr.Make(data.guildName));     //发送消息:申请加入行会
        }
    }

    //当服务端更新自己帮会UI
    void AddGuildList(params object[] args)
    {
        if (args == null)
            return;

        // Receives one page of units. The new row target is the old stored total plus the page
        // size, minus the rows already made. Example: 15 stored and 15 rows, plus a page of 15,
        // gives +15 rows, and lastGuildListItemsCount becomes 30.
        List<GuildListUnit> lists = args[0] as List<GuildListUnit>;
        int count = lists.Count;
        // This runs before the page is appended, so guildsAllList.Count is still the old total
        // here.
        RefreshGuildListCount(guildsAllList.Count + count - lastGuildListItemsCount);
        lastGuildListItemsCount = guildsAllList.Count + count;

        for (int i = 0; i < count; i++)
        {
            if (!(lists[i] is GuildListUnit))
                continue;
            guildsAllList.Add(lists[i]);
        }
        RefreshGuildListData();
    }

    //刷新行会列表数量是否需要增加或减少
    void RefreshGuildListCount(int countChange)
    {
        // Zero changes nothing, a positive value pops rows from the pool and a negative value
        // returns rows from the end.
        if (countChange > 0)
        {
            AddGuildItem(countChange);
        }
        else if (countChange < 0)
        {
            DelGuildItem(Mathf.Abs(countChange));
        }
    }

    //刷新行会列表数据
    void RefreshGuildListData()
    {
        // Rows are filled by index, so listGuildItems must already hold at least as many rows as
        // the chosen list. Callers size it first through RefreshGuildListCount.
        if (mSearchflag == SearchType.All)
        {
            for (int i = 0; i < guildsAllList.Count; i++)
            {
                listGuildItems[i].RefreshGuildListItem(guildsAllList[i]);
            }
        }
        else
        {
            for (int i = 0; i < guildsList.Count; i++)
            {
                listGuildItems[i].RefreshGuildListItem(guildsList[i]);
            }
        }

        // Closes the loading overlay that paging or clearing the search opened.
        UIManager.HideUILoadingPanel(true);
        // After every refresh the first row is selected. That updates the apply-button text and
        // the announcement, even if the row is already the current selection.
        if (listGuildItems.Count > 0)
        {
            //默认选中第一个
            OnSelectGuildItem(listGuildItems[0]);
        }
    }

    #region 增减列表项数量
    //实例化行会列表
    private void AddGuildItem(int addCount)
    {
        GuildListItem guildListItem;
        for (int i = 0; i < addCount; i++)
        {
            // Each popped copy is initialised, shown and parented under the scroll content, then
            // appended so row order matches list order.
            guildListItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildListItem).GetComponent<GuildListItem>();
            guildListItem.Init();
            guildListItem.gameObject.SetActive(true);
            guildListItem.transform.AttachTo(mGuildListItemParent);
            listGuildItems.Add(guildListItem);
        }
    }

    //销毁行会列表
    void DelGuildItem(int delCount)
    {
        for (int i = 0; i < delCount; i++)
        {
            // Rows leave from the end, so the remaining rows keep their index slots.
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildListItem, listGuildItems[listGuildItems.Count - 1].gameObject);
            listGuildItems.RemoveAt(listGuildItems.Count - 1);
        }
    }
    #endregion

    //搜索框发生改变时候的回调方法
    void OnSearchNameToNull(string value)
    {
        // Acts only when the box becomes empty while keyword results are shown. It then opens the
        // overlay, resizes the rows to the full list and refreshes from guildsAllList.
        if (string.IsNullOrEmpty(value) && mSearchflag == SearchType.Keyword)
        {
            UIManager.OpenUILoadingPanel(string.Empty, false);
            mSearchflag = SearchType.All;
            // Example: 3 search rows and 30 stored guilds give a change of 30 - 3 = +27 rows.
            RefreshGuildListCount(guildsAllList.Count - lastGuildListItemsCount);
            lastGuildListItemsCount = guildsAllList.Count;
            RefreshGuildListData();
        }
    }

    //监听滑动列表
    void OnScrollRectValueChanged(Vector2 pos)
    {
        // Requests another page only at position (0,0), only in All mode, and only when the stored
        // total has reached 15 per page requested so far. Example: after 2 requests, 30 stored
        // allows a third request, while 28 stored does not.
        if (pos == Vector2.zero && guildsAllList.Count >= 15 * mSearchPage && mSearchflag == SearchType.All)
        {
            UIManager.OpenUILoadingPanel(string.Empty, false);
            MessageHandler.OnLogicQueryGuildList(mSearchPage);
            mSearchPage++;
        }
    }

    //通过帮会名字获取guildUnit
    public GuildListUnit GetGuildUnit(string guildName)
    {
        if (guildsAllList == null)
        {
            return null;
        }
        // i caches Count. This is a linear search by exact name that returns the first match, or
        // null.
        for (int i = guildsAllList.Count, n = 0; n < i; n++)
        {
            if (guildsAllList[n] != null && guildsAllList[n].guildName == guildName)
            {
                return guildsAllList[n];
            }
        }
        return null;
    }

    //通过帮会名字从临时的list中获取guildUnit
    public GuildListUnit GetGuildTempUnit(string guildName)
    {
        if (this.guildsList == null)
        {
            return null;
        }
        // Same search as GetGuildUnit, run over the latest search results instead.
        for (int i = guildsList.Count, n = 0; n < i; n++)
        {
            if (guildsList[n] != null && guildsList[n].guildName == guildName)
            {
                return guildsList[n];
            }
        }
        return null;
    }

    //通过帮会名字获取guildListItem
    public GuildListItem GetGuildListItem(string guildName)
    {
        if (listGuildItems == null)
            return null;

        for (int i = 0; i < listGuildItems.Count; i++)
        {
            // Compares against the unit each row currently shows, which changes with every
            // refresh.
            if (listGuildItems[i].data.guildName == guildName)
            {
                return listGuildItems[i];
            }
        }
        return null;
    }

    #region 监听服务端返回的消息
    //监听创建行会
    void OnCreateGuild(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        // Fields are read from the VarList in order starting at args[1], and Index advances by one
        // per field.
        VarList paramList = args[0] as VarList;
        if (paramList == null)
            return;
        int Index = (int)args[1];
        var result = paramList.GetInt32(Index++, 0);
        // Only result 1 is acted on; any other result shows nothing here.
        if (result == 1)
        {
            string guildName = paramList.GetWideStr(Index++, string.Empty);

            SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("GuildListPanel_CreateSuccess"), guildName), true);//显示 "\"{0}\"行会成立成功！");
            HideSelf();
            // This list panel is hidden before the info panel for the new guild is opened.
            UIManager.CreatePanel<GuildInfoPanel>();
        }
    }

    //监听搜索行会列表服务器返回
    void OnSearchGuildList(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        VarList paramList = args[0] as VarList;
        if (paramList == null)
            return;
        int Index = (int)args[1];
        // Each search reply replaces the previous results.
        guildsList.Clear();
        int count = paramList.GetInt32(Index++, 0); //获取床数据长度
        if (count == 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildListPanel_Tips_NoResult"), true);//"无搜索结果"
        }
        // Rows are resized to the result count before reading. Example: 30 rows shown and 4
        // results give -26.
        RefreshGuildListCount(count - lastGuildListItemsCount);
        GuildListUnit guildUnit;
        for (int index = 0; index < count; index++)
        {
            // Each guild takes ten consecutive fields in exactly this order; reading any of them
            // out of order would shift every field after it.
            guildUnit = new GuildListUnit();
            guildUnit.rank = paramList.GetInt32(Index++, 0);
            guildUnit.guildName = paramList.GetWideStr(Index++, string.Empty);
            guildUnit.level = paramList.GetInt32(Index++, 0);
            guildUnit.captainName = paramList.GetWideStr(Index++, string.Empty);
            guildUnit.captainLevel = paramList.GetInt32(Index++, 0);
            guildUnit.maxNum = paramList.GetInt32(Index++, 0);
            guildUnit.num = paramList.GetInt32(Index++, 0);
            guildUnit.apply = paramList.GetInt32(Index++, 0);
            guildUnit.declaration = paramList.GetWideStr(Index++, string.Empty);
            guildUnit.guildPower = paramList.GetInt32(Index++, 0);

            //初始化其他信息
            guildUnit.clickPoint = 0;
            guildsList.Add(guildUnit);
        }
        // The row count now equals the search count, so a later return to All can compute its
        // change from this value.
        lastGuildListItemsCount = count;
        RefreshGuildListData();
    }

    //监听申请加入行会服务器返回
    void OnJoinGuild(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        VarList paramList = args[0] as VarList;
        if (paramList == null)
            return;
        int index = (int)args[1];
        // Reply layout: a result, then a semicolon-separated string of guild names, so one reply
        // can update several guilds. Empty pieces from leading, trailing or doubled separators are
        // skipped.
        int result = paramList.GetInt32(index++, 0);
        if (result == 1)
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildListPanel_ApplySuccess"), true);//申请成功
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildListPanel_ApplyFail"), true);//申请失败
        }
        string guildName = paramList.GetWideStr(index++, string.Empty);
        string[] names = guildName.Split(';');
        for (int i = 0; i < names.Length; i++)
        {
            if (string.IsNullOrEmpty(names[i]))
            {
                continue;
            }
            GuildListUnit guildListUnit = GetGuildUnit(names[i]);
            GuildListUnit tempGuildListUnit = GetGuildTempUnit(names[i]);
            // Search results are separate objects from the stored units, so Keyword mode updates
            // both copies and All mode updates only guildsAllList.
            if (result == 1)
            {
                if (mSearchflag == SearchType.Keyword)
                {
                    if (tempGuildListUnit != null)
                    {
                        tempGuildListUnit.apply = 1;
                        tempGuildListUnit.clickPoint = 0f;
                    }
                    if (guildListUnit != null)
                    {
                        guildListUnit.apply = 1;
                        guildListUnit.clickPoint = 0f;
                    }
                }
                else
                {
                    if (guildListUnit != null)
                    {
                        guildListUnit.apply = 1;
                        guildListUnit.clickPoint = 0f;
                    }
                }
            }
            else
            {
                // On failure apply keeps its value; clearing clickPoint lets the player click
                // again at once.
                if (mSearchflag == SearchType.Keyword)
                {
                    if (tempGuildListUnit != null)
                    {
                        tempGuildListUnit.clickPoint = 0f;
                    }
                    if (guildListUnit != null)
                    {
                        guildListUnit.clickPoint = 0f;
                    }
                }
                else
                {
                    if (guildListUnit != null)
                    {
                        guildListUnit.clickPoint = 0f;
                    }
                }

            }
            // The visible row is refreshed from whichever unit exists. When both exist, the search
            // copy is written last.
            GuildListItem guildListItem = GetGuildListItem(names[i]);
            if (guildListUnit != null && guildListItem != null)
            {
                guildListItem.RefreshGuildListItem(guildListUnit);
            }
            if (tempGuildListUnit != null && guildListItem != null)
            {
                guildListItem.RefreshGuildListItem(tempGuildListUnit);
            }
            // Rebinds the apply label from the selected row's apply flag, which has already been
            // updated above.
            if (guildName.Contains(curSelectGuildItem.data.guildName))
            {
                var apply = curSelectGuildItem.data.apply == 1;
                BindText(textApply, apply ? TextManager.GetString("GuildListPanel_CancelApplyJoin") : TextManager.GetString("GuildListPanel_ApplyJoin"));
            }
        }
    }

    //监听取消申请加入行会服务器返回
    void OnCanelJoinGuild(params object[] args)
    {
        if (args == null || args.Length != 2)
            return;
        VarList paramList = args[0] as VarList;
        if (paramList == null)
            return;
        int index = (int)args[1];
        // Same layout and update rules as OnJoinGuild, except that success sets apply back to 0.
        int result = paramList.GetInt32(index++, 0);
        if (result == 1)
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildListPanel_CanelSuccess"), true); //"取消成功"
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildListPanel_CanelSuccess"), true);//"取消成功"
        }
        string guildName = paramList.GetWideStr(index++, string.Empty);
        string[] names = guildName.Split(';');
        for (int i = 0; i < names.Length; i++)
        {
            if (string.IsNullOrEmpty(names[i]))
            {
                continue;
            }
            GuildListUnit guildListUnit = GetGuildUnit(names[i]);
            GuildListUnit tempGuildListUnit = GetGuildTempUnit(names[i]);
            if (result == 1)
            {
                if (mSearchflag == SearchType.Keyword)
                {
                    if (tempGuildListUnit != null)
                    {
                        tempGuildListUnit.apply = 0;
                        tempGuildListUnit.clickPoint = 0f;
                    }
                    if (guildListUnit != null)
                    {
                        guildListUnit.apply = 0;
                        guildListUnit.clickPoint = 0f;
                    }
                }
                else
                {
                    if (guildListUnit != null)
                    {
                        guildListUnit.apply = 0;
                        guildListUnit.clickPoint = 0f;
                    }
                }
            }
            else
            {
                if (mSearchflag == SearchType.Keyword)
                {
                    if (tempGuildListUnit != null)
                    {
                        tempGuildListUnit.clickPoint = 0f;
                    }

                    if (guildListUnit != null)
                    {
                        guildListUnit.clickPoint = 0f;
                    }
                }
                else
                {
                    if (guildListUnit != null)
                    {
                        guildListUnit.clickPoint = 0f;
                    }
                }

            }
            GuildListItem guildListItem = GetGuildListItem(names[i]);
            if (guildListUnit != null && guildListItem != null)
            {
                guildListItem.RefreshGuildListItem(guildListUnit);
            }
            if (tempGuildListUnit != null && guildListItem != null)
            {
                guildListItem.RefreshGuildListItem(tempGuildListUnit);
            }
        }

        // Checked once after the loop, with an exact match against the split names.
        if (names.Contains(curSelectGuildItem.data.guildName))
        {
            var apply = curSelectGuildItem.data.apply == 1;
            BindText(textApply, apply ? TextManager.GetString("GuildListPanel_CancelApplyJoin") : TextManager.GetString("GuildListPanel_ApplyJoin"));
        }
    }
    //当玩家自己的行会名字发生改变时候的回调方法（用于UI）
    void OnGuildNameChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        string guildName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropWideStr("GuildName", ref guildName);
        // Fires only through the binding OnInit makes for a guildless role. Any non-empty name
        // closes this panel and opens a fresh GuildInfoPanel.
        if (!string.IsNullOrEmpty(guildName))
        {
            if (UIManager.HasPanel<GuildInfoPanel>())
            {
                UIManager.HidePanel(UIManager.GetPanelScript<GuildInfoPanel>());
            }
            HideSelf();
            UIManager.CreatePanel<GuildInfoPanel>();
        }
    }
    #endregion

    //选中帮会项处理
    public void OnSelectGuildItem(GuildListItem item)
    {
        // Reselecting the current row keeps the selection, but the text is rebound: a refresh may
        // have filled the row with another guild.
        if (item != curSelectGuildItem)
        {
            if (curSelectGuildItem != null)
            {
                curSelectGuildItem.SetSelected(false);
            }
            curSelectGuildItem = item;
            curSelectGuildItem.SetSelected(true);
        }

        // Reads the apply flag after the selection is settled, so the label matches the current
        // row's data.
        var apply = curSelectGuildItem.data.apply == 1;
        BindText(textApply, apply ? TextManager.GetString("GuildListPanel_CancelApplyJoin") : TextManager.GetString("GuildListPanel_ApplyJoin"));

        // The announcement falls back to a default text when the guild has no declaration.
        if (string.IsNullOrEmpty(item.data.declaration))
        {
            BindText(textGuildAnounce, TextManager.GetUIString("GuildInfoPanel_DefaultAnounce"));
        }
        else
        {
            BindText(textGuildAnounce, item.data.declaration);
        }
    }

    //判断是否离开行会是否冷却
    bool CheckQuitCD()
    {
        // A missing role counts as still cooling down, so every caller stops.
        if (ObjectManager.mRole == null)
            return false;

        long time = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt64("QuitGuildDate", ref time);
        // QuitGuildDate is in seconds and the QuitGuildCD config is in hours, hence the factor of
        // 3600. Example: a quit at 1,000,000 with a CD of 24 unlocks at 1,086,400; at 1,080,000
        // there are 6,400 seconds left, which the tip shows converted to hours.
        long secondsLeft = time + GameConfigManager.GetIntVal("QuitGuildCD") * 60 * 60 - UtilTools.GetTotleSeconds();
        if (secondsLeft > 0)
        {
            string numStr = UtilTools.ConvertSecsToHours((int)secondsLeft);
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("GuildListPanel_ApplyTimeDown"), numStr), true);
            return false;
        }

        return true;
    }
}
