/*
 * Shows one activity-degree reward box: its degree number and one of three icons chosen by the
 * record's state (0, 1 or 2). The state-1 icon sends a daily-activity claim to the server, and the
 * state-0 icon opens a preview of the box's award. OnInit must run before OnOpen, and OnOpen
 * before any click or state callback, since they all read the stored record. Close removes the
 * state-change registration made in OnInit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActivityDegreeItem : MonoBehaviour
{
    Text degree;
    Image icon0;
    Image icon1;
    Image icon2;
    Button btn;

    Button showBtn;

    ActivityDegreeRecordItem data;
    public void OnInit()
    {
        degree = gameObject.FindChild<Text>("degree");
        icon0 = gameObject.FindChild<Image>("icon02");
        icon1 = gameObject.FindChild<Image>("icon");
        icon2 = gameObject.FindChild<Image>("icon01");

        btn = gameObject.FindChild<Button>("icon");
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(ClickBtnCallBack);

        // The state-0 icon doubles as a button. It looks up the Award template named by the
        // record, turns it into a list of view items, and opens a TaskAwardPanel of the activity
        // type.
        showBtn = icon0.GetComponent<Button>();
        showBtn.onClick.RemoveAllListeners();
        showBtn.onClick.AddListener(delegate ()
        {
            Award award = TemplateManager.GetTemplateData<AwardData>().GetTemplate(data.activityDegree.Award);
            List<PackDataViewBaseItem> packDataViewBaseItemList;
            packDataViewBaseItemList = AwardManager.ConvertToList(award, true);

            UIManager.CreatePanel<TaskAwardPanel>(true, packDataViewBaseItemList, TaskAwardPanel.AwardType.activity, false);
        });

        ObjectManager.mRole.activityDegreeRecordData.RegistBoxStateChangeCallBack(BoxStateChangeCallBack);
    }

    void BoxStateChangeCallBack(params object[] args)
    {
        // Fires for any box whose state changes. It matches on value, then redraws from this
        // item's own stored record.
        ActivityDegreeRecordItem recordItem = (ActivityDegreeRecordItem)args[0];
        if (recordItem.value == data.value)
        {
            icon0.gameObject.SetActive(data.state == 0);
            icon1.gameObject.SetActive(data.state == 1);
            icon2.gameObject.SetActive(data.state == 2);
        }
    }

    void ClickBtnCallBack()
    {
        // Only state 1 sends the claim. Other states just ignore the click.
        if (data.state == 1)
        {
			SoundControl.PlayUIAudio(122);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DAILY_ACTIVITY, 1, data.value);
        }
    }

    public void OnOpen(ActivityDegreeRecordItem data)
    {
        this.data = data;

        degree.text = data.value.ToString();
        icon0.gameObject.SetActive(data.state == 0);
        icon1.gameObject.SetActive(data.state == 1);
        icon2.gameObject.SetActive(data.state == 2);
    }

    public void Close()
    {
        ObjectManager.mRole.activityDegreeRecordData.UnRegistBoxStateChangeCallBack(BoxStateChangeCallBack);
    }
}
