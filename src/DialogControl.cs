/*
 * Opens NPC dialogues in TaskDialoguePanel and can play a task's intro CG before one. Each entry
 * point first stops hang-up and auto movement. It returns if a dialogue panel is already active,
 * and hides an inactive one. It then fills the object from Dialogue.getInstance and creates the
 * panel with it. The task variant reports the dialogue's end to MessageHandler; the common
 * variants call a given Action.
 */
using System;
using ClientService;
using UnityEngine;
using table;
using Module.Log;

public class DialogControl : MonoBehaviour
{
    public enum DialogMode
    {
        LocalCG,//npc对话采用本地相机动画
        TaskCG,//使用服务器指派的CG
    }
    void Awake()
    {
        // Registers this component for lookup through Instance.Get.
        Instance.Set<DialogControl>(this);
    }


    public void StartTaskDialog(Task task, string npcId, string npcId2 = null, bool needTween = true)
    {
        HangUpManager.CloseHangup();
        FindRoadTool.BreakAutoMove();
        // Hang-up and auto movement are already stopped even when there is no talk to show.
        if (String.IsNullOrEmpty(task.TalkID))
        {
            return;
        }
        TaskDialoguePanel panel = UIManager.GetPanelScript<TaskDialoguePanel>();
        if (panel != null)
        {
            // An active panel means a dialogue is already on screen, so the new one is dropped.
            if (panel.gameObject.activeSelf)
            {
                return;
            }
            else
            {
                panel.HideSelf();
            }
        }
        Dialogue dialogue = Dialogue.getInstance();
        dialogue.talkId = task.TalkID;
        dialogue.sound = task.Sound;
        dialogue.b_Auto = task.IsAuto == 1;
        dialogue.npcId = npcId;
        dialogue.npcId2 = npcId2;
        dialogue.npcDialogPos = Vector3.zero;
        dialogue.npcDialogRot = Vector3.zero;
        dialogue.needTween = needTween;
        dialogue.b_TaskAuto = task.ClientAutoDo == 1;
        // When the dialogue ends, the task ID and NPC ID are passed to OnLogicTaskDialogEnd.
        dialogue.callFunction = () => {MessageHandler.OnLogicTaskDialogEnd(task.ID, npcId);};
        UIManager.CreatePanel<TaskDialoguePanel>(true, dialogue);
    }

    public void PlayIntroduceCG(Task task)
    {
        // Nothing happens while another sequence plays or when the task has no CG template. No
        // dialogue is started either way.
        if (!Instance.Get<SequenceControl>().isPlaying)
        {
            if (TemplateManager.GetTemplateData<CGData>().HasTemplate(task.IntroduceNPCCG))
            {
                Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, task.IntroduceNPCCG);
                Instance.Get<SequenceControl>().onCGCompleteCallbacks.AppendCalls((args) =>
                {
                    // The camera tween runs here, so the dialogue below is started with needTween
                    // false.
                    TaskDialoguePanel.PlayFirstCameraTween(task.NpcList);
                    UIManager.VisibleCG(true, false, false);
                    Instance.Get<DialogControl>().StartTaskDialog(task, task.NpcList, null, false);
                    // Clears the callbacks after this one runs, so later CGs do not re-open this
                    // dialogue.
                    Instance.Get<SequenceControl>().onCGCompleteCallbacks.ClearCalls();
                });
            }
        }
    }

    /// <summary>
    /// With auto left false, the dialogue does not auto-advance. onDialogOver becomes the end
    /// callback.
    /// </summary>
    public void StartCommonDialog(string talkId,string npcId,string sound,Action onDialogOver,bool auto=false)
    {

        HangUpManager.CloseHangup();
        FindRoadTool.BreakAutoMove();
        TaskDialoguePanel panel = UIManager.GetPanelScript<TaskDialoguePanel>();
        if (panel != null && !panel.gameObject.activeSelf)
        {
            panel.HideSelf();
        }
        else if (panel != null)
        {
            return;
        }
        Dialogue dialogue = Dialogue.getInstance();
        dialogue.talkId = talkId;
        dialogue.sound = sound;
        dialogue.b_Auto = auto;
        // npcId2, needTween and b_TaskAuto are reset here, so nothing the last dialogue left in
        // the shared instance carries over.
        dialogue.npcId2 = null;
        dialogue.needTween = true;
        dialogue.b_TaskAuto = false;
        dialogue.callFunction = onDialogOver;
        dialogue.npcId = npcId;
        dialogue.npcDialogPos = Vector3.zero;
        dialogue.npcDialogRot = Vector3.zero;
        UIManager.CreatePanel<TaskDialoguePanel>(true, dialogue);
    }

    /// <summary>
    /// Same as the other overload, but places the NPC for the dialogue at the given position and
    /// rotation instead of zero.
    /// </summary>
    public void StartCommonDialog(string talkId, string npcId, Vector3 npcDialogPos, Vector3 npcDialogRot, Action onDialogOver)
    {
        HangUpManager.CloseHangup();
        FindRoadTool.BreakAutoMove();
        TaskDialoguePanel panel = UIManager.GetPanelScript<TaskDialoguePanel>();
        if (panel != null && !panel.gameObject.activeSelf)
        {
            panel.HideSelf();
        }
        else if (panel != null)
        {
            return;
        }
        Dialogue dialogue = Dialogue.getInstance();
        dialogue.talkId = talkId;
        // This overload never auto-plays and plays no sound; the other shared fields are reset too.
        dialogue.sound = null;
        dialogue.npcId2 = null;
        dialogue.needTween = true;
        dialogue.b_TaskAuto = false;
        dialogue.b_Auto = false;
        dialogue.callFunction = onDialogOver;
        dialogue.npcId = npcId;
        dialogue.npcDialogPos = npcDialogPos;
        dialogue.npcDialogRot = npcDialogRot;
        UIManager.CreatePanel<TaskDialoguePanel>(true, dialogue);
    }

}
