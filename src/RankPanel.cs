/*
 * Shows a leaderboard panel made of three parts: a left column of rank categories built from the
 * RankInfoData templates, a nation filter (all, JIANG, CHAO), and a recycling scroll list of
 * entries with the player's own rank beside it. Choosing a category or nation stores the choice in
 * selectedType or selectedNation and calls QueryRank, which sends two RankManager queries.
 * on_rank_self_server_callback writes the player's own rank, while on_rank_callback parses the
 * rows through GetRankList into data and restarts the loop scroll. The scroll then calls
 * FreshRankItemsCallBack to fill each pooled row from data by index. OnInit must run first,
 * because every later step uses the tabs, dictionaries and pool it creates.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Framework;
using Galletro.Client.Core.Util;
using System.Collections.Generic;
using System;
using Galletro.PropParser;

public class RankPanel : PanelLogic
{
    /// <summary>
    /// Recycling list whose rows are popped from and pushed back to the Prefab_RankPanel_RankInfo
    /// pool by InitScroll.
    /// </summary>
    LoopVerticalScrollRect m_scrollRect = null;

    //跟本朝,本江下级选择相关的变量
    private DictionaryEx<string, GameObject> selectedImages = null;
    /// <summary>
    /// Keyed by the same RankName as selectedImages; QueryRank toggles both maps together for each
    /// key.
    /// </summary>
    private DictionaryEx<string, GameObject> selectedTextes = null;
    private Text myRank = null;
    /// <summary>
    /// None means no nation filter; each nation button compares against it so that pressing the
    /// active filter again sends no new query.
    /// </summary>
    private CampType selectedNation = CampType.None;
    /// <summary>
    /// Category currently shown; null until a tab click, OnOpen or FistComeSelect picks one, and
    /// QueryRank does nothing while it is null.
    /// </summary>
    private RankInfo selectedType = null;
    /// <summary>
    /// Maps each shown category's RankName to its tab object; SetNationPar walks its mList to
    /// expand one tab and collapse the rest.
    /// </summary>
    private DictionaryEx<string, GameObject> leftTabs = null;
    /// <summary>
    /// Single nation-filter container that is moved under the "Node" child of whichever tab is
    /// expanded.
    /// </summary>
    private GameObject nations = null;
    private Button all = null;
    private Button jh = null;
    private Button ct = null;
    private Text titleName = null;
    private GameObject selectedNationImage = null;
    private Text selectedNationText = null;
    private Button link = null;

    protected List<RankData.RankInfo> m_rankInfos = null;
    /// <summary>
    /// Rows from the latest on_rank_callback, read by FreshRankItemsCallBack using the scroll row
    /// index.
    /// </summary>
    private List<RankData.RankInfo> data = null;

    /// <summary>
    /// The name argument is not passed on; the base always receives "RankPanel".
    /// </summary>
    public RankPanel(string name) : base("RankPanel")
    {
    }

    protected override void OnInit()
    {
        link = gameObject.FindChild<Button>("Link");
        titleName = gameObject.FindChild<Text>("InfoTitle");
        leftTabs = new DictionaryEx<string, GameObject>();
        nations = gameObject.FindChild("Nations");
        
        // Kept hidden here; FistComeSelect activates it when the panel opens without parameters.
        gameObject.SetActive(false);

        // Registers the "RankPrefab" child as the pool template that InitScroll pops rows from;
        // OnClose destroys this pool.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_RankPanel_RankInfo, gameObject.FindChild("RankPrefab"), false);

        BindButton("CloseBtn", new UnityEngine.Events.UnityAction(CloseClick));

        myRank = gameObject.FindChild<Text>("MyRankText");

        m_scrollRect = gameObject.FindChild<LoopVerticalScrollRect>("ScrollView");

        GameObject rankTypeTemp = gameObject.FindChild("RankType");
        GameObject rankTypes = gameObject.FindChild("RankTypes");

        selectedImages = new DictionaryEx<string, GameObject>();
        selectedTextes = new DictionaryEx<string, GameObject>();
        selectedNation = CampType.None;

        all = gameObject.FindChild<Button>("ALL");
        jh = gameObject.FindChild<Button>("JH");
        ct = gameObject.FindChild<Button>("CT");
        selectedNationImage = gameObject.FindChild("SelectedNation");
        selectedNationText = gameObject.FindChild<Text>("SelectedNationText");
        // Label starts as "all" to match selectedNation being None.
        selectedNationText.text = TextManager.GetString("CharacterPanel_All");

        // Each nation button acts only when the choice changes. It sets selectedNation before
        // QueryRank so the query uses the new filter, then moves the shared highlight image and
        // label under the pressed button; SetAsFirstSibling places the highlight first among the
        // button's children so it renders beneath them.
        BindButton(all, () =>
        {
            if (selectedNation != CampType.None)
            {
                selectedNation = CampType.None;
                QueryRank();
                selectedNationImage.transform.AttachTo(all.transform);
                selectedNationImage.transform.SetAsFirstSibling();
                selectedNationText.text = TextManager.GetString("CharacterPanel_All");
                selectedNationText.transform.AttachTo(all.transform);
            }
        });
        // Same pattern as the ALL button, filtering to CampType.JIANG.
        BindButton(jh, () =>
        {
            if (selectedNation != CampType.JIANG)
            {
                selectedNation = CampType.JIANG;
                QueryRank();
                
                selectedNationImage.transform.AttachTo(jh.transform);
                selectedNationImage.transform.SetAsFirstSibling();
                selectedNationText.text = TextManager.GetString("CampBattle_River");
                selectedNationText.transform.AttachTo(jh.transform);
            }
        });
        // Same pattern as the ALL button, filtering to CampType.CHAO.
        BindButton(ct, () =>
        {
            if (selectedNation != CampType.CHAO)
            {
                selectedNation = CampType.CHAO;
                QueryRank();
                selectedNationImage.transform.AttachTo(ct.transform);
                selectedNationImage.transform.SetAsFirstSibling();
                selectedNationText.text = TextManager.GetString("CampBattle_Cour");
                selectedNationText.transform.AttachTo(ct.transform);
            }
        });

        // Creates one tab per template whose Show is 1; other templates get no entry in leftTabs,
        // selectedImages or selectedTextes, so they cannot be selected from the tab column.
        foreach (var t in TemplateManager.GetTemplateData<RankInfoData>().GetAll())
        {
            if (t.Show != 1)
                continue;
            GameObject rankTypeItem = GameObject.Instantiate(rankTypeTemp) as GameObject;
            rankTypeItem.FindChild<Text>("MainText").text = t.Name;
            rankTypeItem.FindChild<Text>("MainTextSelected").text = t.Name;

            selectedImages.Add(t.RankName, rankTypeItem.FindChild("MainSelected"));
            selectedTextes.Add(t.RankName, rankTypeItem.FindChild("MainTextSelected"));
            // The click handler captures tempInfo, a local declared inside the loop body, so each
            // tab's handler refers to its own template.
            RankInfo tempInfo = t;
            BindButton(rankTypeItem.FindChild<Button>("MainBtn"), () =>
            {
                // A click on a different category selects it, queries and expands its tab. A click
                // on the already selected tab toggles its height: at 214 it collapses to 58 and
                // hides the nation filter, and at any other height it expands back to 214 and
                // shows the filter.
                LayoutElement leftySon = leftTabs[tempInfo.RankName].GetComponent<LayoutElement>();
                if (selectedType != tempInfo)
                {
                    selectedType = tempInfo;
                    QueryRank();
                    SetNationPar(tempInfo);
                }
                else if (leftySon.preferredHeight == 214)
                {
                    leftySon.preferredHeight = 58;
                    nations.SetActive(false);
                }
                else
                {
                    leftySon.preferredHeight = 214;
                    nations.SetActive(true);
                }
            });
            rankTypeItem.SetActive(true);
            rankTypeItem.transform.AttachTo(rankTypes.transform);

            // Registered after the handler is bound, which is fine because the handler reads
            // leftTabs only when it is clicked.
            leftTabs.Add(tempInfo.RankName, rankTypeItem);
        }
    }
    /// <summary>
    /// Compares each key in leftTabs.mList with the chosen RankName. The matching tab receives the
    /// nation container under its "Node" child and a height of 214, and every other tab is set to
    /// 58, so afterwards exactly one tab is expanded.
    /// </summary>
    private void SetNationPar(RankInfo tempInfo)
    {
        for (int i = 0; i < leftTabs.Count; i++)
        {
            if (tempInfo.RankName == leftTabs.mList[i])
            {
                nations.transform.AttachTo(leftTabs[leftTabs.mList[i]].FindChild<Transform>("Node"));
                leftTabs[leftTabs.mList[i]].GetComponent<LayoutElement>().preferredHeight = 214;
                nations.SetActive(true);
            }
            else
            {
                leftTabs[leftTabs.mList[i]].GetComponent<LayoutElement>().preferredHeight = 58;
            }
        }
    }
    /// <summary>
    /// The first parameter, when present, must be a string RankName, because the cast throws
    /// otherwise. If no template has that name, or it is already selected, nothing changes; with no
    /// parameters, the default category is opened instead.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        if (showParams.Length > 0)
        {
            RankInfo rankTp = null;
            foreach (var t in TemplateManager.GetTemplateData<RankInfoData>().GetAll())
            {
                if (t.RankName.Equals((string)showParams[0]))
                {
                    rankTp = t;
                    break;
                }
            }
            if (rankTp != null && selectedType != rankTp)
            {
                selectedType = rankTp;
                QueryRank();
                SetNationPar(rankTp);
            }
        }
        else
        {
            FistComeSelect();
        }
    }

    /// <summary>
    /// Clears the scroll, drops the highlight maps and the m_rankInfos list, and destroys the row
    /// pool created in OnInit.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        LoopScrollManager.Clear(m_scrollRect);

        selectedImages = null;
        selectedTextes = null;
        m_rankInfos = null;
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_RankPanel_RankInfo);
    }

    /// <summary>
    /// Shows the panel and selects template "1001" as the default category. This needs that
    /// template to exist and to have Show equal to 1, because its RankName is used directly as a
    /// leftTabs key.
    /// </summary>
    private void FistComeSelect()
    {
        gameObject.SetActive(true);

        if (TemplateManager.GetTemplateData<RankInfoData>().data.Length > 0)
        {
            selectedType = TemplateManager.GetTemplateData<RankInfoData>().GetTemplate("1001");
            nations.transform.AttachTo(leftTabs[selectedType.RankName].FindChild<Transform>("Node"));
            leftTabs[selectedType.RankName].GetComponent<LayoutElement>().preferredHeight = 214;
            nations.SetActive(true);
            QueryRank();
        }
    }

    private void CloseClick()
    {
        UIManager.HidePanel(this);
    }

    /// <summary>
    /// Starts the loop scroll with maxcount rows. Rows are filled by FreshRankItemsCallBack,
    /// returned to the pool when recycled, and created by popping from the same pool.
    /// </summary>
    private void InitScroll(int maxcount)
    {
         LoopScrollManager.Start(m_scrollRect, maxcount, FreshRankItemsCallBack,
            delegate(Transform item, int index)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_RankPanel_RankInfo, item.gameObject);
            },
            () => PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_RankPanel_RankInfo));
    }

    /// <summary>
    /// Fills one pooled row from data[index]; an index past the end of data, or a null entry,
    /// leaves the row untouched.
    /// </summary>
    private void FreshRankItemsCallBack(GameObject rankItem, int index, bool bRefresh)
    {
        if (index >= data.Count || data[index] == null)
        {
            return;
        }
        rankItem.SetActive(true);
        int rank = data[index].localNum;

        var rank1Marker = rankItem.FindChild("1");
        var rank2Marker = rankItem.FindChild("2");
        var rank3Marker = rankItem.FindChild("3");

        var rankText = rankItem.FindChild<Text>("RankText");
        var playerNameText = rankItem.FindChild<Text>("PlayerName");
        var playerTitle = rankItem.FindChild<Text>("Info");
        GameObject playerHeadInfo = rankItem.FindChild("MyHeadInfo");
        GameObject petHeadInfo = rankItem.FindChild("PetHeadInfo");
        UGUISprite headSprite = playerHeadInfo.FindChild<UGUISprite>("headmask/head");
        UGUISprite petHeadSprite = petHeadInfo.FindChild<UGUISprite>("head");

        rank1Marker.SetActive(false);
        rank2Marker.SetActive(false);
        rank3Marker.SetActive(false);
        rankText.gameObject.SetActive(false);

        // Ranks 1 to 3 show their marker object; any other rank shows the number instead, so
        // localNum 7 shows "7".
        switch (rank)
        {
            case 1:
                rank1Marker.SetActive(true);
                break;
            case 2:
                rank2Marker.SetActive(true);
                break;
            case 3:
                rank3Marker.SetActive(true);
                break;
            default:
                rankText.gameObject.SetActive(true);
                rankText.text = rank.ToString();
                break;
        }
        string roleName = data[index].roleName;

        // Pet lists show "PetName(Owner)"; every other list shows "Owner(Camp)" using the row's
        // nation.
        switch (selectedType.RankName)
        {
            case "pet_rank_list":
            case "pet_rank_list_seven":
                playerNameText.text = UtilTools.StringBuilder(new object[] { ObjectManager.mRole.GetPartnerColorNameStr(data[index].petId), "(", roleName, ")" });
                break;
            default:
                playerNameText.text = UtilTools.StringBuilder(new object[] { roleName, "(", ObjectManager.mRole.GetCampName((CampType)data[index].nation), ")" });
                break;
        }		
        // Chooses the info column by category: level, peerage title from nation plus value, pet
        // score, fight power, or else the raw info value when it is not null.
        switch (selectedType.RankName)
        {
            case "player_level_rank_list":
            case "player_level_rank_list_seven":
                // Passes true here, whereas the static FreshRankItems passes false for the same
                // call.
                UIHelp.ShowOtherLevel(playerTitle, (int)data[index].info, true, string.Empty, 0);
                break;
            case "peerage_rank_list":
                if (data[index].info != null)
                    playerTitle.text = TextManager.GetString(ObjectManager.mRole.GetRankName(data[index].nation, (int)data[index].info));
                    
                break;
            case "pet_rank_list":
            case "pet_rank_list_seven":
                playerTitle.text = data[index].petScore.ToString();
                break;
            case "player_fight_power_rank_list":
            case "player_fight_power_rank_list_seven":
                UIHelp.ShowPower(playerTitle, (int)data[index].info, string.Empty);
                break;
            default:
                if (data[index].info != null)
                    playerTitle.text = data[index].info.ToString();
                    break;
                    
        }
        // Pet lists show the pet head and open the partner view on click; all others show the
        // player head and open the role view.
        switch (selectedType.RankName)
        {
            case "pet_rank_list":
            case "pet_rank_list_seven":
                playerHeadInfo.SetActive(false);
                petHeadInfo.SetActive(true);
                string petId = data[index].petId;
                if (!string.IsNullOrEmpty(petId))
                {			
                    // Keeps the previous sprite when the pet id is empty.
                    petHeadSprite.spriteName = petId;
                }
                BindButton(rankItem.GetComponent<Button>(), () =>
                {
                    ThirdPartnerPanel.ShowPartner(roleName, petId);
                });
                break;
            default:
                RankData.RankInfo tmpRankData = data[index];
                playerHeadInfo.SetActive(true);
                petHeadInfo.SetActive(false);
                // Loads the head icon from the row's role name, job and sex.
                HttpManager.SetPlayerHeadIcon(tmpRankData.roleName, tmpRankData.job, tmpRankData.sex, headSprite);
                BindButton(rankItem.GetComponent<Button>(), () =>
                {
                    ThirdRolePanel.Show(roleName);
                });
                break;
        }
	}

    /// <summary>
    /// Shows only the child at index (job - 1) * 2 and hides every other child: job 1 shows child
    /// 0, job 2 shows child 2, and job 3 shows child 4.
    /// </summary>
    private void SetIcon(Transform icons, int job)
    {
        for (int i = 0; i < icons.childCount; ++i)
		{
			icons.GetChild(i).gameObject.SetActive((job - 1) * 2 == i);
		}
    }

    /// <summary>
    /// Sends the two rank queries for the current category and nation and refreshes the
    /// category-dependent UI first.
    /// </summary>
    private void QueryRank()
    {
        if (selectedType == null)
        {
            return;
        }
        link.GetComponentInChildren<Text>().text = TextManager.GetString(selectedType.UpBtnName);
        // The handler reads selectedType when clicked, so it follows the category selected at that
        // moment.
        BindButton(link, delegate
        {
            HideSelf();
            ObjectManager.mRole.GotoLinkTarget(selectedType.Link);
        });
        // Turns on the highlight image and text only for the selected category's tab.
        foreach (string key in selectedImages.Keys)
        {
            selectedImages[key].SetActive(key == selectedType.RankName);
            selectedTextes[key].SetActive(key == selectedType.RankName);
        }
        titleName.text = selectedType.Title;

        string roleName = string.Empty;
        // The player's own name is the filter value for the self-rank query below.
        ObjectManager.mRole.mDataObject.QueryPropWideStr("Name", ref roleName);
        //准备自己的排名数据
        switch (selectedNation)
        {
            case CampType.None:
                RankManager.QueryRankProp(2, selectedType.RankName, selectedType.Index + 1, 1, on_rank_self_server_callback, 1, "player_name", WideStr.Make(roleName));
                RankManager.QueryRankProp(1, selectedType.RankName, selectedType.Index + 1, selectedType.Count, on_rank_callback);
                break;
            case CampType.JIANG:
                RankManager.QueryRankProp(2, selectedType.RankName, selectedType.Index + 1, 1, on_rank_self_server_callback, 1, 
                    "player_name", WideStr.Make(roleName), 
                    "player_nation", (Int32)CampType.JIANG);
                RankManager.QueryRankProp(1, selectedType.RankName, selectedType.Index + 1, selectedType.Count, on_rank_callback, 0,
                    "player_nation", (Int32)CampType.JIANG);
                break;
            case CampType.CHAO:
                RankManager.QueryRankProp(2, selectedType.RankName, selectedType.Index + 1, 1, on_rank_self_server_callback, 1, 
                    "player_name", WideStr.Make(roleName),
                    "player_nation", (Int32)CampType.CHAO);
                RankManager.QueryRankProp(1, selectedType.RankName, selectedType.Index + 1, selectedType.Count, on_rank_callback, 0,
                    "player_nation", (Int32)CampType.CHAO);
                break;
        }
    }

    /// <summary>
    /// Replies that arrive after the panel is gone are ignored.
    /// </summary>
    protected void on_rank_self_server_callback(VarList args, Int32 row, Int32 col, Int32 index, Int32 start)
    {
        if (!UIManager.HasPanel<RankPanel>())
        {
            return;
        }
        // A row count above zero means the player's entry was found. index points at the row
        // start, whose first column is totleNum, so adding one reads localNum: an index of 5 reads
        // column 6.
        if (row > 0)
        {
            index++;
            //index就是自己在列表当中的排名
            myRank.text = args.GetInt32(index).ToString();
        }
        else
        {
            myRank.text = TextManager.GetString("RankPanel_NoRank");
        }
    }

    /// <summary>
    /// Replaces data with the parsed rows and restarts the scroll with their count, so the list
    /// shows only the latest reply.
    /// </summary>
    protected void on_rank_callback(VarList args, Int32 row, Int32 col, Int32 index, Int32 start)
    {
        if (!UIManager.HasPanel<RankPanel>())
        {
            return;
        }

        data = GetRankList(args, row, col, index);
        InitScroll(data.Count);
    }

    /// <summary>
    /// Row i starts at index + col * i, so with index 3 and col 8 the rows start at 3 and 11; col
    /// is the row stride, so a layout that reads fewer than col values still lines up. The string
    /// at position 2 of args selects the column layout, and every layout starts with totleNum then
    /// localNum. An unknown name still adds a row with default fields. The list is finally sorted
    /// by RankInfo's own ordering.
    /// </summary>
    public static List<RankData.RankInfo> GetRankList(VarList args, Int32 row, Int32 col, Int32 index)
    {
        List<RankData.RankInfo> dataList = new List<RankData.RankInfo>();
        int localIndex = 0;
        for (Int32 i = 0; i < row; i++)
        {
            RankData.RankInfo info = new RankData.RankInfo();
            localIndex = index + col * i;
            switch (args.GetString(2))
            {
                // The read order in each case must match the order of the reply's columns, because
                // each read advances localIndex by one.
                case "revenge_arena_rank_list":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.info = args.GetInt32(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    break;
                // Level, power, trade silver, exploit and red packet lists use the same column
                // order: name, job, sex, nation, value, online.
                case "player_level_rank_list":
                case "player_level_rank_list_seven":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    info.info = args.GetInt32(localIndex++);
                    info.online = args.GetInt32(localIndex++);
                    break;
                case "player_fight_power_rank_list":
                case "player_fight_power_rank_list_seven":
                case "player_cost_tradesilver_list":
                case "player_cost_tradesilver_list_seven":
                case "player_exploit_list":
                case "player_exploit_list_seven":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    info.info = args.GetInt32(localIndex++);
                    info.online = args.GetInt32(localIndex++);
                    break;
                // The charm layout stores the online column's position but skips it, reading the
                // value after it.
                case "player_charm_rank":
                case "player_charm_rank_seven":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    localIndex++;//on_line
                    info.info = args.GetInt32(localIndex++);
                    break;
                // Arena rows also build a RoleModel for display; the level doubles as the info
                // value, and the skipped and state columns are read only to keep positions
                // aligned.
                case "arena_rank_list":
                    info.modelInfo = new RoleModel();
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.modelInfo.gender = args.GetInt32(localIndex++);
                    info.sex = info.modelInfo.gender;
                    info.nation = args.GetInt32(localIndex++);
                    info.power = args.GetInt32(localIndex++);
                    localIndex++;//职位
                    info.level = args.GetInt32(localIndex++);//等级
                    info.info = info.level;
                    info.arenaState = args.GetInt32(localIndex++);//竞技场占有状态，不显示
                    info.modelInfo.name = info.roleName;
                    info.modelInfo.clothModel = args.GetString(localIndex++);
                    info.modelInfo.weapenModel = args.GetString(localIndex++);
                    localIndex++;//model_color，不显示
                    info.modelInfo.modelId = args.GetString(localIndex++);
                    info.roleFlag = args.GetInt32(localIndex++);
                    info.arena_sn = args.GetString(localIndex++);
                    break;
                // Tower and peerage rows place the value right after the name, and sex before job.
                case "world_tower_rank_list":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.info = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    break;
                case "peerage_rank_list":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.info = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    break;
                case "player_red_packet_rank_list":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    info.info = args.GetInt32(localIndex++);
                    info.online = args.GetInt32(localIndex++);
                    break;
                // Pet rows carry the pet id and score before the owner name, and have no job, sex
                // or nation columns.
                case "pet_rank_list":
                case "pet_rank_list_seven":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.petId = args.GetString(localIndex++);
                    info.petScore = args.GetInt32(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    break;
                // Activity rows add a uid column before the name; the charm variant skips an
                // online column, while the guard variant reads a level instead.
                case "player_act_charm_rank":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.uid = args.GetString(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    localIndex++;//on_line
                    info.info = args.GetInt32(localIndex++);
                    break;
                case "player_act_guard_rank":
                    info.totleNum = args.GetInt32(localIndex++);
                    info.localNum = args.GetInt32(localIndex++);
                    info.uid = args.GetString(localIndex++);
                    info.roleName = args.GetWideStr(localIndex++);
                    info.job = args.GetInt32(localIndex++);
                    info.sex = args.GetInt32(localIndex++);
                    info.nation = args.GetInt32(localIndex++);
                    info.level= args.GetInt32(localIndex++);
                    info.info = args.GetInt32(localIndex++);
                    break;
            }
            dataList.Add(info);
        }

        dataList.Sort();

        return dataList;
    }


    /// <summary>
    /// Fills a row for a given list name and entry without using this panel's fields, so it works
    /// without a panel instance. Unlike FreshRankItemsCallBack, it reads the head sprite from
    /// "head" directly, picks the icon via UtilTools.GetSpriteName, passes false to ShowOtherLevel
    /// and binds no click handler; rankItem is never reassigned despite being passed by ref.
    /// </summary>
    public static void FreshRankItems(ref GameObject rankItem, String rankName, RankData.RankInfo info, int index)
    {
        // A null entry leaves the row unchanged.
        if (info == null)
        {
            return;
        }
        rankItem.SetActive(true);
        int rank = info.localNum;
        var rank1Marker = rankItem.FindChild("1");
        var rank2Marker = rankItem.FindChild("2");
        var rank3Marker = rankItem.FindChild("3");

        var rankText = rankItem.FindChild<Text>("RankText");
        var playerNameText = rankItem.FindChild<Text>("PlayerName");
        var playerTitle = rankItem.FindChild<Text>("Info");
        GameObject playerHeadInfo = rankItem.FindChild("MyHeadInfo");
        GameObject petHeadInfo = rankItem.FindChild("PetHeadInfo");
        UGUISprite headSprite = playerHeadInfo.FindChild<UGUISprite>("head");
        UGUISprite petHeadSprite = petHeadInfo.FindChild<UGUISprite>("head");

        rank1Marker.SetActive(false);
        rank2Marker.SetActive(false);
        rank3Marker.SetActive(false);
        rankText.gameObject.SetActive(false);

        // Same rank display rule as the panel's callback: markers for 1 to 3, and the number
        // otherwise.
        switch (rank)
        {
            case 1:
                rank1Marker.SetActive(true);
                break;
            case 2:
                rank2Marker.SetActive(true);
                break;
            case 3:
                rank3Marker.SetActive(true);
                break;
            default:
                rankText.gameObject.SetActive(true);
                rankText.text = rank.ToString();
                break;
        }
        string roleName = info.roleName;

        switch (rankName)
        {
            case "pet_rank_list":
            case "pet_rank_list_seven":
                playerNameText.text = UtilTools.StringBuilder(new object[] { ObjectManager.mRole.GetPartnerColorNameStr(info.petId), "(", roleName, ")" });
                break;
            default:
                playerNameText.text = UtilTools.StringBuilder(new object[] { roleName, "(", ObjectManager.mRole.GetCampName((CampType)info.nation), ")" });
                break;
        }
        // Same info-column choice as FreshRankItemsCallBack, keyed by the rankName argument.
        switch (rankName)
        {
            case "player_level_rank_list":
            case "player_level_rank_list_seven":
                UIHelp.ShowOtherLevel(playerTitle, (int)info.info, false, string.Empty, 0);
                break;
            case "peerage_rank_list":
                if (info.info != null)
                    playerTitle.text = TextManager.GetString(ObjectManager.mRole.GetRankName(info.nation, (int)info.info));
                    
                break;
            case "pet_rank_list":
            case "pet_rank_list_seven":
                playerTitle.text = info.petScore.ToString();
                break;
            case "player_fight_power_rank_list":
            case "player_fight_power_rank_list_seven":
                UIHelp.ShowPower(playerTitle, (int)info.info, string.Empty);
                break;
            default:
                if (info.info != null)
                    playerTitle.text = info.info.ToString();
                    break;
                    
        }
        switch (rankName)
        {
            case "pet_rank_list":
            case "pet_rank_list_seven":
                playerHeadInfo.SetActive(false);
                petHeadInfo.SetActive(true);
                string petId = info.petId;
                if (!string.IsNullOrEmpty(petId))
                {			
                    petHeadSprite.spriteName = petId;
                }
                break;
            default:
                playerHeadInfo.SetActive(true);
                petHeadInfo.SetActive(false);

                string roleIcon = UtilTools.GetSpriteName(info.job, info.sex);
                // Keeps the existing head sprite when no icon name is found for the job and sex.
                if (!string.IsNullOrEmpty(roleIcon))
                {
                    headSprite.spriteName = roleIcon;
                }
                break;
        }
    }

}
