/*
 * Shows the end-of-match screen for an arena fight. OnInit subscribes ForceExit to scene changes,
 * caches labels and frames, and enables each of the four shortcut buttons on the fail frame only
 * for functions the role has active. OnOpen reads an ArenaEndInfo, points the scene camera at the
 * player, plays the win or defeat animation and hides both frames. After 2 seconds it fills the
 * win or fail frame. Reward and rank numbers count up with DOTween tweens given this panel as
 * their id. OnClose therefore kills them together with the named timers, restores the main panel,
 * camera control and culling mask, and unsubscribes.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Runtime;
using DG.Tweening;
using UnityEngine.UI;

public class ArenaOverPanel : PanelLogic
{
    private Text mlabExp;
    private Text mlabSoul;
    private Text labOldRanking;
    private Text labNewRanking;
    private Text labUpRanking;
    private Text labDownRanking;
    private Text labBestRankingAward;

    private RectTransform failedGo;

    private Button mrongBtn;
    private Button mskillBtn;
    private Button mqiangBtn;
    private Button mountBtn;

    private GameObject mWin;
    private GameObject mFail;


    private RectTransform[] mWinAnimationGO;

    private int oriCameraMask;

    public ArenaOverPanel() : base("ArenaOverPanel")
    {
    }

    protected override void OnInit()
    {
        // The subscription is removed in OnClose.
        GameSceneManager.mSceneChanged.AppendCalls(ForceExit);
        failedGo = FindChild<RectTransform>("AllPanel/FailFrame/Mid/Value");
        labNewRanking = FindChild<Text>("AllPanel/WinFrame/Ranking/RankingLab");
        labOldRanking = FindChild<Text>("AllPanel/WinFrame/Title/OldRankLab/Text");
        labUpRanking = FindChild<Text>("AllPanel/WinFrame/Ranking/RankingUp/Text");
        labDownRanking = FindChild<Text>("AllPanel/WinFrame/Ranking/RankingDown/Text");
        labBestRankingAward = FindChild<Text>("AllPanel/WinFrame/Title/OldRankLab/Text1");
        
        // Both frames share a parent, which OnOpen hides during the opening delay.
        mWin = FindChild("WinFrame");
        mFail = FindChild("FailFrame");

        // These paths are searched under the fail frame, so these shortcuts only appear on the
        // loss screen.
        mqiangBtn = FindChild<Button>("Mid/Viewport/Stronger/Grid/melt", mFail);
        mrongBtn = FindChild<Button>("Mid/Viewport/Stronger/Grid/forge", mFail);
        mskillBtn = FindChild<Button>("Mid/Viewport/Stronger/Grid/skill", mFail);
        mountBtn = FindChild<Button>("Mid/Viewport/Stronger/Grid/mount", mFail);

        // Each button is bound and shown only when the role exists and that function is active;
        // otherwise it is hidden and left unbound.
        if (ObjectManager.mRole!=null&&ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Melt))
        {
            BindButton(mqiangBtn, OnClickMeltBtn, ButtonAniType.shake);
            mqiangBtn.gameObject.SetActive(true);
        }
        else
        {
            mqiangBtn.gameObject.SetActive(false);
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Forge))
        {
            BindButton(mrongBtn, OnClickForgeBtn, ButtonAniType.shake);
            mrongBtn.gameObject.SetActive(true);
        }
        else
        {
            mrongBtn.gameObject.SetActive(false);
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Skill))
        {
            BindButton(mskillBtn, OnClickSkillBtn, ButtonAniType.shake);
            mskillBtn.gameObject.SetActive(true);
        }
        else
        {
            mskillBtn.gameObject.SetActive(false);
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mount))
        {
            BindButton(mountBtn, OnClickMountBtn, ButtonAniType.shake);
            mountBtn.gameObject.SetActive(true);
        }
        else
        {
            mountBtn.gameObject.SetActive(false);
        }

        FindChild<UIDepth>("AllPanel/WinFrame/TitleBg/EUI_Victory/EUI_Victory").order = uiFlag;
    }

    protected override void OnOpen(object[] showParams)
    {
        // showParams must hold an ArenaEndInfo at index 0; a missing or different value throws
        // here.
        CRoleObject.ArenaEndInfo endInfo = (CRoleObject.ArenaEndInfo)showParams[0];

        bool result = endInfo.fightValue;
        SetMainCamera();
        if (result)
        {
            ObjectManager.mRole.ap.PlayAnim(ActionName.AC_WIN, AnimatorControllerParameterType.Trigger);
        }
        else
        {
            ObjectManager.mRole.ap.PlayAnim(ActionName.AC_Defeat, AnimatorControllerParameterType.Trigger);
        }

        mWin.transform.parent.gameObject.SetActive(false);
        // The timer is named so OnClose can cancel it if the panel closes within the 2 seconds,
        // before the frames are filled.
        TimerManager.AddDelayTimer("ArenaAnimateDelay", 2.0f, (args)=>
        {
            mWin.transform.parent.gameObject.SetActive(true);

            if (!result)
            {
                SetGameFail(endInfo);
            }
            else
            {
                SetGameWin(endInfo);
            }
        });

        UIManager.ResetSnapShotPanel("ArenaPanel", null, true);
    }

    protected override void OnClose(bool pushSelf)
    {
        mlabExp = null;
        mlabSoul = null;
        labNewRanking = null;
        labNewRanking = null;
        labUpRanking = null;
        labDownRanking = null;
        mWin = null;
        mFail = null;
        TimerManager.Destroy("ArenaAnimateDelay");
        TimerManager.Destroy("ArenaDelay");
        // Stops the count-up tweens, which were all given this panel as their id.
        DOTween.Kill(this);
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainPanel != null)
        {
            mainPanel.gameObject.SetActive(true);
        }

        //摄像机状态还原

        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(true);

        }
        // Restores the mask saved in SetMainCamera.
        Camera.main.cullingMask = oriCameraMask;

        // Pairs with the subscription made in OnInit.
        GameSceneManager.mSceneChanged.RemoveCalls(ForceExit);
    }

    protected override void OnClick(GameObject sender, System.Object param)
    {
        base.OnClick(sender, param);
    }

    private void SetGameWin(CRoleObject.ArenaEndInfo endInfo)
    {
        int soul = 0;
        int exp = 0;
        exp = endInfo.exp;

        endInfo.moneyRewards.TryGetValue("CapitalBattleSoul", out soul);

        int oldRanking = endInfo.oriRanking;
        int newRanking = endInfo.newRanking;
        int bestRanking = endInfo.bestRanking;

        // A smaller rank number is better. With best 10 and new 7, updateBest is true, best
        // becomes 7 and the award text is shown. With best 5 and new 7, the text is empty. A best
        // of 0 or less takes the new rank but shows no award.
        bool updateBest = bestRanking > newRanking;
        if (bestRanking <= 0 || updateBest)
        {
            bestRanking = newRanking;
        }

        PlayValueAnimation(true, exp, soul);

        labBestRankingAward.text = updateBest ? string.Format(TextManager.GetUIString("ArenaOverPanel_BestRankingAward"), bestRanking) : string.Empty;//获得{0}名排名奖励
        labOldRanking.text = string.Format(TextManager.GetUIString("ArenaOverPanel_OldRanking"), oldRanking);//本场战前排名 {0} 名
        labNewRanking.text = string.Format(TextManager.GetUIString("ArenaOverPanel_NewRanking"), newRanking);// 本场战后排名 {0} 名

        int tempScore = 0;
        // Computed as old minus new. For example, old 12 and new 9 give 3, a climb of three
        // places, which is shown by tweening a counter from 0 to 3 after 1.5 s. A negative value
        // goes straight into the down label. An old ranking of 0, or no change, shows neither
        // label.
        int rankingIndex = oldRanking - newRanking;
        if (Mathf.Abs(rankingIndex) != 0 && oldRanking != 0)
        {
            /* 获得胜利，排名升高 */
            if (rankingIndex > 0)
            {
                labUpRanking.transform.parent.gameObject.SetActive(true);
                // tempScore is captured by the lambdas, and OnUpdate rewrites the label with its
                // current value.
                DOTween.To(() => tempScore, (x) => tempScore = x, rankingIndex, 0.5f).SetId(this).SetEase(Ease.InCubic).OnUpdate(() =>
                {
                    labUpRanking.text = string.Format(TextManager.GetUIString("ArenaOverPanel_RankingUp"), tempScore);
                }).SetDelay(1.5f);
            }
            else
            {
                labDownRanking.text = string.Format(TextManager.GetUIString("ArenaOverPanel_RankingDown"), rankingIndex);
                labDownRanking.transform.parent.gameObject.SetActive(true);
            }
        }

        mWin.SetActive(true);
        mFail.SetActive(false);
    }

    private void SetGameFail(CRoleObject.ArenaEndInfo endInfo)
    {
        int soul = 0;
        int exp = 0;
        exp = endInfo.exp;

        // If the key is absent, TryGetValue leaves soul at 0.
        endInfo.moneyRewards.TryGetValue("CapitalBattleSoul", out soul);

        mWin.SetActive(false);

        mFail.SetActive(true);

        // Slides the fail values into place at x = 0 over 0.5 s after a 1 s delay, and only then
        // starts the counters.
        failedGo.DOAnchorPosX(0, 0.5f).OnComplete(() =>
        {
            PlayValueAnimation(false, exp, soul);
        }).SetDelay(1.0f);
    }

    private void PlayValueAnimation(bool win, int exp, int soul)
    {
        // The labels are looked up on each call because the win and fail frames each have their
        // own copies.
        if (win)
        {
            mlabExp = FindChild<Text>("AllPanel/WinFrame/Value/Exp/LabExp");
            mlabSoul = FindChild<Text>("AllPanel/WinFrame/Value/Soul/LabSoul");
        }
        else
        {
            mlabExp = failedGo.FindChild<Text>("Exp/LabExp");
            mlabSoul = failedGo.FindChild<Text>("Soul/LabSoul");
        }

        int tempScore = 0;
        // Both counters run from 0 to their targets over 1 s, and the labels show each
        // intermediate value.
        DOTween.To(() => tempScore, (x) => tempScore = x, exp, 1f).SetId(this).OnUpdate(() =>
        {
            mlabExp.text = tempScore.ToString();
        });

        int tempSoulScore = 0;
        DOTween.To(() => tempSoulScore, (x) => tempSoulScore = x, soul, 1f).SetId(this).OnUpdate(() =>
        {
            mlabSoul.text = tempSoulScore.ToString();
        });

    }

    /// <summary>
    /// Scales every direct child of the win frame by the factor from UtilTools, keeping z at 1.
    /// </summary>
    private void ModiUIScale()
    {
        int i = 0;
        float sc = UtilTools.GetModiUIScale();
        for (i = 0; i < mWin.transform.childCount; i++)
        {
            mWin.transform.GetChild(i).GetComponent<RectTransform>().localScale = new Vector3(sc, sc, 1.0f);
        }


    }

    private void OnClickMeltBtn()
    {
        // Passes the Strengthen tab as the opening parameter of the character panel.
        UIManager.ResetSnapShotPanel("CharacterMainPanel", new object[] { CharacterMainPanel.EquipPanelTab.Strengthen });
    }

    private void OnClickSkillBtn()
    {
        UIManager.ResetSnapShotPanel("SkillPanel");
    }

    private void OnClickForgeBtn()
    {
        UIManager.ResetSnapShotPanel("ForgePanel");
    }

    private void OnClickMountBtn()
    {
        UIManager.ResetSnapShotPanel("MountPanel");
    }

    private void ForceExit(params object[] args)
    {
        // args[0] must be a bool, and only true hides the panel.
        bool forceExit = (bool)args[0];

        if (forceExit)
        {
            HideSelf();
        }
    }

    //场景摄像机聚焦自身
    private void SetMainCamera()
    {
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainPanel != null)
        {
            // The main panel is reactivated in OnClose.
            mainPanel.gameObject.SetActive(false);
        }

        ChatPanel chat = UIManager.GetPanelScript<ChatPanel>();
        if(chat != null)
        {
            chat.HideSelf();
        }

        //adjust the camera pos forward to role
        if (ObjectManager.mRole != null)
        {
            // Player camera control is switched off while the camera is placed here; OnClose
            // switches it back on.
            ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(false);

            // The focus point is 2 units above the role along its up axis. The camera rig starts
            // 10 units along the role's forward, faces that point, then moves to 5 units away over
            // 2 s, the same length as the delay before the frames appear.
            Vector3 center = ObjectManager.mRole.mVisualTrans.transform.position + ObjectManager.mRole.mVisualTrans.up * 2f;

            Transform moveCamera = GameSceneManager.scene.mainCamera.transform.parent;
            if (moveCamera != null)
            {
                moveCamera.position = center + ObjectManager.mRole.mVisualTrans.forward * 10f;
                moveCamera.LookAt(center);
                moveCamera.DOMove(center + ObjectManager.mRole.mVisualTrans.forward * 5f, 2f);

                // Saved before the change so OnClose can restore it.
                oriCameraMask = Camera.main.cullingMask;
                Camera.main.cullingMask = GameLayer.GetOverPanelMask(Camera.main.cullingMask);
            }
        }
    }

}
