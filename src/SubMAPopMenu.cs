/*
 * Pop menu for one master-apprentice member row. OnOpen takes a position, the row's MAItemType as
 * an int and the member record, then moves its root to that position a frame later. Which buttons
 * show depends on the member's relationShip, the row type and the role's master quests. The
 * buttons open the life or task panel through FriendPanel, send a leave or kick request, or give
 * up a master quest; most of these actions also hide the menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SubMAPopMenu : SubPanelLogic
{
    private Button btn1;
    private Button btn2;
    private Button btn3;
    private Text textBtn3;
    private Button btn4;
    private MAMemberInfoItem data;

    protected override void OnInit()
    {
        base.OnInit();
        btn1 = this.gameObject.FindChild<Button>("Root/MyShiMenBtn1");
        btn2 = this.gameObject.FindChild<Button>("Root/MyShiMenBtn2");
        btn3 = this.gameObject.FindChild<Button>("Root/MyShiMenBtn3");
        textBtn3 = btn3.gameObject.FindChild<Text>("Text");
        btn4 = this.gameObject.FindChild<Button>("Root/MyShiMenBtn4");
        BindButton(this.gameObject.GetComponent<Button>(), Hide);
        BindButton(btn1, OnClickMALifeBtn);
        BindButton(btn2, OnClickTaskBtn);
        BindButton(btn3, OnClickLeave);
        BindButton(btn4, OnClickGiveUpTaskBtn);
        // The life button is hidden here, and RefreshUI never shows it.
        btn1.gameObject.SetActive(false);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (args.Length != 3)
        {
            LogSystem.Log("SubMAPopMenu OpenParam Error");
            Hide();
            return;
        }
        Vector3 pos = (Vector3)args[0];
        // The type arrives boxed as an int, so it is unboxed to int before the enum cast.
        MasterApprenticeItem.MAItemType type = (MasterApprenticeItem.MAItemType)(int)args[1];
        data = args[2] as MAMemberInfoItem;

        StartCoroutine(SetPosition(pos));
        RefreshUI(type);
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    IEnumerator SetPosition(Vector3 pos)
    {
        // Yielding a non-null value makes Unity resume on the next frame, so the root moves one
        // frame after opening.
        yield return 1;
        this.gameObject.FindChild("Root").transform.position = pos;
    }

    private void RefreshUI(MasterApprenticeItem.MAItemType type)
    {
        // Only the third button's label depends on the row type: kick for apprentice rows, leave
        // for master rows.
        if (type == MasterApprenticeItem.MAItemType.Apprentice)
        {
            BindText(textBtn3, TextManager.GetUIString("FriendPanel_ApprenticeKick"));
        }
        else if (type == MasterApprenticeItem.MAItemType.Master)
        {
            BindText(textBtn3, TextManager.GetUIString("FriendPanel_ApprenticeLeave"));
        }
        // relationShip 0 hides both task buttons and leaves the third button in whatever state it
        // last had.
        if (data.relationShip == 0)
        {
            btn2.gameObject.SetActive(false);
            btn4.gameObject.SetActive(false);
        }
        else
        {
            if (data.relationShip == 1)
            {
                btn3.gameObject.SetActive(true);;
            }
            else
            {
                btn3.gameObject.SetActive(false);
            }
            if (type == MasterApprenticeItem.MAItemType.Master)
            {
                btn2.gameObject.SetActive(false);
                btn4.gameObject.SetActive(false);
            }
            else if(type == MasterApprenticeItem.MAItemType.Apprentice)
            {
                btn2.gameObject.SetActive(true);
                // The give-up button appears only when the role holds at least one master-type
                // quest.
                var tmpValueList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MASTER);
                if (tmpValueList.Count > 0)
                {
                    btn4.gameObject.SetActive(true);
                }
                else
                {
                    btn4.gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnClickMALifeBtn()
    {
        var panel = UIManager.GetPanelScript<FriendPanel>();
        if (panel != null)
        {
            panel.OpenSubPanel(SubMAPanel.SubPanelType.SubMALifePanel, data);
        }
        Hide();
    }

    private void OnClickTaskBtn()
    {
        // A member with release 1 gets a message instead, and the menu stays open.
        if (data.release == 1)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("FriendPanel_HasReleaseTask"));
            return;
        }
        var panel = UIManager.GetPanelScript<FriendPanel>();
        if (panel != null)
        {
            // A count of 0 makes the task panel release to this one member rather than send a
            // one-key request.
            panel.OpenSubPanel(SubMAPanel.SubPanelType.SubMATask, data.uid, 0);
        }
        Hide();
    }

    private void OnClickLeave()
    {
        if (data != null)
        {
            MessageHandler.OnLogicRemoveMA(data.uid);
        }
        Hide();
    }

    private void OnClickGiveUpTaskBtn()
    {
        var tmpValueList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MASTER);
        if (data != null)
        {
            // The first master-type quest in the role's task list is the one given up.
            MessageHandler.OnLogicMAGiveUpTask(tmpValueList[0].taskNo);
        }
        Hide();
    }
}
