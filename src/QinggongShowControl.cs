/*
 * Runs a timed qinggong sequence for the player role. SetDatas reads a config's stage durations
 * and travel direction, and Showtime starts the first stage. Each started stage sets an absolute
 * trigger time that FixedUpdate polls. When that time passes, the index advances: in auto mode the
 * next stage starts at once; otherwise qinggong is force-stopped and CanChangeStageCallback
 * receives the stage that may follow, which begins only when GotoNextStage is called. Running past
 * the durations, or reaching a -1 duration, finishes the run: the UI and joystick are restored,
 * skill "10110a" is pressed, and the completion callback runs once.
 */
using System;
using UnityEngine;

public class QinggongShowControl : MonoBehaviour
{
    public CanChangeStage CanChangeStageCallback;
    public float[] frameTimes;
    private float triggerTime;
    private Vector3 movedir = Vector3.zero;
    public bool isSpec;
    public bool isAuto;
    /// <summary>
    /// Added to index to form the stage value. It is 5 for special configs and 1 otherwise.
    /// </summary>
    private int offsetValue;
    private int index;
    /// <summary>
    /// Set by GotoNextStage when a stage starts; FixedUpdate clears it as soon as the timer fires.
    /// </summary>
    private bool isUpdate;
    private bool isFinish;

    private void Awake()
    {
        Instance.Set<QinggongShowControl>(this);//使Instance中可用
    }

    private void FixedUpdate()
    {
        if (!isUpdate)
            return;

        if (Time.fixedTime >= triggerTime)
        {
            isUpdate = false;
            index++;
            // index equal to Length still passes and makes GotoNextStage finish. With 4 durations,
            // stages 1 to 4 run, and the fourth timer leads to index 4 and stage 5, which
            // finishes.
            if (null != frameTimes && index > frameTimes.Length)
                return;

            if (isAuto)
            {
                GotoNextStage((QinggongStage)(index + offsetValue));
            }
            else
            {
                ObjectManager.mRole.ForceStopQinggong();
                if (null != CanChangeStageCallback)
                {
                    CanChangeStageCallback((QinggongStage)(index + offsetValue));
                }
            }
        }
    }

    // 测试使用的方法
    public void SetDatasByEditor(float[] timeList, Vector3 dir, bool isSpec, bool isAuto)
    {
        frameTimes = timeList;
        movedir = dir;
        this.isSpec = isSpec;
        this.isAuto = isAuto;
    }

    // 测试使用的方法
    public void GotoNextStageByEditor()
    {
        GotoNextStage((QinggongStage)(index + offsetValue));
    }

    public void SetDatas(string id, QingGongMode mode)
    {
        QingGongConfigTpl dataByID = TemplateManager.GetTemplateData<QingGongConfigData>().GetDataByID(id);
        if (null == dataByID)
        {
            // Nothing is changed when the config is missing, so frameTimes keeps its previous
            // value.
            LogSystem.LogError(new object[] { "无轻功配置 " + id });
            return;
        }
        SetMode(mode);

        if(dataByID.IsSpec == 1)
        {
            // Special configs read 6 durations and others 4; TimeList must yield at least that
            // many parts for the loop below.
            frameTimes = new float[6];
        }
        else
        {
            frameTimes = new float[4];
        }

        string[] strs = UtilTools.FormatStringDot(dataByID.TimeList);

        for (int i = 0; i < frameTimes.Length; i++)
        {
            frameTimes[i] = float.Parse(strs[i]);
        }
        Vector3 startPos = UtilTools.ParseVector3(dataByID.StartPos);
        Vector3 endPos = UtilTools.ParseVector3(dataByID.EndPos);
        // The role faces the same direction it will later be pushed along by ForceChangeMoveDir.
        Vector3 lookatDir = MathUtils.ComputerDirection(endPos, startPos);
        ObjectManager.mRole.mDynamicUnit.rotation = Quaternion.LookRotation(lookatDir);

        movedir = MathUtils.ComputerDirection(endPos, startPos);

        isSpec = dataByID.IsSpec == 1;
        isAuto = dataByID.IsAuto == 1;
    }

