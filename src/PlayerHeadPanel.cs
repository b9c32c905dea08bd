/*
 * Manages the overlays drawn over world objects: name and HP head labels for players and NPCs,
 * name labels for dropped items, and two status bars for a selected boss or target. Callers add
 * and remove entries by object ident. Head labels are taken from an object pool, parented into
 * cloned container objects and stored in heroInfos; function NPCs are also indexed by template ID
 * in npcInfos. ShowHP and HideHP send an object to the boss bar, the target bar or its own head
 * HP, depending on its kind and NPC type. Every LateUpdate repositions all labels, and the
 * photo-mode setters choose which labels stay visible.
 */
using ZenneLia.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerHeadPanel : PanelLogic
{
    /// <summary>
    /// NPC template IDs for which AddInfo never creates a head label.
    /// </summary>
    private static List<string> enableShowNameListID = new List<string>() {
          "FuncNpc50301",
          "FuncNpc50302",
          "FuncNpc50303",
          "FuncNpc50304",
          "FuncNpc50305"
    };

    /// <summary>
    /// Head labels keyed by the object's mstrIdent. These are the same item instances that npcInfos
    /// and roleHeadInfo point at.
    /// </summary>
    public DictionaryEx<string, PlayerHeadInfoItem> heroInfos = new DictionaryEx<string, PlayerHeadInfoItem>();
    /// <summary>
    /// Function-NPC labels keyed by NPC template ID, not by ident. A second NPC with the same
    /// template ID replaces the earlier entry.
    /// </summary>
    private DictionaryEx<string, PlayerHeadInfoItem> npcInfos = new DictionaryEx<string, PlayerHeadInfoItem>();
    /// <summary>
    /// Item name labels keyed by the ident passed to AddItemName. They are parented under
    /// lowerContent rather than a container.
    /// </summary>
    private DictionaryEx<string, ItemHeadInfoItem> itemNames = new DictionaryEx<string, ItemHeadInfoItem>();

    public AnimationCurve TextCurve;

    /// <summary>
    /// The local role's own label, kept apart so photo mode can toggle it separately. It is cleared
    /// when that ident is removed.
    /// </summary>
    private PlayerHeadInfoItem roleHeadInfo;
	/// <summary>
	/// Clones of headInfoContent that head labels are parented into. GetContainer grows this list
	/// on demand, and OnClose sets it to null.
	/// </summary>
	private List<HeadTextContainer> containers;
	/// <summary>
	/// Read from game config in OnInit; GetContainer compares each container's count against it.
	/// </summary>
	private int perContainerLimit;

	private GameObject playerName;
    private GameObject playerTalk;
    private Canvas canvas;
	private Camera mainCamera;
    
	private GameObject headInfoContent;
    private GameObject lowerContent;

    private GameObject bossUI;
	private GameObject targetUI;
    private Transform arrowTrans;//小箭头

    private BossStatusUI bossUIScript;
    private BossStatusUI targetScript;

    private Button selectPlayer;

    /// <summary>
    /// Written by SetRoleHIActive and read by AddHeroInfo, so players that appear during photo mode
    /// follow the current show-player choice.
    /// </summary>
    private bool bInShowRole = false;

    public PlayerHeadPanel() : base("PlayerHeadPanelU")
    {
    }


    /// <summary>
    /// Looks up child objects, builds the label pools and wires two BossStatusUI components by
    /// hand. This has to happen before any Add call, which pops from these pools and uses the
    /// containers list.
    /// </summary>
    protected override void OnInit()
    {
		containers = new List<HeadTextContainer>();
		// Cached once; LateUpdate skips all repositioning while this is null.
		mainCamera = Camera.main;
		playerName = base.gameObject.FindChild("PlayerName");
        playerTalk = base.gameObject.FindChild("Talk");
        GameObject itemName = base.gameObject.FindChild("ItemName");
        bossUI = base.gameObject.FindChild("BossStatusUI");
        targetUI = base.gameObject.FindChild("TargetStatusUI");
        headInfoContent = base.gameObject.FindChild("HeadContent");
        lowerContent = base.gameObject.FindChild("LowerContent");
        canvas = base.gameObject.GetComponent<Canvas>();
        arrowTrans = base.gameObject.FindChild("dirArrow").transform;
        selectPlayer = base.gameObject.FindChild<Button>("TargetStatusUI/Main/Pohtos");
        perContainerLimit = GameConfigManager.GetIntVal("PerContainerLimit");


		// The scene's PlayerName and ItemName objects serve as pool templates, so popped labels
		// are copies of them.
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoName, playerName, false);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoItemName, itemName, false);

        // The boss bar shows world boss, boss and elite icons.
        bossUIScript = bossUI.AddComponent<BossStatusUI>();
        bossUIScript.m_MainObj = bossUI.FindChild("Main");
        bossUIScript.m_GageCountObj = bossUI.FindChild("BossHPCount");
        bossUIScript.m_BackHPObj = bossUI.FindChild("NextColorSpr");
        bossUIScript.m_SliderHP = bossUI.FindChild<Slider>("Progress Bar_HP");
        bossUIScript.m_LabelCount = bossUI.FindChild<Text>("Label_GaugeCount");
        bossUIScript.m_LabelCurLv = bossUI.FindChild<Text>("Level_Val");
        bossUIScript.m_LabelLv = bossUI.FindChild<Text>("Level");
        bossUIScript.m_LabelName = bossUI.FindChild<Text>("CH_Name");
        bossUIScript.m_SpriteBackHP = bossUI.FindChild<Image>("NextColorSpr");
        bossUIScript.m_SpriteFrontHP = bossUI.FindChild<Image>("FrontSpr");
        bossUIScript.m_SpriteYellowHP = bossUI.FindChild<Image>("YellowSpr");
        bossUIScript.playerHPText = bossUI.FindChild<Text>("PlayerHPText");

        bossUIScript.icons = new Dictionary<BossStatusUI.IconDefine, GameObject>();
        bossUIScript.icons.Add(BossStatusUI.IconDefine.Monster_WorldBoss, bossUI.FindChild("Monster_Boss01"));
        bossUIScript.icons.Add(BossStatusUI.IconDefine.Monster_Boss, bossUI.FindChild("Monster_Boss02"));
        bossUIScript.icons.Add(BossStatusUI.IconDefine.Monster_Elite, bossUI.FindChild("Monster_Elite"));


        // The target bar is wired the same way but also gets the ProgressBarGaint slider. It shows
        // hero icons instead of monster icons.
        targetScript = targetUI.AddComponent<BossStatusUI>();
        targetScript.m_MainObj = targetUI.FindChild("Main");
        targetScript.m_GageCountObj = targetUI.FindChild("BossHPCount");
        targetScript.m_BackHPObj = targetUI.FindChild("NextColorSpr");
        targetScript.m_SliderHP = targetUI.FindChild<Slider>("Progress Bar_HP");
        targetScript.m_SliderGaint = targetUI.FindChild<Slider>("ProgressBarGaint");
        targetScript.m_LabelCount = targetUI.FindChild<Text>("Label_GaugeCount");
        targetScript.m_LabelCurLv = targetUI.FindChild<Text>("Level_Val");
        targetScript.m_LabelLv = targetUI.FindChild<Text>("Level");
        targetScript.m_LabelName = targetUI.FindChild<Text>("CH_Name");
        targetScript.m_SpriteBackHP = targetUI.FindChild<Image>("NextColorSpr");
        targetScript.m_SpriteFrontHP = targetUI.FindChild<Image>("FrontSpr");
        targetScript.m_SpriteYellowHP = targetUI.FindChild<Image>("YellowSpr");
        targetScript.playerHPText = targetUI.FindChild<Text>("PlayerHPText");

        targetScript.icons = new Dictionary<BossStatusUI.IconDefine, GameObject>();
        targetScript.icons.Add(BossStatusUI.IconDefine.Hero_1, targetUI.FindChild("Hero_1"));
        targetScript.icons.Add(BossStatusUI.IconDefine.Hero_2, targetUI.FindChild("Hero_2"));
        targetScript.icons.Add(BossStatusUI.IconDefine.Hero_3, targetUI.FindChild("Hero_3"));
        targetScript.icons.Add(BossStatusUI.IconDefine.Hero_1_n, targetUI.FindChild("Hero_1_n"));
        targetScript.icons.Add(BossStatusUI.IconDefine.Hero_2_n, targetUI.FindChild("Hero_2_n"));
        targetScript.icons.Add(BossStatusUI.IconDefine.Hero_3_n, targetUI.FindChild("Hero_3_n"));



    }

    /// <summary>
    /// Puts a label into a container with room and counts it there. The count is never reduced on
    /// removal in this class.
    /// </summary>
    private void AttachHeadInfo(PlayerHeadInfoItem headinfo)
	{
		headinfo.container = GetContainer();
		headinfo.headPrefab.transform.AttachTo(headinfo.container.obj.transform);
		headinfo.container.num ++;
	}

	/// <summary>
	/// Returns the first container whose count is at most perContainerLimit, otherwise clones a new
	/// one under this panel. With a limit of 2, counts 0, 1 and 2 still accept, so a container can
	/// end up holding 3 labels.
	/// </summary>
	private HeadTextContainer GetContainer()
	{
		HeadTextContainer container = null;
		foreach(HeadTextContainer c in containers)
		{
			if(c.num <= perContainerLimit)
			{
				container = c;
				break;
			}
		}
		if(container == null)
		{
			container = new HeadTextContainer(headInfoContent);
			container.obj.transform.AttachTo(base.transform);
			containers.Add(container);

		}
		return container;
	}

    /// <summary>
    /// Registers a head label for an object unless it already has one. NPCs of type 203 are shown
    /// only if the role's collectItem list holds their template ID. NPCs listed in
    /// enableShowNameListID are skipped.
    /// </summary>
    public void AddInfo(CGameObject ob)
    {
        if (ob is CNpcObject)
        {
            CNpcObject _ob = (CNpcObject)ob;
            if(_ob.mNpcInfo.NpcType == 203 && !ObjectManager.mRole.collectItem.Contains(_ob.mNpcInfo.ID))
            {
                return;
            }
            if(!heroInfos.ContainsKey(ob.mstrIdent) && !enableShowNameListID.Contains(_ob.mNpcInfo.ID))
            {
                AddHeroInfo(ob);
                // Function NPCs are also indexed by template ID so UpdateTaskStage can reach them.
                // Any task state the role already holds is applied straight away.
                if (_ob.mNpcInfo.NpcType == CGameObject.NPC_FUNC)//任务npc
                {
                    if (!npcInfos.ContainsKey(_ob.mNpcInfo.ID))
                    {
                        npcInfos.Add(_ob.mNpcInfo.ID, heroInfos[ob.mstrIdent]);
                    }
                    else
                    {
                        npcInfos[_ob.mNpcInfo.ID] = heroInfos[ob.mstrIdent];
                    }
                    if (ObjectManager.mRole.npcsHeadState.ContainsKey(_ob.mNpcInfo.ID))
                    {
                        npcInfos[_ob.mNpcInfo.ID].SetTaskState(ObjectManager.mRole.npcsHeadState[_ob.mNpcInfo.ID]);
                    }
                }
            }
        }
        else if (!heroInfos.ContainsKey(ob.mstrIdent))
        {
            AddHeroInfo(ob);
        }

    }

    /// <summary>
    /// Pops a pooled label and runs Init only the first time that pooled object is used, when it
    /// has no PlayerHeadInfoItem yet. It then attaches, opens and registers the label. AddInfo
    /// checks the key first; OnOpen calls this for the role directly.
    /// </summary>
    private void AddHeroInfo(CGameObject ob)
    {
        GameObject newPrefab = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_HeadInfoName);
        PlayerHeadInfoItem headinfo = newPrefab.GetComponent<PlayerHeadInfoItem>();
        if (headinfo == null)
        {
            headinfo = newPrefab.AddComponent<PlayerHeadInfoItem>();
            headinfo.Init();
        }
        AttachHeadInfo(headinfo);
        headinfo.Open(false, ob, arrowTrans, canvas);
        heroInfos.Add(ob.mstrIdent, headinfo);
        // Photo-mode hiding never applies to the role's own label; it is only remembered here.
        if (ObjectManager.mRole != null && ObjectManager.mRole.mstrIdent == ob.mstrIdent)
        {
            roleHeadInfo = headinfo;
        }
        else if(PlayerMainPanel.bStartPhotoing)
        {
            // While photo mode is active, new labels start hidden. The exception is a player while
            // both role and players are requested.
            if (!(ob is CPlayerObject && bInShowRole))
                headinfo.Hide();
        }
            
    }

    /// <summary>
    /// Shows speech text on an existing head label. Objects without a label are ignored.
    /// </summary>
    public void AddTalkInfo(CGameObject ob, string text)
    {
        if (ob == null)
            return;
        PlayerHeadInfoItem headInfo = null;
        if (heroInfos.TryGetValue(ob.mstrIdent, out headInfo) && headInfo!=null)
        {
            headInfo.ShowTalk(true, text);
        }
    }

    /// <summary>
    /// Pops a pooled item label, parents it under lowerContent and registers it. The label opens
    /// visible unless photo mode is active.
    /// </summary>
    public void AddItemName(string strIdent, Transform transform, string name)
    {
        GameObject newPrefab = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_HeadInfoItemName);
        newPrefab.transform.AttachTo(lowerContent.transform);
        ItemHeadInfoItem headinfo = newPrefab.GetComponent<ItemHeadInfoItem>();
        if (headinfo == null)
        {
            headinfo = newPrefab.AddComponent<ItemHeadInfoItem>();
            headinfo.Init();
        }
        headinfo.Open(transform, name, !PlayerMainPanel.bStartPhotoing);
        itemNames.Add(strIdent, headinfo);
    }

    /// <summary>
    /// Routes HP display for a selected object. The local role and dead objects are ignored.
    /// Players get the target bar plus a portrait button that opens SelectPlayer. NPC types 3, 8, 2
    /// and 120 use the boss bar. Type 121 and battle NPCs use the target bar. Any other NPC toggles
    /// HP on its own head label.
    /// </summary>
    public void ShowHP(CGameObject ob)
    {
        if (ob is CRoleObject)
            return;

        if (ob.mDead == 1)
            return;
        if (ob is CPlayerObject)
        {
            // The portrait button is rebound on every call so the menu opens for the object shown
            // most recently.
            BindButton(selectPlayer, () =>
            {
                SelectPlayer(ob);
            }
            , ButtonAniType.shake, true, 0f, 118);

            // Only one of the two bars is visible at a time, so the other one is hidden first.
            bossUIScript.HideMain();
            targetScript.GetComponent<BossStatusUI>().UpdateActiveObj(ob);
        }
        else if (ob is CNpcObject)
        {
            NpcClientTpl info = ((CNpcObject)ob).mNpcInfo;

            int npcType = info.NpcType;
            if (npcType == 3 || npcType == 8 || npcType == 2 || npcType == 120)
            {
                targetScript.HideMain();
                bossUI.GetComponent<BossStatusUI>().UpdateActiveObj(ob);
            }
            else if (npcType == 121 || CNpcObject.bBattleNpc(ob))
            {
                bossUIScript.HideMain();
                targetScript.GetComponent<BossStatusUI>().UpdateActiveObj(ob);
            }
            else
            {
                if (heroInfos.ContainsKey(ob.mstrIdent))
                {
                    // Type 4 and custom NPCs keep their head HP hidden even when selected.
                    if (npcType == 4 || CNpcObject.bCustomNpc(ob))
                        heroInfos[ob.mstrIdent].SetHPActive(false);
                    else
                        heroInfos[ob.mstrIdent].SetHPActive(true);
                }

            }
        }
    }

    /// <summary>
    /// Mirrors the routing in ShowHP to hide the matching display. Exceptions are logged instead of
    /// thrown, because RemoveHeroInfo also calls this while tearing down.
    /// </summary>
    public void HideHP(CGameObject ob)
    {
        try
        {
            if (ob is CNpcObject)
            {
                NpcClientTpl info = ((CNpcObject)ob).mNpcInfo;
                // An NPC without template info is left untouched.
                if (info != null)
                {
                    int npcType = info.NpcType;
                    if (npcType == 3 || npcType == 8 || npcType == 2 || npcType == 120)
                    {
                        bossUI.GetComponent<BossStatusUI>().HideMain();
                    }
                    else if (npcType == 121 || CNpcObject.bBattleNpc(ob))
                    {
                        targetScript.HideMain();
                    }
                    else
                    {
                        if (heroInfos.ContainsKey(ob.mstrIdent))
                        {
                             heroInfos[ob.mstrIdent].SetHPActive(false);
                        }
                    }
                }
            }
            else if (ob is CPlayerObject)
            {
                targetScript.HideMain();
            }
        }
        catch (Exception e)
        {
            LogSystem.LogErrorFormat("[PlayerHeadPanel.HideHP] exception:{0}", e.ToString());
        }
    }



	/// <summary>
	/// Toggles only the label's game object; the entry stays registered.
	/// </summary>
	public void ShowInfo(string strIdent)
	{
		if(heroInfos.ContainsKey(strIdent))
		{
			heroInfos[strIdent].headPrefab.gameObject.SetActive(true);
		}
	}

	public void HideInfo(string strIdent)
	{
		if(heroInfos.ContainsKey(strIdent))
		{
			heroInfos[strIdent].headPrefab.gameObject.SetActive(false);
		}
	}

	public void RemoveInfo(string strIdent)
	{
		RemoveHeroInfo(strIdent);
        RemoveTalkInfo(strIdent);
	}


	/// <summary>
	/// Tears down a head label in order. The pooled object is captured before Close. HP is hidden
	/// while the entry can still be read from heroInfos. The function-NPC index and the role
	/// reference are dropped. Finally the object goes back to the pool for reuse by AddHeroInfo.
	/// </summary>
	private void RemoveHeroInfo(string strIdent)
	{
		try
		{
			PlayerHeadInfoItem headinfo = null;
			if(heroInfos.TryGetValue(strIdent, out headinfo))
			{
                GameObject newPrefab = headinfo.headPrefab.gameObject;
                headinfo.Close();
				HideHP(heroInfos[strIdent]._obj);
                if (heroInfos[strIdent]._obj is CNpcObject)
                {
                    CNpcObject ob = heroInfos[strIdent]._obj as CNpcObject;
                    // The npcInfos entry is removed by template ID, which is the same key AddInfo
                    // used.
                    if (ob.mNpcInfo.NpcType == CGameObject.NPC_FUNC && npcInfos.ContainsKey(ob.mNpcInfo.ID))
                    {
                        npcInfos.Remove(ob.mNpcInfo.ID);
                    }
                }
				heroInfos.Remove(strIdent);
                if (ObjectManager.mRole != null && ObjectManager.mRole.mstrIdent == strIdent)
                {
                    roleHeadInfo = null;
                }
                headinfo.Hide();
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_HeadInfoName, newPrefab);
            }
		}
		catch (Exception e)
		{
			LogSystem.LogErrorFormat("[PlayerHeadPanel.RemoveHeroInfo] exception:{0}", e.ToString());
        }
    }

    /// <summary>
    /// Clears the speech text but keeps the label itself.
    /// </summary>
    public void RemoveTalkInfo(string strIdent)
    {
        try
        {
            PlayerHeadInfoItem headInfo = null;
            if (heroInfos.TryGetValue(strIdent, out headInfo) && headInfo!=null)
            {
                headInfo.ShowTalk(false, string.Empty);
            }
        }
        catch (Exception e)
        {
            LogSystem.LogErrorFormat("[PlayerHeadPanel.RemoveTalkInfo] exception:{0}", e.ToString());
        }
	}

    /// <summary>
    /// Hides the label and returns it to the item pool. Unknown idents are ignored.
    /// </summary>
    public void RemoveItemName(string strIdent)
    {
        ItemHeadInfoItem headinfo = null;
        if (itemNames.TryGetValue(strIdent, out headinfo) && headinfo!=null)
        {
            headinfo.Hide();
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_HeadInfoItemName, headinfo.gameObject);
            itemNames.Remove(strIdent);
        }
    }

	public void RefreshName (string strIdent)
	{
		PlayerHeadInfoItem HeroInfo = null;
		if(heroInfos.TryGetValue(strIdent, out HeroInfo))
		{
			HeroInfo.SetName ();
		}
	}

	public void RefreshSlider (string strIdent)
	{
		PlayerHeadInfoItem HeroInfo = null;
		if(heroInfos.TryGetValue(strIdent, out HeroInfo))
		{
			HeroInfo.SetSlider ();
		}
	}

    /// <summary>
    /// Refreshes the name of the first label whose object name matches, then stops. Later matches
    /// are not touched.
    /// </summary>
    public void UpdateWantedPinkHead(string name)
    {
        foreach (PlayerHeadInfoItem info in heroInfos.Values)
        {
            if (info._obj.Name == name)
            {
                info.SetName();
                return;
            }
        }
    }

    public void UpdateBoardScore()
    {
        foreach (PlayerHeadInfoItem info in heroInfos.Values)
        {
            info.SetBorderScore();
        }
    }

    /// <summary>
    /// Applies a task state to a function NPC that currently has a label. NPCs that are not in view
    /// are skipped.
    /// </summary>
    public void UpdateTaskStage(string npcId, TaskStages taskStage)
    {
        if(npcInfos.ContainsKey(npcId))
        {
            npcInfos[npcId].SetTaskState(taskStage);
        }
    }


    public void HideTarget()
    {
        targetScript.HideMain();
    }


    /// <summary>
    /// Builds the context menu for a clicked player. View, chat and blacklist are always listed.
    /// Gift appears for friends; add-friend only for non-friends of the same nation. Team invite
    /// requires the same nation. Challenge and wanted appear only for recorded enemies. The
    /// player's name is passed to the menu, and each handler casts its data argument to that
    /// string.
    /// </summary>
    private void SelectPlayer(CGameObject cobj)
    {
        List<SystemBtnItem> btnLists = new List<SystemBtnItem>();
        btnLists.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        btnLists.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatRoleBtn));
        // 是否好友
        if (ObjectManager.mRole.friendRecord.IsInFriendList(cobj.Name))
        {
            btnLists.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_Gift"), OnClickGiftBtn));
        }
        else
        {

            // 敌国不能加好友
            if (cobj.Nation == ObjectManager.mRole.Nation)
            {
                btnLists.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_AddFriend"), OnClickAddFriendBtn));
            }
        }
        if (cobj.Nation == ObjectManager.mRole.Nation)
        {
            btnLists.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_GetTeam"), OnClickGetTeamBtn));
        }

        if (ObjectManager.mRole.enemyRecord.GetEnemyData(cobj.Name) != null)
        {
            btnLists.Add(new SystemBtnItem(TextManager.GetUIString("EnemyChallengePanel_Title"), OnClickEnemyChallengeBtn));
            btnLists.Add(new SystemBtnItem(TextManager.GetUIString("WantedPanel_Button_PublishWanted"), OnClickPublishWantedBtn));
        }
        btnLists.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_BlackList"), OnClickBlackListBtn));
        Information baseInfo = null;
        baseInfo = new Information(cobj.Name, cobj.Nation, cobj.mLevel, cobj.mstrGuildName, cobj.sex, cobj.job, false);
        UIManager.CreatePanel<SystemBtnList>(true, btnLists, baseInfo, cobj.Name);
    }
    private void OnClickLookRoleBtn(object data)
    {
        if(!string.IsNullOrEmpty((string)data))
            ThirdRolePanel.Show((string)data);
    }
    private void OnClickChatRoleBtn(object data)
    {
        if (!string.IsNullOrEmpty((string)data))
        {
            ChatModule.OpenChatForPrivate((string)data);
        }
    }

    private void OnClickGetTeamBtn(object data)
    {
        //打开好友组队流程
        TeamPanel.InviteFriendCreateTeam((string)data);
    }

    private void OnClickBlackListBtn(object data)
    {
        ObjectManager.mRole.AddBlackList((string)data);
    }

    private void OnClickGiftBtn(object data)
    {

    }
    private void OnClickAddFriendBtn(object data)
    {
        ObjectManager.mRole.AddFriend((string)data);
    }

    void OnClickEnemyChallengeBtn(object data)
    {
        // The panel receives a 1 followed by the player name as its arguments.
        UIManager.CreatePanel<EnemyChallengePanel>(true, new object[] { 1, (string)data });
    }

    void OnEnemychallengePanelOpen(PanelLogic view, params object[] args)
    {
        if (view == null)
            return;
        EnemyChallengePanel panel = view as EnemyChallengePanel;
        panel.SelecteEnemy((string)args[0]);
    }

    /// <summary>
    /// Opens the wanted panel, then uses CallPanelFunc to pass the name on to
    /// OnWantedPublishPanelOpen.
    /// </summary>
    void OnClickPublishWantedBtn(object data)
    {
        UIManager.CreatePanel<WantedPublishPanel>(true);
        UIManager.CallPanelFunc<WantedPublishPanel>(OnWantedPublishPanelOpen, data);
    }
    /// <summary>
    /// Looks up the enemy record for the name in args[0] and hands it to the panel.
    /// </summary>
    void OnWantedPublishPanelOpen(PanelLogic view, params object[] args)
    {
        if (view == null)
            return;
        WantedPublishPanel panel = view as WantedPublishPanel;
        FriendRecordItem data = ObjectManager.mRole.enemyRecord.GetEnemyData((string)args[0]);
        panel.SeleceCallbeck(data);
    }

    /// <summary>
    /// Hides both status bars when the scene changes, so a bar never stays bound to an object from
    /// the previous scene.
    /// </summary>
    public void OnSceneChangeHeadPanel(params object[] args)
    {
        bossUI.GetComponent<BossStatusUI>().HideMain();
        targetScript.HideMain();
    }

    /// <summary>
    /// Subscribes to scene changes and links this panel to the role. The role gets its own label
    /// only if no panel was linked before.
    /// </summary>
    protected override void OnOpen(params object[] showParams)
    {
        GameSceneManager.mSceneChanged.AppendCalls(OnSceneChangeHeadPanel);
        if (ObjectManager.mRole != null && ObjectManager.mRole.mPlayerHeadPanel == null)
        {
            ObjectManager.mRole.mPlayerHeadPanel = this;
            AddHeroInfo(ObjectManager.mRole);
        }
    }

    /// <summary>
    /// Undoes OnOpen and destroys both label pools. containers is null afterwards, so GetContainer
    /// would fail until OnInit rebuilds the list.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        GameSceneManager.mSceneChanged.RemoveCalls(OnSceneChangeHeadPanel);

        this.containers = null;
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.mPlayerHeadPanel = null;
        }

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoName);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoItemName);
    }

    /// <summary>
    /// Runs after Unity's Update each frame, so labels follow objects that moved this frame. Both
    /// the camera and the canvas must be present.
    /// </summary>
    void LateUpdate()
    {
        Dictionary<string, PlayerHeadInfoItem>.Enumerator itor = heroInfos.GetEnumerator();
        while (itor.MoveNext())
        {
            PlayerHeadInfoItem item = itor.Current.Value;
            if(canvas != null && mainCamera != null)
            {
                item.UpdateUI(mainCamera, canvas);
            }
        }

        Dictionary<string, ItemHeadInfoItem>.Enumerator itor2 = itemNames.GetEnumerator();
        while (itor2.MoveNext())
        {
            ItemHeadInfoItem item = itor2.Current.Value;
            if (canvas != null && mainCamera != null)
            {
                item.UpdateUI(mainCamera, canvas);
            }
        }
    }

	/// <summary>
	/// Shows or hides the direction arrow and returns it; the return value is null if the arrow was
	/// never found.
	/// </summary>
	public Transform GetArrow(bool real)
    {
        if(arrowTrans != null)
        {
            arrowTrans.gameObject.SetActive(real);
        }
        return arrowTrans;
    }

    public void SetGuildDrinkBuff(string uid, int state, int type)
    {
        if (!heroInfos.ContainsKey(uid))
            return;

        PlayerHeadInfoItem item = heroInfos[uid];
        item.SetGuildDrinkState(state, type);

    }

    /// <summary>
    /// Shows or hides function-NPC head labels and all item name labels. Other head labels are not
    /// touched.
    /// </summary>
    public void SetOtherHIActive(bool bshow)
    {
        if (npcInfos != null)
        {
            Dictionary<string, PlayerHeadInfoItem>.Enumerator itor = npcInfos.GetEnumerator();
            while (itor.MoveNext())
            {
                KeyValuePair<string, PlayerHeadInfoItem> pair = itor.Current;
                pair.Value.SetActive(bshow);
            }
        }

        if (itemNames != null)
        {
            Dictionary<string, ItemHeadInfoItem>.Enumerator itor = itemNames.GetEnumerator();
            while (itor.MoveNext())
            {
                KeyValuePair<string, ItemHeadInfoItem> pair = itor.Current;
                if(bshow)
                    pair.Value.Show();
                else
                    pair.Value.Hide();
            }
        }
    }

    /// <summary>
    /// Sets label visibility for photo mode. When bStart is false, every listed label is shown. For
    /// example, with bStart true, bShowRole true and bShowPlayer false, the role stays visible
    /// while players and NPCs are hidden.
    /// </summary>
    public void SetRoleHIActive(bool bStart, bool bShowRole, bool bShowPlayer)
    {
        // During photo mode, players are shown only when both role and players are requested.
        bInShowRole = bShowRole && bShowPlayer;

        if (roleHeadInfo!=null)
        {
            roleHeadInfo.SetActive(bShowRole || !bStart);
        }

        if (heroInfos != null)
        {
            Dictionary<string,PlayerHeadInfoItem>.Enumerator itor = heroInfos.GetEnumerator();
            while (itor.MoveNext())
            {
                KeyValuePair<string, PlayerHeadInfoItem> pair = itor.Current;
                CGameObject ob = null;
                // Labels whose ident is not found in ObjectManager.mObjects keep their current
                // visibility.
                if (ObjectManager.mObjects.TryGetValue(pair.Key, out ob) && ob!=null)
                {
                    if(ob is CPlayerObject)
                    {
                        pair.Value.SetActive(bInShowRole || !bStart);
                    }
                    else if(ob is CNpcObject)
                    {
                        pair.Value.SetActive(!bStart);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the labels parented into one cloned headInfoContent object.
    /// </summary>
    public class HeadTextContainer
    {
        public int index;
        public int num;
        public GameObject obj;
        public HeadTextContainer(GameObject _obj)
        {
            // Each container is a new copy of the template. GetContainer parents it under the
            // panel.
            this.obj = GameObject.Instantiate(_obj);
        }
    }
}
