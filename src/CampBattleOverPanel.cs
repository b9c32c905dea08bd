/*
 * Shows the result screen of a camp battle: the first show parameter picks a win or fail title,
 * the award list is filled with pooled item views, and then a chain of tweens plays in order. The
 * title shrinks in, each statistic counts up one after another, and finally the awards pop in one
 * by one. OnOpen sets curTitle, which TweenAni reads. SetBattleAwards fills mNormalItems,
 * TweenAward walks it through awardIndex, and OnClose recycles the items and resets that index so
 * the next opening starts clean.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;

public class CampBattleOverPanel : PanelLogic
{
    GameObject mWin;
    GameObject mFail;
    Text mlblWinResult;
    Text mlblFailResult;
    Text mlblRank;
    Text mlblKill;
    Text mlblDie;
    Text mlblExploit;
    Text mlblScore;
    Text mlblBuildNum;
    Button _mbtnBack;
    ScrollRect mAwardScrollRect;

    /// <summary>
    /// Whichever title root (win or fail) OnOpen activated; TweenAni scales it, so OnOpen must set
    /// it first.
    /// </summary>
    private GameObject curTitle;
    /// <summary>
    /// Position of the next award to pop in; it only grows during an opening and is reset to 0 in
    /// OnClose.
    /// </summary>
    private int awardIndex = 0;
    /// <summary>
    /// Award views borrowed from the shared NormalItem pool; they belong to this panel until
    /// OnClose returns them.
    /// </summary>
    List<NormalItem> mNormalItems = new List<NormalItem>();

    public CampBattleOverPanel() : base("CampBattleOverPanel")
    { }

    protected override void OnInit()
    {
        base.OnInit();
        mWin = FindChild(gameObject, "AllPanel/WinFrame/Win");
        mFail = FindChild(gameObject, "AllPanel/WinFrame/Fail");
        mlblWinResult = FindChild<Text>(gameObject, "AllPanel/WinFrame/Win/Result");
        mlblFailResult = FindChild<Text>(gameObject, "AllPanel/WinFrame/Fail/Result");
        mlblRank = FindChild<Text>(gameObject, "AllPanel/WinFrame/Value/Rank/Num");
        mlblKill = FindChild<Text>(gameObject, "AllPanel/WinFrame/Value/Kill/KillNum");
        mlblDie = FindChild<Text>(gameObject, "AllPanel/WinFrame/Value/Die/DieNum");
        mlblExploit = FindChild<Text>(gameObject, "AllPanel/WinFrame/Value/Contribution/ContributionNum");
        mlblScore = FindChild<Text>(gameObject, "AllPanel/WinFrame/Value/Score/ScoreNum");
        mlblBuildNum = FindChild<Text>(gameObject, "AllPanel/WinFrame/Value/Building/BuildNum");
        _mbtnBack = FindChild<Button>(gameObject, "AllPanel/BtnClose");
        mAwardScrollRect = FindChild<ScrollRect>(gameObject, "AllPanel/WinFrame/Items/Scroll View");

        var UIDepthWin = FindChild<UIDepth>(gameObject, "AllPanel/WinFrame/Win/TitleBg/EUI_Victory/EUI_Victory");
        // Gives the victory effect this panel's uiFlag as its draw order, so it layers with the
        // panel rather than at a fixed depth.
        UIDepthWin.order = uiFlag;
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The parameter layout is: 0 result code, 1 rank, 2 score, 3 kills, 4 deaths, 5 award
        // list, and 6 an optional building count. With fewer than six entries nothing is filled or
        // animated, but the back button is still bound below.
        if (showParams.Length >= 6)
        {
            // Result codes up to 4 show the win title and larger ones the fail title; for example
            // 3 picks Win and 5 picks Fail.
            if ((int)showParams[0] <= 4)
            {
                mWin.SetActive(true);
                mFail.SetActive(false);
                mlblWinResult.text = ObjectManager.mRole.GetResultString((MessageDefine.CampBattleResult)((int)showParams[0]));
                curTitle = mWin;
            }
            else
            {
                mFail.SetActive(true);
                mWin.SetActive(false);
                mlblFailResult.text = ObjectManager.mRole.GetResultString((MessageDefine.CampBattleResult)((int)showParams[0]));
                curTitle = mFail;
            }

            // The labels start at "0" because TweenText counts up from zero; each label stays
            // hidden until its turn in TweenAni.
            mlblRank.text = "0";
            mlblScore.text = "0";
            mlblKill.text = "0";
            mlblDie.text = "0";
            mlblBuildNum.text = "0";

            List<PackDataViewBaseItem> items = (List<PackDataViewBaseItem>)showParams[5];
            // Awards must exist before TweenAni runs, because the last step of its chain pops in
            // whatever is in mNormalItems at that moment.
            SetBattleAwards(items);
            TweenAni(showParams);
        }
        BindButton(_mbtnBack, delegate () {
            MessageHandler.OnLogicLeaveBattle();
            HideSelf();
        }, UIBase.ButtonAniType.shake);
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        for(int i = 0; i < mNormalItems.Count; ++i)
        {
            // Each view goes back to the same pool key it was loaded from; clearing the list
            // afterwards stops a later opening from tweening recycled objects.
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, mNormalItems[i].gameObject);
        }
        mNormalItems.Clear();
        awardIndex = 0;
    }

    public void SetBattleAwards(List<PackDataViewBaseItem> awardItems)
    {
        // Items are only appended, never cleared here, so a second call without an OnClose in
        // between would show both sets.
        for (int i = 0; i < awardItems.Count; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                num = awardItems[i].StackNumber,
                itemInfo = awardItems[i].itemInfo,
                showTip = true
            };
            item.Open(new object[] { param });
            item.transform.AttachTo(mAwardScrollRect.content, true);
            // The view starts at zero scale so it stays invisible until TweenAward scales it to
            // one.
            item.transform.localScale = Vector3.zero;
            item.gameObject.SetActive(true);
            mNormalItems.Add(item);
        }
    }

    public void TweenAni(object[] showParams)
    {
        // The title starts at double size and shrinks to normal over one second before any number
        // is shown.
        curTitle.transform.localScale = new Vector3(2, 2, 1);
        mlblRank.gameObject.SetActive(false);
        mlblKill.gameObject.SetActive(false);
        mlblDie.gameObject.SetActive(false);
        mlblBuildNum.gameObject.SetActive(false);
        mlblExploit.gameObject.SetActive(false);
        mlblScore.gameObject.SetActive(false);
        int exploit = 0;
        List<PackDataViewBaseItem> items = (List<PackDataViewBaseItem>)showParams[5];
        // Exploit is the stack count of the first award whose strID is "CapitalExploit"; if there
        // is none it stays 0.
        for (int i = 0; i < items.Count; ++i)
        {
            if (items[i].itemInfo.strID.Equals("CapitalExploit"))
            {
                exploit = items[i].StackNumber;
                break;
            }
        }

        // Every step starts from the previous one's OnComplete, giving the order rank, kills,
        // deaths, exploit, buildings, score, then awards. That is one second for the title plus
        // 0.5 s per label, about 4 s before the first award appears.
        curTitle.transform.DOScale(Vector3.one, 1f).OnComplete(delegate ()
        {
            TweenText(mlblRank, (int)showParams[1], delegate ()
            {
                TweenText(mlblKill, (int)showParams[3], delegate ()
                {
                    TweenText(mlblDie, (int)showParams[4], delegate ()
                    {
                        TweenText(mlblExploit, exploit, delegate ()
                        {
                            // The building count is read only when exactly seven parameters were
                            // passed; otherwise 0 is shown.
                            TweenText(mlblBuildNum, showParams.Length == 7 ? (int)showParams[6] : 0, delegate ()
                            {
                                TweenText(mlblScore, (int)showParams[2], delegate ()
                                {
                                    TweenAward();
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Counts the label from 0 to endValue over half a second through a local variable, writing the
    /// text on every update. InCubic starts slowly, so halfway through the time a target of 100
    /// shows only about an eighth of it.
    /// </summary>
    void TweenText(Text mText, int endValue, TweenCallback action)
    {
        mText.gameObject.SetActive(true);
        int shownValue = 0;
        DOTween.To(() =>
        {
            return shownValue;
        }, x =>
        {
            shownValue = x;
        }, endValue, 0.5f).SetEase(Ease.InCubic).OnUpdate(() =>
        {
            mText.text = shownValue.ToString();
        }).OnComplete(action);
    }

    /// <summary>
    /// Each award's scale tween calls this method again when it finishes, so the awards appear one
    /// after another at 0.3 s each. The index is advanced right after the tween starts, before the
    /// callback fires. With an empty list, or once the end is reached, nothing happens.
    /// </summary>
    void TweenAward()
    {
        if (awardIndex < mNormalItems.Count)
        {
            mNormalItems[awardIndex].transform.DOScale(Vector3.one, 0.3f).OnComplete(TweenAward);
            awardIndex++;
        }
    }
}
