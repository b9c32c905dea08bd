/*
 * Lets the player pick a candidate from a fight-power ranking of their nation and appoint them to
 * an office. OnOpen receives the office type and the current office holders keyed by type, and
 * turns the holders into a lookup by name. It then requests a rank page, whose rows arrive in
 * OnRankCallback. The callback parses the rows, drops anyone who already holds an office, sorts
 * them and feeds a LoopScrollRect whose items are taken from and returned to a prefab pool.
 * FreshRankItemsCallBack draws each visible row and stores the clicked row in mSelectedIndex,
 * which the apply button reads.
 */
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using System;

public class CampAppointmentPanel : SubPanelLogic
{
    /// <summary>
    /// Index into rankInfoList of the chosen row. -1 means nothing is picked, and apply then shows
    /// a tip instead of sending.
    /// </summary>
    private int mSelectedIndex = -1;

    private LoopScrollRect scrollRect;
    private GameObject rankItem;
    private GameObject selectedEff;
    private Button btnApply;
    private Button btnClosed;

    private List<RankData.RankInfo> rankInfoList;
    private Dictionary<string, CampPanel.OfficialInfoData> officialDic;

    protected override void OnInit()
    {
        base.OnInit();

        scrollRect = gameObject.FindChild<LoopScrollRect>("MaskBG/Buttom/List/Scroll View");
        rankItem = gameObject.FindChild("MaskBG/Buttom/List/ApplyerItem");
        btnApply = gameObject.FindChild<Button>("MaskBG/Buttom/ApplyBtn");
        btnClosed = gameObject.FindChild<Button>("MaskBG/Top/CloseBG/BtnClose");
        selectedEff = gameObject.FindChild("MaskBG/Buttom/List/Selected");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_CampInfo_RankInfo, rankItem, true);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Without exactly two arguments, no buttons are bound and no rank query is made.
        if (args.Length != 2)
            return;
        MessageDefine.ENationOfficialType type = (MessageDefine.ENationOfficialType)(int)args[0];
        // Keyed by holder name so rank rows can be matched by roleName. Entries with a null value
        // or an empty name are left out.
        officialDic = new Dictionary<string, CampPanel.OfficialInfoData>();
        Dictionary<MessageDefine.ENationOfficialType, CampPanel.OfficialInfoData> OfficInfoDic = (Dictionary<MessageDefine.ENationOfficialType, CampPanel.OfficialInfoData>)args[1];
        foreach (KeyValuePair<MessageDefine.ENationOfficialType, CampPanel.OfficialInfoData> kv in OfficInfoDic)
        {
            if (kv.Value != null && !string.IsNullOrEmpty(kv.Value.name))
                officialDic.Add(kv.Value.name, kv.Value);
        }

        BindButton(btnClosed, () =>
        {
            Close();
            // The panel's object is destroyed after closing, both here and after a successful
            // appointment.
            Destroy(gameObject);
        });

