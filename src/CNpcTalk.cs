/*
 * Shows speech bubbles over one NPC according to that NPC's talk template. StartTalk loads the
 * template and picks the mode: Auto starts a repeating timer, and Hp binds to the NPC's HP
 * property. StopTalk, OnShow and OnHide read the same template to tear down or restart that mode's
 * work, so StartTalk must run before them. In Auto mode each timer tick schedules a randomly
 * delayed Talk, which picks a line by weighted random choice, puts it on the role's head panel and
 * schedules its removal. SpecialTalk and ShowTalk show lines from a separate array, chosen by
 * index.
 */
using UnityEngine;
using Galletro.Client.Core;

public class CNpcTalk
{
    /// <summary>
    /// NPC说话
    /// </summary>
    public enum NpcTye
    {
        /// <summary>
        /// 自己
        /// </summary>
        Self = 1,
        /// <summary>
        /// 接口控制
        /// </summary>
        Control = 2
    }
    /// <summary>
    /// NPC说话类型
    /// </summary>
    public enum NpcTalkTye
    {
        /// <summary>
        /// 自动
        /// </summary>
        Auto = 1,
        /// <summary>
        /// 血量变化
        /// </summary>
        Hp = 2
    }
    private bool bInited;
    private CNpcObject cNpc;
    private NpcTalkTpl npcTalk;
    /// <summary>
    /// One weight per entry of NpcTalkArr. All start at 1, and UpdateWeights raises the unchosen
    /// ones, so lines that have not been said for a while become more likely.
    /// </summary>
    private int[] weights;//自动对话权重
    /// <summary>
    /// Timer keys are a fixed prefix plus the uid passed to StartTalk. The hide key is rebuilt on
    /// every StartTalk, while the CD and delay keys are set only once, during the first successful
    /// auto init.
    /// </summary>
    private string npcTimerTalkHideDelayCD = string.Empty;
    private string npcTimerTalkCD = string.Empty;
    private string npcTimerTalkDelayCD = string.Empty;
    public CNpcTalk(CNpcObject ob)
    {
        cNpc = ob;
    }
    public void StartTalk(string uid)
    {
        // The template is looked up again by NPC ID on every start. StopTalk, OnShow and OnHide
        // dereference npcTalk, so they rely on this assignment having run.
        npcTalk = TemplateManager.GetTemplateData<NpcTalkData>().GetTemplate(cNpc.mNpcInfo.ID);
        npcTimerTalkHideDelayCD = CNpcTalkControl.NPCTIMERTALKHIDEDELAY + uid;
        switch (npcTalk.TalkType)
        {
            case (int)NpcTalkTye.Auto:
                StartAutoTalk(uid);
                break;
            case (int)NpcTalkTye.Hp:
                StartHPChangeTalk();
                break;
            default:
                break;
        }
    }

    public void StopTalk(CNpcObject cnpc)
    {
        switch (npcTalk.TalkType)
        {
            case (int)NpcTalkTye.Auto:
                DestroyTimer();
                break;
            case (int)NpcTalkTye.Hp:
                UnBindHPProp();
                break;
            default:
                break;
        }
        TimerManager.Destroy(npcTimerTalkHideDelayCD);
    }

    public void OnShow()
    {
        switch (npcTalk.TalkType)
        {
            case (int)NpcTalkTye.Auto:
                // The repeating timer is restarted only if none exists under this key, so a
                // repeated show does not stack a second timer.
                if (!TimerManager.IsHaveTimer(npcTimerTalkCD))
                {
                    TimerManager.AddTimerRepeat(npcTimerTalkCD, npcTalk.TalkCD, TimerUpdate);
                }
                break;
            case (int)NpcTalkTye.Hp:
                break;
            default:
                break;
        }
    }
    public void OnHide()
    {
        switch (npcTalk.TalkType)
        {
            case (int)NpcTalkTye.Auto:
                // If there is no role or head panel, the method returns here and skips destroying
                // the hide-delay timer at the end.
                DestroyTimer();
                if (ObjectManager.mRole == null || ObjectManager.mRole.mPlayerHeadPanel == null)
                {
                    return;
                }
                ObjectManager.mRole.mPlayerHeadPanel.RemoveTalkInfo(cNpc.mstrIdent);
                break;
            case (int)NpcTalkTye.Hp:
                break;
            default:
                break;
        }
        TimerManager.Destroy(npcTimerTalkHideDelayCD);
    }

    private void StartAutoTalk(string uid)
    {
        // Weights and timer keys are set up only once. A null or empty line array returns before
        // bInited is set and before the timer starts, so such an NPC never talks automatically.
        if (!bInited)
        {
            string[] arr = npcTalk.NpcTalkArr;
            if (arr == null || arr.Length == 0)
            {
                return;
            }
            weights = new int[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                weights[i] = 1;
            }
            npcTimerTalkCD = CNpcTalkControl.NPCTIMERTALKCＤ + uid;
            npcTimerTalkDelayCD = CNpcTalkControl.NPCTIMERTALKDELAY + uid;
            bInited = true;
        }
        TimerManager.AddTimerRepeat(npcTimerTalkCD, npcTalk.TalkCD, TimerUpdate);

    }

