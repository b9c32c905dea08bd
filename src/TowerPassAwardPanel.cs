/*
 * Lists the server-wide tower pass rewards, one row per ServerPassData template. Each row has a
 * floor label, a remaining-claims counter, the reward items and a button set chosen by the role's
 * claim state for that floor. Claim buttons send a world-tower sub-command 6 with the row's floor.
 * The award-state callback redraws the state and counter of a single row, found through
 * awardNumDic. Rows are instantiated copies of a template object and are destroyed on close. Their
 * reward items are pooled and are recycled instead.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Galletro.CsvData;
using Galletro.GameLogic;
using Galletro.ServerDefine;
using Message = XmlData.Message;

public class TowerPassAwardPanel : PanelLogic
{
    private GameObject prefab;
    private Button closeBtn;
    private Transform prefabContainer;

    /// <summary>
    /// Row objects made by Instantiate. RecyclePrefabList destroys them.
    /// </summary>
    private List<GameObject> prefabList;
    private List<GameObject> normalList;
    /// <summary>
    /// Maps a tower floor to its row. The award-state callback uses it to update one row instead of
    /// rebuilding the list.
    /// </summary>
    private Dictionary<int, GameObject> awardNumDic;
    private Button bgCloseBtn;

    public TowerPassAwardPanel(string name):base("TowerPassAwardPanel")
    {

    }
    protected override void OnInit()
    {
        awardNumDic = new Dictionary<int, GameObject>();
        normalList = new List<GameObject>();
        prefabList = new List<GameObject>();
        base.OnInit();
        bgCloseBtn = gameObject.FindChild<Button>("bgCloseBtn");
        prefab = gameObject.FindChild("WelfareItem");
        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        prefabContainer = gameObject.FindChild<Transform>("awardList");
        // Registered once, in OnInit.
        ObjectManager.mRole.towerPassRecordData.RegistAwardStateCallBack(AwardStateCallBack);
        BindButton(closeBtn, HideSelf);
        BindButton(bgCloseBtn, HideSelf);
    }

    void AwardStateCallBack(params object[] args)
    {
        // The first argument is treated as the tower floor. Floors with no row in the current list
        // are ignored.
        int index = (int)args[0];
        GameObject go= null;
        if (awardNumDic.TryGetValue(index, out go))
        {
            int state = ObjectManager.mRole.towerPassRecordData.GetFloorState(index);
            Text awardNumText = go.FindChild<Text>("awardNum");
            awardNumText.text = AwardNumText(TemplateManager.GetTemplateData<ServerPassData>().GetTemplate(index));
            GameObject haveReceive = go.FindChild("haveReceiveBtn");
            // Claim state: 0 shows not-complete, 1 shows the receive button and 2 shows already
            // received. Exactly one of the three is visible for those values.
            haveReceive.SetActive(state == 2);
            Button recevieBtn = go.FindChild<Button>("receiveBtn");
            recevieBtn.gameObject.SetActive(state == 1);
            GameObject notCompleteBtn = go.FindChild("notComnpleteBtn");
            notCompleteBtn.SetActive(state == 0);
        }
        
    }

    /// <summary>
    /// Builds the text "remaining/limit". If ServerCustom.TowerPass has a count for the floor, that
    /// count is subtracted from LimitPeople, so a limit of 10 and a count of 3 gives "7/10". A
    /// floor with no entry counts as fully used and shows "0/10".
    /// </summary>
    string AwardNumText(TplServerPass tpl)
    {
        int awardTimes = 0;
        int passNum = 0;
        if (ServerCustom.TowerPass.TryGetValue(tpl.TowerFloor, out passNum))
        {
            awardTimes = passNum;
        }
        else
        {
            awardTimes = tpl.LimitPeople;
        }
        return string.Format(TextManager.GetUIString("Welfare_AwardNum"), tpl.LimitPeople - awardTimes + "/" + tpl.LimitPeople);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        ShowAward();
    }

    public void ShowAward()
    {
        // Clears the previous rows and items, so that reopening never duplicates rows.
        RecycleNormalItem();
        RecyclePrefabList();
        List<TplServerPass> itemList = TemplateManager.GetTemplateData<ServerPassData>().GetAll().ToList();
        
        for (int i = 0; i < itemList.Count; i++)
        {
            // A per-iteration copy of the index. Without it, every receive-button closure would
            // read the shared loop variable i after the loop has ended.
            int index = i;
            int state = ObjectManager.mRole.towerPassRecordData.GetFloorState(itemList[i].TowerFloor);
            GameObject tmpPrefab = GameObject.Instantiate(prefab);
            tmpPrefab.SetActive(true);
            tmpPrefab.transform.AttachTo(prefabContainer);
            GameObject haveReceive = tmpPrefab.FindChild("haveReceiveBtn");
            haveReceive.SetActive(state == 2);
            Button recevieBtn = tmpPrefab.FindChild<Button>("receiveBtn");
            recevieBtn.gameObject.SetActive(state == 1);
            BindButton(recevieBtn, () =>
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 6, itemList[index].TowerFloor);
                });
            GameObject notCompleteBtn = tmpPrefab.FindChild("notComnpleteBtn");
            notCompleteBtn.SetActive(state == 0);
            Text awardDesc = tmpPrefab.FindChild<Text>("awardDesc");
            awardDesc.text = string.Format(TextManager.GetUIString("TowerIndex"), itemList[i].TowerFloor);
            Text awardNum = tmpPrefab.FindChild<Text>("awardNum");
            awardNum.text = AwardNumText(itemList[i]);
            Transform awardContainer = tmpPrefab.FindChild<Transform>("AwardList");
            // The row's items use the fourth comma-separated id (index 3) of the floor's
            // PolishTowerData Award field. That floor must exist in PolishTowerData.
            Reward reward = TemplateManager.GetTemplateData<TowerAwardData>().GetTemplate(TemplateManager.GetTemplateData<PolishTowerData>().GetTemplate(itemList[i].TowerFloor).Award.Split(',')[3]);
            List<PackDataViewBaseItem> items = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward));
            for (int j = 0; j < items.Count; j++)
            {
                NormalItem item = UIManager.CreateNormalItem(items[j].itemInfo, items[j].StackNumber);
                item.gameObject.SetActive(true);
                item.transform.AttachTo(awardContainer);
                normalList.Add(item.gameObject);
            }
            prefabList.Add(tmpPrefab);
            // Uses the indexer, so a duplicate floor in the templates keeps only the last row in
            // the map. The earlier row is still in prefabList and is destroyed on close.
            awardNumDic[itemList[i].TowerFloor] = tmpPrefab;
        }
    }


    public void RecycleNormalItem()
    {
        for (int i = 0; i < normalList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalList[i]);
        }
        normalList.Clear();
    }

    public void RecyclePrefabList()
    {
        for (int i = 0; i < prefabList.Count; i++)
        {
            GameObject.Destroy(prefabList[i]);
        }
        prefabList.Clear();
        // Cleared together with the rows, since the entries would otherwise point to destroyed
        // objects.
        awardNumDic.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleNormalItem();
        RecyclePrefabList();
    }
}
