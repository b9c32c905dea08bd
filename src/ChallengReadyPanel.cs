/*
 * Ready-check dialog shown to team members before a team challenge starts. OnInit uses the local
 * member's teamDuty to pick the leader or member layout and the configured countdown; OnOpen shows
 * the target, starts the named timer and builds one row per team member. Accept and refuse replies
 * go to the server with the leader's name, RefreshReadyState reacts to each member's answer, and a
 * member who lets the countdown run out accepts automatically. The panel hides itself on a refusal
 * or when the role leaves the team, and OnClose undoes the property binding and the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galletro.Client.Core;

public class ChallengReadyPanel : PanelLogic
{
    Button confirmBtn;
    Button cancleBtn;
    GameObject memberPrefab;
    Text leftTime;
    int time;
    Transform prefabContaienr;

    /// <summary>
    /// Maps member name to that member's ready marker; ShowMemberState fills it and
    /// RefreshReadyState lights markers from it, and a later row with the same name replaces the
    /// earlier one.
    /// </summary>
    Dictionary<string, GameObject> readyDic;

    GameObject leaderContainer;
    GameObject memberContainer;
    Text leaderTime;
    bool isLeader;
    Text teamTarget;
    Button closeBtn;
    public ChallengReadyPanel(string name) : base("ChallengReadyPanel") { ;}
    protected override void OnInit()
    {
        base.OnInit();
        readyDic = new Dictionary<string, GameObject>();
        confirmBtn = FindChild<Button>(gameObject, "ChallengeBtn");
        cancleBtn = FindChild<Button>(gameObject, "TeamOfferBtn");
        memberPrefab = FindChild(gameObject, "teamMember");
        leftTime = FindChild<Text>(gameObject, "time");
        prefabContaienr = FindChild<Transform>(gameObject, "prefabContaienr");
        leaderContainer = FindChild(gameObject, "LeaderContainer");
        memberContainer = FindChild(gameObject, "MemeberContainer");
        leaderTime = FindChild<Text>(gameObject, "leaderTime");
        teamTarget = FindChild<Text>(gameObject, "teamTarget");
        closeBtn = FindChild<Button>(gameObject, "closeBtn");

        BindButton(confirmBtn, () =>
        {
            // The accept reply carries 1 where the cancel and close buttons carry 0, together with
            // the team leader's name as a wide string.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, new object[] { 9, 1 , WideStr.Make(ObjectManager.mRole.teamMemberRecordData.GetTeamLeader().memName)});
        }, UIBase.ButtonAniType.shake, true, 1);

        BindButton(cancleBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, new object[] { 9, 0, WideStr.Make(ObjectManager.mRole.teamMemberRecordData.GetTeamLeader().memName) });
        },UIBase.ButtonAniType.shake,true,1);

        isLeader = false;

        TeamMemeberRecordItem mem = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);

        // If the role is not found in the member records, neither layout is switched and time
        // keeps its previous value, 0 on the first init.
        if(mem != null)
        {
            // teamDuty 1 marks the leader: leaders get the leader layout, the close button and the
            // LeaderTime countdown, others the member layout and MemberTime.
            if(mem.teamDuty == 1)
            {
                isLeader = true;
                leaderContainer.SetActive(true);
                memberContainer.SetActive(false);
                closeBtn.gameObject.SetActive(true);
                time = GameConfigManager.GetIntVal("LeaderTime");
            }
            else
            {
                isLeader = false;
                leaderContainer.SetActive(false);
                memberContainer.SetActive(true);
                closeBtn.gameObject.SetActive(false);
                time = GameConfigManager.GetIntVal("MemberTime");
            }
        }

        BindButton(closeBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, new object[] { 9, 0, WideStr.Make(ObjectManager.mRole.teamMemberRecordData.GetTeamLeader().memName) });
        });
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] must be a boxed int template id; an empty array or another type makes this
        // line throw.
        int targetNpc = (int)showParams[0];
        TplTeamType data = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(targetNpc);
        if (data != null)
        {
            teamTarget.text = string.Format(TextManager.GetUIString("TeamSceneTarget"), TextManager.GetUIString(data.Name));
        }
        //成员数据
        TimerManager.AddTimerCount("OfferWanted", time, ReadyCountDown);
        ShowMemberState();
        // Watches TeamID so that leaving or losing the team hides the dialog through
        // TeamIDChanged; OnClose removes this binding.
        BindPropManager.BindProp(ObjectManager.mRole, "TeamID", TeamIDChanged, true);
    }

    void TeamIDChanged(IGameSceneObject sceneObj)
    {
        if (ObjectManager.mRole.teamID == 0 ||
                ObjectManager.mRole.teamMemberRecordData.GetAllData().Count <= 0)
        {
            HideSelf();
        }
    }

    //队员准备
    public void RefreshReadyState(string name, int result)
    {
        // Result 0 is a refusal: a notice naming the refusing member appears unless the local
        // player refused, and the dialog hides in both cases.
        if((result == 0) && (name != ObjectManager.mRole.Name))
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("TeamHaveRefuse"), name), true);
        if(result == 0)
        {
            HideSelf();
            return;
       }

        // Once the local player has answered, the leader layout is shown with its countdown
        // hidden, so a member's view moves away from the countdown text.
        if(name == ObjectManager.mRole.Name)
        {
            leaderContainer.SetActive(true);
            memberContainer.SetActive(false);
            leaderTime.gameObject.SetActive(false);
        }

        GameObject item;
        // Names without a row are ignored.
        if(readyDic.TryGetValue(name,out item))
        {
            readyDic[name].SetActive(true);
        }
    }
    void ReadyCountDown(int count, params System.Object[] args)
    {
        // While the count is above 1 only the text is refreshed: members see the formatted ready
        // string, the leader just the number.
        if (count > 1)
        {
            if (!isLeader)
            {
                leftTime.text = string.Format(TextManager.GetUIString("ChallengeReadyState"), count);
            }
            else
            {
                leaderTime.text = count.ToString();
            }
        }
        else
        {
            if (!isLeader)
            {
                // At the last tick a member accepts automatically, unless the role has left the
                // team or the member list is empty; the leader sends nothing here.
                if (ObjectManager.mRole.teamID == 0 ||
                ObjectManager.mRole.teamMemberRecordData.GetAllData().Count <= 0)
                {
                    return;
                }
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, new object[] { 9, 1, WideStr.Make(ObjectManager.mRole.teamMemberRecordData.GetTeamLeader().memName) });
            }
        }
    }

    void ShowMemberState()
    {
        foreach(KeyValuePair<string,TeamMemeberRecordItem> item in ObjectManager.mRole.teamMemberRecordData.GetAllData())
        {
            GameObject go = CacheObjects.Instantiate(memberPrefab) as GameObject;
            go.SetActive(true);
            go.transform.AttachTo(prefabContaienr);
            Text name = FindChild<Text>(go, "name");
            name.text = item.Key;
            UGUISprite headPic = FindChild<UGUISprite>(go, "headPic");
            
            string strPic = UtilTools.GetSpriteName(item.Value.job, item.Value.sex);
            if (!string.IsNullOrEmpty(strPic))
            {
                headPic.spriteName = strPic;
            }
            GameObject readys = FindChild(go, "ready");
            // Only the leader's marker starts lit; the others light up as RefreshReadyState
            // reports their acceptance.
            readys.SetActive(item.Value.teamDuty == 1);
            readyDic[item.Key] = readys;
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamID", TeamIDChanged);
        // Destroys the timer by the same name used in OnOpen.
        TimerManager.Destroy("OfferWanted");
    }

}
