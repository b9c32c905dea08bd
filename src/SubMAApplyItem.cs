/*
 * Shows one pooled row in the master-apprentice apply list: head sprite, level, name, job icon,
 * message and an operate button. SubMAApplyPanel opens it with three arguments: a
 * MasterApprenticeCondition, an MAApplyMemberInfo and the owning panel. The condition picks the
 * button title and the fallback message. Pressing the button sends OnLogicQueryAddMA with the
 * applicant's uid and asks the owner to drop the entry, which resizes and reopens the rows.
 * Clicking the row shows the role's MA button list for that applicant, and closing clears data and
 * returns the object to the pool.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using LoginProtocol;

public class SubMAApplyItem : SubPanelLogic
{
    private GameObject selectGO;
    private UGUISprite imageHead;
    private Text textLevel;
    private Text textName;
    private Transform jobGo;
    private Text textContent;
    private Text textBtn;
    private MAApplyMemberInfo data;
    private MasterApprenticeCondition mFlag;
    private SubMAApplyPanel subMaApplyPanel;

    protected override void OnInit()
    {
        base.OnInit();
        selectGO = FindChild(gameObject, "SelectedBg");
        // The highlight starts hidden; only SetSelected changes it afterwards.
        selectGO.SetActive(false);
        imageHead = FindChild<UGUISprite>(gameObject, "HeadIcon/headBg/icon");
        textLevel = FindChild<Text>(gameObject, "HeadIcon/headBg/Level");
        textName = FindChild<Text>(gameObject, "Name/Name");
        jobGo = FindChild<Transform>(gameObject, "Name/Job");
        textContent = FindChild<Text>(gameObject, "Content/InputArea/Text");
        textBtn = FindChild<Text>(gameObject, "OperateBtn/Text");

        BindButton("OperateBtn", OnClickApplyBtn, ButtonAniType.shake, false);

        BindButton(gameObject.GetComponent<Button>(), delegate
        {
            // Both are checked because the row can be clicked before Open supplies data or after
            // OnClose clears it.
            if (ObjectManager.mRole != null && data != null)
                ObjectManager.mRole.ShowMASystemBtnList(data, null);
        }, ButtonAniType.shake, true, 0, 118);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (!isOpened)
        {
            Init();
        }

        // Any other argument count logs and hides the row, and the previous fields stay as they
        // were.
        if (args.Length != 3)
        {
            LogSystem.Log("ApprenticeItem OpenParam Error");
            Hide();
        }
        else
        {
            // args[0] is cast directly, so it must be a MasterApprenticeCondition; the other two
            // use as, so a wrong type gives null.
            mFlag = (MasterApprenticeCondition)args[0];
            data = args[1] as MAApplyMemberInfo;
            subMaApplyPanel = args[2] as SubMAApplyPanel;

            RefreshUI();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        data = null;
        // Returns the row to the same pool key that SubMAApplyPanel.AddItem pops from.
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMAApplyItem, gameObject);
    }

    //更新UI
    private void RefreshUI()
    {
        //头像
        var headSprite = UtilTools.GetSpriteName(data.job, data.sex);
        // If no sprite name is found, the previous sprite stays.
        if (!string.IsNullOrEmpty(headSprite)) imageHead.spriteName = headSprite;
        //等级
        UIHelp.ShowOtherLevel(textLevel, data.lv, false, string.Empty);
        //名字
        BindText(textName, data.name);
        //职业
        jobGo.GetChild(0).gameObject.SetActive(data.job == 2);
        // Jobs 2, 1 and 3 light children 0, 1 and 2; any other job hides all three icons.
        jobGo.GetChild(1).gameObject.SetActive(data.job == 1);
        jobGo.GetChild(2).gameObject.SetActive(data.job == 3);
        //当前位置为申请处开启 申请师傅处开启
        if (mFlag == MasterApprenticeCondition.MAY_TEACHER || mFlag == MasterApprenticeCondition.NO_TEACHER || mFlag == MasterApprenticeCondition.TEACHER)
        {
            // Only these three flags use the master title and the master-side fallback message;
            // every other flag takes the else branch.
            BindText(textBtn, TextManager.GetUIString("FriendPanel_MasterTitle"));
            if (!string.IsNullOrEmpty(data.content))
                BindText(textContent, data.content);
            else
                BindText(textContent, TextManager.GetUIString("FriendPanel_ReleaseRecruitApprentice"));
        }
        else//申请徒弟处开启
        {
            BindText(textBtn, TextManager.GetUIString("FriendPanel_GetApprenticeTitle"));
            if (!string.IsNullOrEmpty(data.content))
                BindText(textContent, data.content);
            else
                BindText(textContent, TextManager.GetUIString("FriendPanel_ReleaseRecruitMaster"));
        }
    }

    private void OnClickApplyBtn()
    {
        if (data != null)
            MessageHandler.OnLogicQueryAddMA(data.uid);

        // The owner removes the entry with the matching uid and refreshes, so the list shrinks by
        // one row.
        if (subMaApplyPanel != null)
            subMaApplyPanel.DelItem(data);
    }

    /// <summary>
    /// Called by the owner to show or hide this row's selection background.
    /// </summary>
    public void SetSelected(bool b)
    {
        selectGO.SetActive(b);
    }
}
