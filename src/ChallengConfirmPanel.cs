/*
 * Confirmation dialog for starting a team offer challenge: the challenge button asks the server to
 * start only when the player is in a team with at least the configured number of members, the team
 * button opens the player's own team panel or the team-finding panel, and a rule overlay can be
 * opened and dismissed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengConfirmPanel : PanelLogic
{
    Button closeBtn;
    Button challengeBtn;
    Button teamBtn;
    string npcID;
    TplTeamOffer data;
    int limitPeople;
    Button helpBtn;
    Button helpBackBtn;
    Button btnComfireHelp;
    GameObject helpContainer;
    public ChallengConfirmPanel(string name) : base("ChallengConfirmPanel") { ;}
    protected override void OnInit()
    {
        // Read before the buttons are bound so the challenge check compares against the configured
        // minimum, e.g. with 3 a two-member team gets the not-enough-people message instead of a
        // request.
        limitPeople = GameConfigManager.GetIntVal("OfferLimitPeople");
        base.OnInit();
        closeBtn = FindChild<Button>(gameObject, "CloseBtn");
        challengeBtn = FindChild<Button>(gameObject, "ChallengeBtn");
        teamBtn = FindChild<Button>(gameObject, "TeamOfferBtn");
        helpBtn = FindChild<Button>(gameObject, "Root/helpBtn");
        helpContainer = FindChild(gameObject, "RulePanel");
        helpBackBtn = FindChild<Button>(helpContainer, "CancelBtn");
        btnComfireHelp = FindChild<Button>(helpContainer, "RulePanelConfirmBtn");

        BindButton(closeBtn, () =>
         {
             HideSelf();
         });

        BindButton(challengeBtn, () =>
         {
             // Both conditions are needed: a role outside any team has teamID 0, and a team below
             // limitPeople members is rejected locally without contacting the server.
             if (ObjectManager.mRole.teamID != 0 && ObjectManager.mRole.teamMemberRecordData.GetAllData().Count >= limitPeople)
             {
                 GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAMOFFER, new object[] { 1 });
                 HideSelf();
             }
             else
                 SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamOffer_EnoughPeople"), true);
         }, UIBase.ButtonAniType.shake, true, 0.5f);

        BindButton(teamBtn, () =>
         {
             if (ObjectManager.mRole.teamID != 0)
                 UIManager.CreatePanel<MyTeamPanel>();
             else
                 UIManager.CreatePanel<TeamPanel>(true, 25);
             HideSelf();
         });

        BindButton(helpBtn, () =>
        {
            helpContainer.SetActive(true);
        });

        BindButton(helpBackBtn, () =>
        {
            helpContainer.SetActive(false);
        });

        BindButton(btnComfireHelp, () =>
        {
            helpContainer.SetActive(false);
        });

        // Binding the overlay root itself lets a tap on its background close the rules, like the
        // cancel and confirm buttons do.
        BindButton("RulePanel", () =>
        {
            helpContainer.SetActive(false);
        }, UIBase.ButtonAniType.shake, false, false);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }
}
