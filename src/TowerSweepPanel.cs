/*
 * Shows the sweep result floor by floor. OnOpen receives a start floor, an end floor and an
 * experience ratio. One delayed timer is scheduled for each floor, spaced 0.2 seconds apart. Each
 * timer callback adds a row with that floor's sweep reward. Experience amounts are scaled by the
 * ratio, and the list scrolls up once more than four rows have been added. OnClose returns the
 * pooled items and cancels any pending timers by their shared name prefix.
 */
using System;
using System.Collections.Generic;
using Galletro.CsvData;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using Galletro.GameLogic;
using Galletro.Template;
public class TowerSweepPanel:PanelLogic
{
    private Button closeBtn;
    private Transform prefabContainer;
    private GameObject prefab;


    private List<GameObject> prefabList;
    private List<GameObject> normalList;
    /// <summary>
    /// Multiplier from the third open parameter. It is applied only to "Exp" items and only when it
    /// is above 1.
    /// </summary>
    private float radio;
    /// <summary>
    /// Rows added so far, which drive the scroll offset.
    /// </summary>
    private int count = 0;

    public TowerSweepPanel(string name)
        : base("TowerSweepPanel")
    {

    }

    protected override void OnInit()
    {
        prefabList = new List<GameObject>();
        normalList = new List<GameObject>();
        base.OnInit();
        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        prefabContainer = gameObject.FindChild<Transform>("awardList");
        prefab = gameObject.FindChild("WelfareItem");
        BindButton(closeBtn, HideSelf);
    }


    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The parameters are unboxed with exact types: [0] and [1] must be int and [2] must be
        // float, or the casts throw.
        int startFloor=(int)showParams[0];
        int endFloor=(int)showParams[1];
        radio=(float)showParams[2];
        ShowSweepAward(startFloor, endFloor);      
    }

    private void ShowSweepAward(int startFloor, int endFloor)
    {
        RecycleNormalItem();
        RecyclePrefab();
        int delayNum = 0;
        // Floors are inclusive, so start 5 and end 7 schedule three timers, at 0.2, 0.4 and 0.6
        // seconds. No timers are scheduled when start is greater than end.
        for (int i = startFloor; i <= endFloor; i++)
        {
            int temp = i;
            delayNum++;
            // Each timer name starts with "TowerSweep" so that OnClose can clear every pending one
            // by prefix.
            TimerManager.AddDelayTimer("TowerSweep"+i, 0.2f * delayNum, DelaySweepCallBack,temp);
        }
    }

    private void DelaySweepCallBack(params object[] args)
    {
        count++;
        int floor = (int)args[0];
        GameObject tmpPrefab = GameObject.Instantiate(prefab);
        tmpPrefab.SetActive(true);
        tmpPrefab.transform.AttachTo(prefabContainer);
        Text awardDesc = tmpPrefab.FindChild<Text>("awardDesc");
        awardDesc.text = string.Format(TextManager.GetUIString("TowerIndex"), floor);
        Transform awardContainer = tmpPrefab.FindChild<Transform>("AwardList");
        TplPolishTower data = TemplateManager.GetTemplateData<PolishTowerData>().GetTemplate(floor);
        // Sweep rewards use the third comma-separated id (index 2) of the floor's Award field.
        Reward reward = TemplateManager.GetTemplateData<TowerAwardData>().GetTemplate(data.Award.Split(',')[2]);
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward));
        for (int i = 0; i < items.Count; i++)
        {
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            param.itemInfo = items[i].itemInfo;
            param.num = items[i].StackNumber;
            // Scales and truncates experience, so a stack of 100 with a ratio of 1.5 shows 150.
            if (param.itemInfo.strID == "Exp" && radio > 1)
            {
                param.ratio = radio;
                param.num = (int)(items[i].StackNumber * param.ratio);
            }
            // Taken from the pool and filled through Open with the parameter object, so that the
            // ratio can be carried along.
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(awardContainer);
            item.Open(param );
            normalList.Add(item.gameObject);
        }
        prefabList.Add(tmpPrefab);
        // From the fifth row on, the list moves up 120 units per row beyond four. At a count of 6
        // it animates to Y 240 over 0.2 seconds.
        if (count > 4)
        {
            prefabContainer.GetComponent<RectTransform>().DOAnchorPosY((count - 4) * 120, 0.2f);
        }
    }


    private void RecyclePrefab()
    {
        for (int i = 0; i < prefabList.Count; i++)
        {
            GameObject.Destroy(prefabList[i]);
        }
        prefabList.Clear();
    }

    private void RecycleNormalItem()
    {
        for (int i = 0; i < normalList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalList[i]);
        }
        normalList.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleNormalItem();
        // Stops any floors not yet revealed, so that no callback adds rows after the panel has
        // closed.
        TimerManager.ClearTimerWithPrefix("TowerSweep");
    }
}