    private Action completeCallback;
    private QinggongStage curQinggongStage;
    public void Showtime( Action _completeCallback = null)
    {
        if (null == frameTimes)
            return;

        ObjectManager.mRole.isQinggongShowtime = true;

        isFinish = false;

        curQinggongStage = QinggongStage.Normal;
        completeCallback = _completeCallback;
        index = 0;

        // Example: a special config with 6 durations starts at stage 5 and walks stages 6 to 10.
        offsetValue = isSpec ? 5 : 1;

        if (isAuto)
        {
            GotoNextStage((QinggongStage)(index + offsetValue));
        }
        else
        {
            ObjectManager.mRole.ForceStopQinggong();
            if (null != CanChangeStageCallback)
            {
                CanChangeStageCallback((QinggongStage)(index + offsetValue));
            }
        }
        // The bottom-right elements are hidden only in auto mode, but finishing shows them in
        // every mode.
        if (isAuto)
        {
            PlayerMainPanel panel = ObjectManager.mRole.mPlayerMainPanel;
            if (null != panel)
            {
                panel.ShowRightBottomElem(false);
            }
        }
        UIManager.SetJoyStickState(false);
    }

    public void GotoNextStage(QinggongStage stage)
    {
        // Repeated requests for the current stage are ignored, as are any requests after finishing
        // or before data is set.
        if (null == frameTimes || isFinish || stage == curQinggongStage)
            return;

        curQinggongStage = stage;

        // A duration of -1 ends the sequence early at that stage.
        if (index >= frameTimes.Length || frameTimes[index] == -1)
        {
            isFinish = true;

            YMoveControl yMove = ObjectManager.mRole.mDynamicUnit.yMoveControl;
            if (null != yMove)
            {
                yMove.StopMineFixedUpdate();
            }

            Instance.Get<SkillControl>().PressSkill("10110a");

            // With the default mode None, finishing runs no mode-specific step.
            switch (curMode)
            {
                case QingGongMode.LingXiDao:
                    ObjectManager.mRole.ShowChangeGroupEff(true, true);
                    FindRoadTool.FindRoadAfterTeleport();
                    break;
                case QingGongMode.Guide:
                    break;
            }

            PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (null != panel)
            {
                panel.ShowRightBottomElem(true);
            }
            UIManager.SetJoyStickState(true);
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.isQinggongShowtime = false;
            }

            if (null != completeCallback)
            {
                completeCallback();
                // Cleared after the call so the callback cannot run twice for one Showtime.
                completeCallback = null;
            }
        }
        else
        {
            ObjectManager.mRole.ForceChangeMoveDir(movedir);
            // Stored as an absolute fixed time; for example, a duration of 0.8 at fixedTime 10
            // fires at 10.8.
            triggerTime = frameTimes[index] + Time.fixedTime;
            isUpdate = true;
            // CastQinggong gets true only for the Sprint stage.
            ObjectManager.mRole.CastQinggong(stage == QinggongStage.Sprint);
        }
    }

    public void Clear()
    {
        // Unregisters this component from Instance; frameTimes is set to null at the end, so
        // Showtime and GotoNextStage return early until data is set again.
        Instance.Clean<QinggongShowControl>();

        if (null != CanChangeStageCallback)
        {
            CanChangeStageCallback = null;
        }

        ObjectManager.mRole.isQinggongShowtime = false;
        YMoveControl yMove = ObjectManager.mRole.mDynamicUnit.yMoveControl;
        if (null != yMove)
        {
            yMove.StopMineFixedUpdate();
        }

        frameTimes = null;
    }

    private QingGongMode curMode = QingGongMode.None;
    public void SetMode(QingGongMode mode)
    {
        curMode = mode;
    }

    public enum QingGongMode
    {
        LingXiDao,
        Guide,
        None
    }

    public delegate void CanChangeStage(QinggongStage stage);
}
