/*
 * Renders one pooled team list row in one of two layouts, picked by the type of the first open
 * argument. A MemeberInfo shows a player who can be invited, and a TeamRequestRecordItem shows an
 * incoming request with accept and refuse buttons. OnInit caches the child widgets, and OnOpen
 * then fills them and binds the buttons for the chosen layout. Answering a request sends a
 * request-answer message and returns the row to the Prefab_TeamInfoItem pool.
 */
using Galletro.CommonValue;
using DataCenter;
using UnityEngine;
using UnityEngine.UI;
using Galletro.GameData;
using Galletro.Framework;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class TeamPrefab : SubPanelLogic{

    private GameObject leader;
    private UGUISprite head;
    private Text memName;
    private Text level;
    private Text job;
    private Text power;
    private Button operationBtn;
    private TeamMemeberRecordItem teamMember;
    private Text btnText;
    public GameObject operationPanel;
    private GameObject teamMemeberContainer;

    private MemeberInfo info;
    private GameObject powerObj;
    private TeamRequestRecordItem requestItem;
    private Button okBtn;
    private Button refuseBtn;
    private GameObject lockSp;
    private GameObject teamObj;

    protected override void OnInit()
    {
        base.OnInit();
        leader = FindChild(gameObject, "LeaderIcon");
        head = FindChild<UGUISprite>(gameObject, "headIcon");
        memName = FindChild<Text>(gameObject, "PlayerName");
        level = FindChild<Text>(gameObject, "PlayerLevel");
        job = FindChild<Text>(gameObject, "PlayerJob");
        power = FindChild<Text>(gameObject, "PlayerFightNum");
        operationBtn = FindChild<Button>(gameObject, "btnRefresh");
        btnText = FindChild<Text>(gameObject, "btnText");
        teamMemeberContainer = FindChild(gameObject, "TeamMember");
        powerObj = FindChild(gameObject, "PlayerFightDesc");
        okBtn = FindChild<Button>(gameObject, "OKBtn");
        refuseBtn = FindChild<Button>(gameObject, "RefuseBtn");
        lockSp = FindChild(gameObject, "lockSp");
        teamObj = FindChild(gameObject, "teamObj");
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Expects at least one argument; when the first is neither of the two types, nothing is
        // filled or bound.
        if (args[0] is MemeberInfo)
        {
            info = args[0] as MemeberInfo;
            ShowInviteMemInfo();
            // SetBtnState must run before the line below: it shows the invite button, and the next
            // line hides it again for a player already in a team. Swapping the two lines would
            // show the button again.
            SetBtnState(1);
            operationBtn.gameObject.SetActive(!info.inTeam);
        }
        else if (args[0] is TeamRequestRecordItem)
        {
            requestItem = (TeamRequestRecordItem)args[0];
            ShowRequestItemInfo();
            SetBtnState(2);
        }
    }

    void ShowRequestItemInfo()
    {
        teamObj.SetActive(false);
        lockSp.SetActive(false);
        operationBtn.gameObject.SetActive(false);
        okBtn.gameObject.SetActive(true);
        refuseBtn.gameObject.SetActive(true);
        powerObj.SetActive(true);
        power.text = requestItem.power.ToString();
        leader.SetActive(false);
        teamMemeberContainer.SetActive(false);
        // The head sprite changes only when a sprite name comes back for the job and sex.
        // Otherwise the row keeps the sprite it already showed, which on a reused row can belong
        // to the previous player.
        string spriteName = UtilTools.GetSpriteName(requestItem.job, requestItem.sex);
        if (!string.IsNullOrEmpty(spriteName))
        {
            head.spriteName = spriteName;
        }
        memName.text = requestItem.name;
        job.text = ObjectManager.mRole.GetJobName(requestItem.job);
        level.text = requestItem.level.ToString();
        // The answer carries three values: 1 when the local role has a nonzero teamID and 2
        // otherwise, then the requester's name as a wide string, then 1 for accept.
        BindButton(okBtn, () => {
            if (ObjectManager.mRole.teamID != 0)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, new object[] { 1, WideStr.Make(requestItem.name), 1 });                
            }
            else
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, new object[] { 2, WideStr.Make(requestItem.name), 1 });
            }

            // After answering, the row recycles itself into the pool, so the same object may later
            // be reopened with other arguments.
            UIManager.RecycleCommonUI<TeamPrefab>(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem, gameObject);
        });
        // Sends the same message as the accept button, but with 0 as the last value for refuse.
        BindButton(refuseBtn, () => {
            if (ObjectManager.mRole.teamID != 0)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, new object[] { 1, WideStr.Make(requestItem.name), 0 });
            }
            else
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, new object[] { 2, WideStr.Make(requestItem.name), 0 });
            }

            UIManager.RecycleCommonUI<TeamPrefab>(PoolManagerUtils.PoolKey.Prefab_TeamInfoItem, gameObject);
        });
    }

    void ShowInviteMemInfo()
    {
        lockSp.SetActive(false);
        leader.SetActive(false);
        powerObj.SetActive(true);
        teamMemeberContainer.SetActive(false);
        btnText.text = TextManager.GetUIString("TeamPanel_Invite");
        // The invite sends 2 and the player's name, and unlike the request answers it does not
        // recycle the row.
        BindButton(operationBtn, () => {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, new object[] { 2, WideStr.Make(info.name) });
        });
        string spriteName = UtilTools.GetSpriteName(info.job, info.sex);
        if (!string.IsNullOrEmpty(spriteName))
        {
            head.spriteName = spriteName;
        }
        memName.text = info.name;
        job.text = ObjectManager.mRole.GetJobName(info.job);
        level.text = info.level.ToString();
        power.text = info.power.ToString();
        // The team marker shows only for players already in a team, which matches the invite
        // button that OnOpen hides for them.
        teamObj.SetActive(info.inTeam);
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// A value of 1 shows only the single operation button, 2 shows the accept and refuse pair, and
    /// any other value hides all three.
    /// </summary>
    void SetBtnState(int oneBtn)
    {
        operationBtn.gameObject.SetActive(oneBtn == 1);
        okBtn.gameObject.SetActive(oneBtn == 2);
        refuseBtn.gameObject.SetActive(oneBtn == 2);
    }
}

/// <summary>
/// Plain data for the invite layout; inTeam both shows the team marker and hides the invite button.
/// </summary>
public class MemeberInfo
{
    public int job;
    public int sex;
    public int level;
    public int power;
    public string name;
    public bool inTeam;
}
