/*
 * Shows a dialogue popup that steps through the talk entries of one dialogue template, giving the
 * speaker name, the text and a model rendered to a texture. ShowTaskTip waits until the player
 * role is ready, polling every 0.5 seconds if needed, hides any open instance and creates the
 * panel after a delay. OnOpen reads the talk id, close callback and auto flag, then shows the
 * first talk. Each SetTalk call advances talkIndex, driven by the next button or, in auto mode, by
 * per-talk delay timers. OnClose cancels those timers, frees the model and runs the close
 * callback.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;

public class TaskTipPanel : PanelLogic
{
    public TaskTipPanel() : base("TaskTipPanel") { }

    private Text taskTipName;
    private Text taskTipText;
    public Button taskTipNext;

    private List<Talk> talks;
    /// <summary>
    /// Index of the next talk to show; SetTalk increments it after showing one, so after talk 0 it
    /// holds 1.
    /// </summary>
    private int talkIndex;
    /// <summary>
    /// Result of the last model load, passed back into CreateUIModels for each talk and destroyed
    /// on close.
    /// </summary>
    private ModelUIFactory.UIModelsInfo modelLoader;
    private RawImage renderTex;
    private bool isAuto;
    private Action closeAction;
    private string oldModel;

    protected override void OnInit()
    {
        Transform tipRoot = FindChild<Transform>(gameObject, "TaskTipRoot", null);
        tipRoot.AttachTo(FindChild<Transform>(gameObject, "Normal", null), true);
        tipRoot.gameObject.SetActive(true);

        taskTipName = FindChild<Text>(gameObject, "TaskTipName", null);
        taskTipText = FindChild<Text>(gameObject, "TaskTipText", null);
        taskTipNext = FindChild<Button>(gameObject, "TaskTipNext", null);
        renderTex = FindChild<RawImage>(gameObject, "TaskTipImage", null);

        // Each click calls SetTalk, which shows the talk at talkIndex and then advances.
        BindButton(taskTipNext, SetTalk, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    protected override void OnOpen(object[] showParams)
    {
        // A scene change hides the panel.
        GameSceneManager.mSceneChanged.AppendCalls(delegate (object[] args)
        {
            HideSelf();
        });
        // The parameter order must match the CreatePanel calls in ShowTaskTip: talk id, close
        // action, auto flag.
        string talkId = (string)showParams[0];
        Action action = (Action)showParams[1];
        isAuto = (bool)showParams[2];
        DialogueTpl dialogueTpl = TemplateManager.GetTemplateData<DialogueData>().GetTemplate(talkId);
        // With no template, SetTalk is not called and no talk is shown.
        if (dialogueTpl != null)
        {
            talks = dialogueTpl.TalkDataList;
            talkIndex = 0;
            SetTalk();
        }
        closeAction = action;
        // In auto mode the timers advance the talks, so the button is hidden.
        taskTipNext.gameObject.SetActive(!isAuto);
    }

    protected override void OnClose(bool pushSelf)
    {
        // Stops the role-ready poll from ShowTaskTip if it is still running.
        TimerManager.Destroy("TaskTipCheckRpleReady");
        if (talks != null)
            for (int i = 0; i < talks.Count; i++)
                TimerManager.Destroy("DelayNext" + i);
        if (modelLoader != null)
        {
            ModelUIFactory.DestroryUIModel(modelLoader);
            modelLoader = null;
        }
        if (closeAction != null)
            closeAction();
    }

    public static void ShowTaskTip(string talkId, Action _closeAction,bool isAuto,float delay)
    {
        UIManager.DelGuideNotHidePanel(typeof(TaskTipPanel).ToString());
        if (ObjectManager.mRole != null && ObjectManager.mRole.IsRoleReady)
        {
            TaskTipPanel panelScript = UIManager.GetPanelScript<TaskTipPanel>();
            if (panelScript != null)
                panelScript.HideSelf();
            // A delay of 0 becomes 0.1 seconds; any other delay, such as 2, is used as given.
            TimerManager.AddDelayTimer("DelayerTaskTipPanel", delay==0?0.1f:delay, (args) =>
            {
                UIManager.CreatePanel<TaskTipPanel>(true, talkId, _closeAction , isAuto);
            });
        }
        else
        {
            // Repeats every 0.5 seconds until the role is ready, then schedules the same creation
            // and destroys its own timer.
            TimerManager.AddTimerRepeat("TaskTipCheckRpleReady", 0.5f, (args) =>
            {
                if (ObjectManager.mRole != null && ObjectManager.mRole.IsRoleReady)
                {
                    TaskTipPanel panelScript = UIManager.GetPanelScript<TaskTipPanel>();
                    if (panelScript != null)
                        panelScript.HideSelf();
                    TimerManager.AddDelayTimer("DelayerTaskTipPanel", delay == 0 ? 0.1f : delay, (a) =>
                    {
                        UIManager.CreatePanel<TaskTipPanel>(true, talkId, _closeAction, isAuto);
                    });
                    TimerManager.Destroy("TaskTipCheckRpleReady");
                }
            });
        }
    }
    private void SetTalk()
    {
        // Past the last talk the panel hides itself; talkIndex is still incremented below.
        if(talkIndex >= talks.Count )
        {
            HideSelf();
        }
        else
        {
            taskTipName.text = TextManager.GetString(talks[talkIndex].Name);
            taskTipText.text = TextManager.GetString(talks[talkIndex].Content);
            RoleModel[] models = new RoleModel[1];

            // An empty ShowModel means the player speaks: the model is built from the role's
            // properties and the name label shows the role's name.
            if (string.IsNullOrEmpty(talks[talkIndex].ShowModel))
            {
                //这里是模拟角色
                RoleModel roleModel = new RoleModel();
                IGameSceneObject role = ObjectManager.mRole.mDataObject;
                roleModel.gender = ObjectManager.mRole.sex;
                role.QueryPropString("Cloth", ref roleModel.clothModel);
                role.QueryPropString("Resource", ref roleModel.modelId);
                role.QueryPropString("Weapon", ref roleModel.weapenModel);
                roleModel.path = ResourceDefine.ObjectPath;
                models[0] = roleModel;
                taskTipName.text = ObjectManager.mRole.Name;
            }
            else
            {
                //这里是模拟npc
                RoleModel npcModel = new RoleModel();
                npcModel.modelId = talks[talkIndex].ShowModel;
                npcModel.path = ResourceDefine.NPCPath;
                npcModel.needAssemble = false;
                models[0] = npcModel;
            }

            // Stays hidden until the load callback has positioned the camera.
            renderTex.gameObject.SetActive(false);

            // The callback may run after talkIndex has been incremented below, so it reads this
            // captured entry.
            Talk curT = talks[talkIndex];

            ModelUIFactory.CreateUIModels("RenderTextureModel_TaskTip", renderTex.gameObject, null, models,  
                                            false, modelLoader, (uInfo) => {

                string[] camerAttr = null;
                if (!string.IsNullOrEmpty(curT.ShowCameraPos) && !string.IsNullOrEmpty(curT.ShowCameraRot))
                {
                    camerAttr = new string[2];
                    camerAttr[0] = curT.ShowCameraPos;
                    camerAttr[1] = curT.ShowCameraRot;
                }
                if(camerAttr == null)
                {
                    // Without both values on the talk, the config is keyed by job and sex, e.g.
                    // job 2 and sex 1 give "TaskTipCam2_1", and split on ';' into position then
                    // rotation.
                    string camerStr = GameConfigManager.GetConfigDataById("TaskTipCam"+ObjectManager.mRole.job+"_"+ObjectManager.mRole.sex);
                    camerAttr = camerStr.Split(';');
                }
                if (uInfo.camera != null && camerAttr != null)
                {
                    uInfo.camera.transform.localPosition = UtilTools.ParseVector3(camerAttr[0]);
                    uInfo.camera.transform.localEulerAngles = UtilTools.ParseVector3(camerAttr[1]);
                }
                renderTex.gameObject.SetActive(true);
                modelLoader = uInfo;
            }, ModelRenderType.RenderTexture, default(Vector3), default(Vector3), true);
            if(isAuto)
            {
                // Advances automatically after this talk's Time.
                TimerManager.AddDelayTimer("DelayNext" + talkIndex, talks[talkIndex].Time, (arg) =>
                {
                    SetTalk();
                });
            }
        }
        talkIndex++;
    }
}