    private void TimerUpdate(params object[] args)
    {
        // Skips the talk if the repeating timer has since been destroyed (by hide or stop), if the
        // NPC has no ident, or if init never completed.
        if (TimerManager.IsHaveTimer(npcTimerTalkCD) && !string.IsNullOrEmpty(cNpc.mstrIdent) && bInited)
        {
            // The delay is an integer in [0, TalkCD/2). For example, TalkCD 10 gives a delay of 0
            // to 4. A TalkCD of 0 or 1 gives a max of 0, and Random.Range then returns 0.
            int maxDelayTime = npcTalk.TalkCD / 2;
            TimerManager.AddDelayTimer(npcTimerTalkDelayCD, Random.Range(0, maxDelayTime), Talk);
        }
    }
    private void Talk(params object[] args)
    {
        if (ObjectManager.mRole == null || ObjectManager.mRole.mPlayerHeadPanel == null)
        {
            return;
        }

        if (PlayerMainPanel.bStartPhotoing)
        {
            return;
        }

        int result = GetChooseResult();
        // Any earlier bubble for this NPC is cleared before the new line is added.
        ObjectManager.mRole.mPlayerHeadPanel.RemoveTalkInfo(cNpc.mstrIdent);
        if (result < npcTalk.NpcTalkArr.Length)
        {
            ObjectManager.mRole.mPlayerHeadPanel.AddTalkInfo(cNpc, TextManager.GetNpcTalkString(npcTalk.NpcTalkArr[result]));
            // The bubble is removed after the configured TalkHideDelay. This reuses the same hide
            // key as ShowTalk.
            TimerManager.AddDelayTimer(npcTimerTalkHideDelayCD, CNpcTalkControl.TalkHideDelay, (arg) =>
            {
                ObjectManager.mRole.mPlayerHeadPanel.RemoveTalkInfo(cNpc.mstrIdent);
            });
        }
    }
    /// <summary>
    /// Every weight except the chosen one gets +1, and a weight that has reached 1000 wraps back to
    /// 1. The chosen weight is left unchanged. For example, [1,1,1] with 0 chosen becomes [1,2,2].
    /// </summary>
    private void UpdateWeights(int index)
    {
        for (int i = 0; i < weights.Length; i++)
        {
            if (i != index)
            {
                weights[i] = weights[i] == 1000 ? 1 : weights[i] + 1;
            }
        }
    }

    /// <summary>
    /// Roulette selection: a random number in [0, sum) is matched against running weight totals,
    /// and ran is reused to hold the chosen index. For example, with [1,2,2] the sum is 5. A draw
    /// of 2 fails at i=0 (oldMax 1), then lands in [1,3) at i=1, so index 1 is returned.
    /// </summary>
    private int GetChooseResult()
    {
        int max = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            max += weights[i];
        }
        int ran = Random.Range(0, max);
        int min = 0;
        int oldMax = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            oldMax = oldMax + weights[i];
            if (ran < oldMax && ran >= min)
            {
                ran = i;
                break;
            }
            min += weights[i];
        }
        UpdateWeights(ran);
        return ran;
    }
    private void DestroyTimer()
    {
        TimerManager.Destroy(npcTimerTalkCD);
        TimerManager.Destroy(npcTimerTalkDelayCD);
    }

    private void StartHPChangeTalk()
    {
        BindPropManager.BindProp(cNpc, "HP", OnNpcHPChange, true);
    }
    private void UnBindHPProp()
    {
        BindPropManager.UnBindProp(cNpc, "HP", OnNpcHPChange);
    }
    private void OnNpcHPChange(IGameSceneObject obj)
    {
    }

    /// <summary>
    /// Index 1 is used for a master or apprentice, 2 for a friend and 0 for anyone else. The
    /// master/apprentice check wins if both apply.
    /// </summary>
    public void SpecialTalk()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        int index = 0;
        if (ObjectManager.mRole.masterApprenticeReccord.IsMyMasterOrApprentice(cNpc.Name))
        {
            index = 1;
        }
        else if (ObjectManager.mRole.friendRecord.IsInFriendList(cNpc.Name))
        {
            index = 2;
        }
        ShowTalk(index);
    }

    public void ShowTalk(int index)
    {
        if (ObjectManager.mRole == null || ObjectManager.mRole.mPlayerHeadPanel == null)
        {
            return;
        }
        PlayerHeadPanel php = ObjectManager.mRole.mPlayerHeadPanel;
        if (php != null)
        {
            // An index past the end of SpeNpcTalkArr shows nothing.
            if (index > (npcTalk.SpeNpcTalkArr.Length - 1))
            {
                return;
            }
            php.AddTalkInfo(cNpc, TextManager.GetNpcTalkString(npcTalk.SpeNpcTalkArr[index]));
            TimerManager.AddDelayTimer(npcTimerTalkHideDelayCD, CNpcTalkControl.TalkHideDelay, (arg) =>
            {
                php.RemoveTalkInfo(cNpc.mstrIdent);
            });
        }
    }
}