        BindButton(btnApply, () =>
        {
            if (mSelectedIndex != -1)
            {
                RankData.RankInfo rankInfo = rankInfoList[mSelectedIndex];
                if (rankInfo != null)
                {
                    // Sends the role name of the picked row together with the office type from the
                    // first argument, cast to int.
                    MessageHandler.OnLogicAppointOfficial(Galletro.Client.Core.WideStr.Make(rankInfo.roleName), (int)type);
                    Close();
                    Destroy(gameObject);
                }
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetString("CampPanel_AppointTip"));
            }
        });

        // Finds the rank template by name. The query below passes its Index plus one as the start
        // and its Count as the amount, along with the player_nation column and the role's Nation.
        RankInfo rankTemp = TemplateManager.GetTemplateData<RankInfoData>().Query(info =>
        {
            if (info.RankName.Equals("player_fight_power_rank_list"))
                return true;
            return false;
        });

        RankManager.QueryRankProp(1, rankTemp.RankName, rankTemp.Index + 1, rankTemp.Count, OnRankCallback, 0, "player_nation", ObjectManager.mRole.Nation);
    }

    protected override void OnClose()
    {
        base.OnClose();
        LoopScrollManager.Clear(scrollRect);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CampInfo_RankInfo);
    }

    protected void OnRankCallback(VarList args, int row, int col, int index, int start)
    {
        rankInfoList = new List<RankData.RankInfo>();
        int k = 0;
        for (int j = 0; j < row; ++j)
        {
            RankData.RankInfo info = new RankData.RankInfo();
            // Results come as one flat list. Row j starts at index + col * j, and its first eight
            // values are read in a fixed order; e.g. with index 4 and col 8, the third row (j = 2)
            // starts at 20.
            k = index + col * j;
            info.totleNum = args.GetInt32(k++, 0);
            info.localNum = args.GetInt32(k++, 0);
            info.roleName = args.GetWideStr(k++, "");
            info.job = args.GetInt32(k++, 0);
            info.sex = args.GetInt32(k++, 0);
            info.nation = args.GetInt32(k++, 0);
            info.info = args.GetInt32(k++, 0);
            info.online = args.GetInt32(k++, 0);
            // Players who already hold an office are not offered for appointment.
            if (!officialDic.ContainsKey(info.roleName))
            {
                rankInfoList.Add(info);
            }
        }

        rankInfoList.Sort();

        LoopScrollManager.Clear(scrollRect);
        LoopScrollManager.Start(scrollRect, rankInfoList.Count, FreshRankItemsCallBack, (item, rIndex) =>
        {
            // If the selected row's item is recycled, the highlight goes back onto the panel and
            // is hidden, so it is not pooled along with the item.
            if (rIndex == mSelectedIndex)
            {
                selectedEff.SetActive(false);
                selectedEff.transform.AttachTo(this.transform);
            }
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CampInfo_RankInfo, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CampInfo_RankInfo);
        });
    }

    //刷新排名滚动视图的Item组件回调
    void FreshRankItemsCallBack(GameObject rankItem, int index, bool bRefresh)
    {
        rankItem.SetActive(true);

        // localNum decides the shown rank, not the row's position in the filtered list.
        int rank = rankInfoList[index].localNum;

        GameObject guazi1 = rankItem.FindRecursively("1");
        GameObject guazi2 = rankItem.FindRecursively("2");
        GameObject guazi3 = rankItem.FindRecursively("3");
        Text rankT = rankItem.FindChild<Text>("RankText");

        // All rank markers are reset first, because pooled items keep the state of the row they
        // showed before.
        guazi1.SetActive(false);
        guazi2.SetActive(false);
        guazi3.SetActive(false);
        rankT.gameObject.SetActive(false);

        switch (rank)
        {
            case 1:
                guazi1.SetActive(true);
                break;

            case 2:
                guazi2.SetActive(true);
                break;

            case 3:
                guazi3.SetActive(true);
                break;

            default:
                rankT.gameObject.SetActive(true);
                rankT.text = rank.ToString();
                break;
        }

        string name = rankInfoList[index].roleName;
        rankItem.FindRecursively("PlayerName").GetComponent<Text>().text = UtilTools.StringBuilder(name, "(", ObjectManager.mRole.GetCampName((CampType)rankInfoList[index].nation), ")");

        if (rankInfoList[index].info != null)
        {
            rankItem.FindRecursively("Info").GetComponent<Text>().text = rankInfoList[index].info.ToString();
        }

        string temp = UtilTools.GetSpriteName(rankInfoList[index].job, rankInfoList[index].sex);
        if (!string.IsNullOrEmpty(temp))
        {
            rankItem.gameObject.FindChild<UGUISprite>("head").spriteName = temp;
        }

        // Puts the highlight back when the selected row scrolls into view again.
        if (mSelectedIndex == index)
        {
            selectedEff.transform.AttachTo(rankItem.transform);
            selectedEff.SetActive(true);
        }

        // Rebound on every refresh, so a click selects the row index this item currently shows.
        BindButton(rankItem.GetComponent<Button>(), () =>
        {
            mSelectedIndex = index;
            selectedEff.transform.AttachTo(rankItem.transform);
            selectedEff.SetActive(true);
        });
    }
}
