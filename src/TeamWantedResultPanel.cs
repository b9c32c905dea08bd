/*
 * Shows the result of a team bounty run and closes itself after a short countdown. OnOpen reads a
 * VarList from its first argument in a fixed order. On success it fills today's count and the pass
 * time, then adds an experience entry and the reward items to the container, tracking each created
 * object in list; on failure it sets the failure text. A timer named AutoClose updates the
 * button's countdown text and hides the panel when its count runs out. OnClose stops that timer
 * and returns every tracked item to the NormalItem pool.
 */
using Content.GameBasic;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client;
using Galletro.Client.Core.Util;
using Galletro.Server;
using Galletro.Template;
using Galletro.Xml;
using Galletro;
public class TeamWantedResultPanel : PanelLogic
{
    #region UI
    Text result;
    Transform container;
    Button closeBtn;

    /// <summary>
    /// Holds every item object added to the container, so OnClose can return them to the pool.
    /// </summary>
    List<GameObject> list;

    Text countDown;
    Text times;
    Text passTime;
    GameObject failedPanel;
    GameObject successPanel;
    #endregion
    public TeamWantedResultPanel(string name) : base("TeamWantedResultPanel") {  }

    protected override void OnInit()
    {
        base.OnInit();
        list = new List<GameObject>();

        result = gameObject.FindChild<Text>("result");
        failedPanel = gameObject.FindChild("FailedPanel");
        successPanel = gameObject.FindChild("SuccessPanel");
        container = gameObject.FindChild<Transform>("NormalItemContainer");
        closeBtn = gameObject.FindChild<Button>("ChallengeBtn");
        countDown = closeBtn.gameObject.FindChild<Text>("Text");
        times = gameObject.FindChild<Text>("times");
        passTime = gameObject.FindChild<Text>("passTime");

        BindButton(closeBtn, HideSelf);
    }
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        VarList arg = showParams[0] as VarList;
        // Reading starts at index 1, skipping entry 0. Each later field is read with index++, so
        // the order of reads here must match how the VarList is built.
        int index = 1;
        int success = arg.GetInt32(index++);
        // Values other than 0 and 1 hide both panels and fall through to the failure branch.
        successPanel.SetActive(success == 1);
        failedPanel.SetActive(success == 0);
        if (success == 1)
        {
            int todayCount = arg.GetInt32(index++);
            int allCount = arg.GetInt32(index++);
            int timeSpan = arg.GetInt32(index++);

            long exp = arg.GetInt64(index++);
            string showItems = arg.GetString(index++);
            string itemStacks = arg.GetString(index++);

            float Ratio = arg.GetFloat(index++);

            // Joins today's count, a slash and the total count into the Today_Times text.
            times.text = string.Format(TextManager.GetUIString("Today_Times"), UtilTools.StringBuilder(new object[] { todayCount, "/", allCount }));

            passTime.text = string.Format(TextManager.GetUIString("PassTime_Hint"), UtilTools.ConvertSecsToMinute(timeSpan));
            // Experience gets its own first item only when it is positive, and that item carries
            // the Ratio read above.
            if (exp > 0)
            {
                NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                item.gameObject.transform.AttachTo(container, true);
                item.gameObject.SetActive(true);
                NormalItem.NormalItemParam itemParam = new NormalItem.NormalItemParam();

                itemParam.itemInfo = UtilsProp.GetItemInfo("Exp", 0);
                itemParam.num = exp;
                itemParam.ratio = Ratio;
                item.Open(itemParam);
                list.Add(item.gameObject);
            }

            // The remaining rewards are built from the two strings read above, and the same list
            // is also passed to ItemPickUp.
            List<PackDataViewBaseItem> items = AwardManager.ConvertToList(showItems, itemStacks, true);
            for (int i = 0; i < items.Count; ++i)
            {
                NormalItem item = UIManager.CreateNormalItem(items[i].itemInfo, items[i].StackNumber, null, 0, string.Empty, true);
                item.gameObject.SetActive(true);
                item.transform.AttachTo(container, true);
                list.Add(item.gameObject);
            }
            ItemPickUp.AddItemInfo(items);
        }
        else
        {
            result.text = TextManager.GetUIString("ArenaOverPanel_ChallengeFaild");
        }
        // Counts from 2. While count is above zero the button shows it, and at zero the panel
        // hides itself.
        TimerManager.AddTimerCount("AutoClose", 2, delegate (int count, object[] data)
        {
            if (count > 0)
            {
                countDown.text = string.Format(TextManager.GetUIString("ConfirmCountDown"), count);
            }
            else
            {
                HideSelf();
            }

        });
    }
    protected override void OnClose(bool pushSelf)
    {
        TimerManager.Destroy("AutoClose");
        base.OnClose(pushSelf);

        // Every tracked object, from either creation path, goes back to the Prefab_NormalItem
        // pool. The list is then cleared for the next open.
        for (var i = 0; i < list.Count; ++i)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, list[i]);
        }
        list.Clear();
    }
}
