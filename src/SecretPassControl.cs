/*
 * Runs the client side of a multi-stage secret-area level. SetInfo loads the level template for a
 * scene, starts Update's polling, and binds the role's Action and FightState props and the object
 * add/remove event. Each legal Action value picks a sub-pass from the template's Pass list,
 * reloads its circles, and resets the trigger steps, doors and guide arrow. Update tests the
 * role's ground position against the door, story and arrow circles, which advance cutscenes and
 * the arrow target. Boss arrival and death start cutscenes and hang-up timers, DestoryInfo undoes
 * the bindings and doors, and SecretPassJITData parses the template strings into circles and
 * positions.
 */
using logproto;
using SG;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galletro.Client.Core;

/// <summary>
/// 密域关卡管理脚本
/// </summary>
public class SecretPassControl : MonoBehaviour
{
    /// <summary>
    /// Captured in SetInfo; the hit tests read its Position without a null check, so they depend on
    /// SetInfo having run first.
    /// </summary>
    private CRoleObject mRole;
    /// <summary>
    /// 密域关卡信息
    /// </summary>
    private SecretPassJITData mSecretData;

    /// <summary>
    /// One timer key shared by the initial hang-up delay, StartCGPrepare, StopCG and DestoryInfo,
    /// so any of them can replace or cancel the pending hang-up timer by name.
    /// </summary>
    private readonly string HANGUPMANAGERPASSCONTROL = "HangUpManager_PassControl";
    /// <summary>
    /// 逻辑开始
    /// </summary>
    private bool mbStart;
    /// <summary>
    /// 是否判断碰撞
    /// </summary>
    private bool mbHitTest;
    /// <summary>
    /// 子关卡信息
    /// </summary>
    private SecretPassJITData mSecretPassData;
    /// <summary>
    /// 特效引用
    /// </summary>
    private GameObject[] EffectList = null;

    /// <summary>
    /// Collision units in slots parallel to EffectList, one per Pass entry; slot 0 is never filled
    /// because CloseDoor and OpenDoor return on index 0.
    /// </summary>
    private DynamicUnit[] DynamicList;
    /// <summary>
    /// 角色状态（-1无状态，0,1,2,3...）
    /// </summary>
    private int miRoleState = -1;

    /// <summary>
    /// Counts frames only while mbStart is set; the three hit tests run when it is a multiple of 3.
    /// </summary>
    private int     miDegreeCount = 0;
    /// <summary>
    /// Buffer passed to GetCGList and replaced by its result on each PlayCG.
    /// </summary>
    private List<TplCG> cgList   = new List<TplCG>();
    /// <summary>
    /// World target of the guide arrow: x and z from the current arrow circle, y sampled from
    /// terrain; Vector3.zero means DisplayArrow has no target to point at.
    /// </summary>
    private Vector3 curArrowPos           = Vector3.zero;
    /// <summary>
    /// Index into mSecretPassData.cgCricle of the next story circle to test.
    /// </summary>
    private short   curCGTriggerStep      = 0;
    /// <summary>
    /// Index into mSecretPassData.arrowCricle of the circle the arrow points at.
    /// </summary>
    private short   curArrowriggerStep    = 0;
    private GameObject showRect;
    public bool mShowDrawRect;
    private bool bBossCGPlay = false;
    Vector3 tempVec3 = Vector3.zero;
    /// <summary>
    /// True until the first sub-pass is applied; that first time the steps are seeded from the
    /// nearest circles instead of reset to zero.
    /// </summary>
    private bool bFristSetRoleState = true;

    /// <summary>
    /// SetInfo clears both flags and SetRoleState sets them once a sub-pass loads; each is cleared
    /// again when its list of circles is used up.
    /// </summary>
    bool bHitCGTest = true;
    bool bHitArrowTest = true;

    /// <summary>
    /// Real time of the last accepted convoy location, used to accept at most one update per
    /// second.
    /// </summary>
    private float sampleTime;
    /// <summary>
    /// Set in SetInfo for GuardSecret scenes or scenes named in config; while set,
    /// GetSecretCurrentPosition returns convoyLocation.
    /// </summary>
    private bool needGuard;
    /// <summary>
    /// Start value for the nearest-circle search; a circle farther than this from the role is never
    /// chosen.
    /// </summary>
    private float maxDis = 99999;
    private Vector3 convoyLocation = Vector3.zero;
    /// <summary>
    /// Set once the boss-death cutscene starts; StopCG then requests the secret area to end.
    /// </summary>
    public bool playBossDeadCG = false;
    /// <summary>
    /// Set when PlayCG starts a story cutscene; StopCG clears it.
    /// </summary>
    public bool playCG = false;

    /// <summary>
    /// Nothing runs until SetInfo sets mbStart. The arrow refresh uses Time.frameCount, not
    /// miDegreeCount, so it fires on every 15th engine frame regardless of when polling began.
    /// </summary>
    void Update()
    {
        if (!mbStart)return;
        miDegreeCount++;
        //如果没碰到门，每3帧判断碰撞一次
        if (mbHitTest && miDegreeCount%3==0)
        {
            HitDoorTest();
        }

        //如果没碰撞到剧情点，每3帧判断碰撞
        if (bHitCGTest && miDegreeCount % 3 == 0)
        {
            HitPartCGTest();
        }

        if (bHitArrowTest && miDegreeCount % 3 == 0)
        {
            HitPartArrowTest();
        }

        if (Time.frameCount % 15 == 0)
        {
            DisplayArrow();
        }
    }

    /// <summary>
    /// Init and Destory have empty bodies, so calling them does nothing and completeCallback is not
    /// invoked.
    /// </summary>
    public static void Init(System.Action completeCallback)
    {
    }

    public static void Destory()
    {
    }

    /// <summary>
    /// Builds a new JIT object on each call, reparsing the template strings; returns null when no
    /// SecretPassTpl exists for the ID, which callers test for.
    /// </summary>
    public static SecretPassJITData GetSecretPassInfo(string strID)
    {
        SecretPassTpl data = TemplateManager.GetTemplateData<SecretPassData>().GetTemplate(strID);
        if (data != null)
        {
            return new SecretPassJITData(strID);
        }
        return null;
    }

    /// <summary>
    /// 获取密域当前坐标（经过前一个关卡的重定向）
    /// </summary>
    public Vector3 GetSecretCurrentPosition()
    {
        // Answers in order: in guard mode the last sampled convoy position wins; with no role,
        // zero; with no level template for the scene, Config.Vector3NULL.
        if (needGuard)
        {
            return convoyLocation;
        }
        var role = ObjectManager.mRole;
        if (role == null)
        {
            return Vector3.zero;
        }

        var secretPassData = GetSecretPassInfo(GameSceneManager.sceneID.ToString());
        if (secretPassData == null)
        {
            return Config.Vector3NULL;
        }

        // Action is 1-based: Action 2 checks and loads Pass[1]. A failed query skips the branch
        // through short-circuit and gives Config.Vector3NULL. When the sub-pass exists, the answer
        // is this script's own curArrowPos; the loaded data only serves as an existence check.
        int roleState = -2;
        if (role.mDataObject.QueryPropInt("Action", ref roleState) && IsLegality(secretPassData.GetTemplateTpl().Pass, roleState - 1 ))
        {
            secretPassData = GetSecretPassInfo(secretPassData.GetTemplateTpl().Pass[roleState - 1]);

            if (secretPassData != null)
            {
                return curArrowPos;
            }
        }
        return Config.Vector3NULL;
    }

    public void SetInfo(string strSceneID)
    {
        // The body runs only when both the template and the role exist; otherwise mbStart and the
        // bindings are left as they were.
        mSecretData = GetSecretPassInfo(strSceneID);
        if (mSecretData != null && ObjectManager.mRole != null)
        {
            SceneMode mode = GameSceneManager.GetSceneMode();
            string str_scene = GameConfigManager.GetStrVal("NeedGuardSecretScene");
            // The config value is a comma-separated list of scene IDs compared as whole strings
            // after a plain split.
            string[] scene_arr = str_scene.Split(',');
            if (mode == SceneMode.GuardSecret || scene_arr.Contains(strSceneID))
            {
                ObjectManager.mRole.RegistOnSecretLocation(OnGuradSecetLocation);
                needGuard = true;
            }

            // Both arrays are sized to the Pass count so door slot i matches sub-pass i.
            EffectList = new GameObject[mSecretData.GetTemplateTpl().Pass.Length];
            DynamicList = new DynamicUnit[mSecretData.GetTemplateTpl().Pass.Length];
            mbStart = true;
            // All three tests stay off until SetRoleState loads a legal sub-pass.
            mbHitTest = false;
            bHitCGTest = false;
            bHitArrowTest = false;

            playBossDeadCG = false;
            bFristSetRoleState = true;
            mRole = ObjectManager.mRole;

            // DestoryInfo unbinds these same prop names and handlers and removes AddGo, so the
            // pairs must stay in step.
            BindPropManager.BindProp(mRole, "Action", SetRoleState, true);
            BindPropManager.BindProp(mRole, "FightState", SetFightState, true);
            ObjectManager.ObjAddOrRemoveChange.AppendCalls(AddGo);

            // Preloads the first sub-pass so the CGQue check below has data; Pass must have at
            // least one entry here.
            this.mSecretPassData = GetSecretPassInfo(mSecretData.GetTemplateTpl().Pass[0]);

            // A first sub-pass with no story queue (CGQue 0) gets auto hang-up one second later
            // under the shared timer key.
            if (mSecretData != null && mSecretPassData != null && mSecretPassData.GetTemplateTpl().CGQue == 0)
            {
                TimerManager.AddDelayTimer(HANGUPMANAGERPASSCONTROL, 1f, AutoHangUp);
            }
        }
    }

    private void OnGuradSecetLocation(params object[] args)
    {
        // Expects exactly one argument, cast to Vector3.
        if (args.Length != 1)
        {
            return;
        }
        // sampleTime starts at 0, so the first call after one second of real time is accepted;
        // later positions are kept at most once per second and those in between are dropped.
        if (Time.realtimeSinceStartup - sampleTime > 1.0f)
        {
            sampleTime = Time.realtimeSinceStartup;
            convoyLocation = (Vector3)args[0];
        }
    }

    private void SetRoleState(IGameSceneObject sceneObject)
    {
        // Converts the 1-based Action value to a Pass index: Action 1 gives sub-pass 0.
        int roleState = -1;
        if (ObjectManager.mRole.mDataObject.QueryPropInt("Action", ref roleState))
        {
            roleState = roleState - 1;
            if (IsLegality(mSecretData.GetTemplateTpl().Pass, roleState))
            {
                //roleState 0第一个角色状态 1第二个角色角色状态
                if (roleState != miRoleState)
                {
                    miRoleState = roleState;

                    this.mSecretPassData = GetSecretPassInfo(mSecretData.GetTemplateTpl().Pass[miRoleState]);

                    if (mSecretPassData != null)
                    {
                        mbHitTest = true;
                        bHitCGTest = true;
                        bHitArrowTest = true;
                        // Only the first sub-pass resumes from the circles nearest the role; later
                        // changes restart both step lists at 0.
                        if (bFristSetRoleState)
                        {
                            CheckRolePostion();
                            bFristSetRoleState = false;
                        }
                        else
                        {
                            curCGTriggerStep = 0;
                            curArrowriggerStep = 0;
                        }

                        // Recomputed after the steps are set so the arrow matches the new
                        // sub-pass.
                        curArrowPos = CalculateArrowPos(mSecretPassData, curArrowriggerStep);
                        // With mbHitTest true this closes the next door and opens the current one:
                        // state 1 closes Pass[2]'s door and opens Pass[1]'s.
                        SetDoor(mSecretData, miRoleState, mbHitTest);
                        DisplayDirArrow();

                        if (!string.IsNullOrEmpty(mSecretPassData.GetTemplateTpl().SecretGuideID))
                        {
                            ShowSecretGuide(mSecretPassData.GetTemplateTpl().SecretGuideID);
                        }
                    }
                }
            }
            else if (roleState == mSecretData.GetTemplateTpl().Pass.Length)
            {
                for (int i = 1; i < mSecretData.GetTemplateTpl().Pass.Length; i++)
                {
                    OpenDoor(mSecretData, i);
                }
            }
        }
    }

    private void SetFightState(IGameSceneObject obj)
    {
        // FightState 1 hides the arrow; any other value, including the 0 left by a failed query,
        // shows it.
        int fight_state = 0;
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.mDataObject.QueryPropInt("FightState", ref fight_state);

            if (fight_state == 1)
            {
                HideDirArrow();
            }
            else
            {
                DisplayDirArrow();
            }
        }
    }

    // 自动挂机
    private void AutoHangUp(params object[] args)
    {
        // Declared with params so it fits timer callbacks and direct calls with no arguments.
        HangUpManager.SetHangUp();
    }

    private void ShowSecretGuide(string textID)
    {
        // The main panel only gates the tip; the tip itself goes through TaskTipPanel.
        var tmpMainPanel = ObjectManager.mRole.mPlayerMainPanel;

        //比较重要，走提示系统
        if (tmpMainPanel != null)
        {
            TaskTipPanel.ShowTaskTip(textID, null, true, 0f);
        }
    }

    #region //碰撞测试

    /// <summary>
    /// 判断是否碰到门
    /// </summary>
    private void HitDoorTest()
    {
        if (mSecretPassData==null)
        {
            return;
        }
        // The role's world x and z go into the Vector2's x and y to match the template circles,
        // which lie on the ground plane.
        Vector2 rolePos = Vector2.zero;
        rolePos.x = mRole.Position.x;
        rolePos.y = mRole.Position.z;
        // Fires only when oriMoveToPos is set; clearing mbHitTest makes MoveToPos run once until
        // SetRoleState enables the test again.
        if (ShapeCollision.CheckPointInCricle(rolePos, mSecretPassData.doorCricle) && !string.IsNullOrEmpty(mSecretPassData.GetTemplateTpl().oriMoveToPos))
        {
            mbHitTest = false;
            MoveToPos();
        }
    }

    private void HitPartCGTest()
    {
        if (mSecretPassData == null || mSecretPassData.cgCricle == null)
        {
            return;
        }
        Vector2 rolePos = Vector2.zero;
        rolePos.x = mRole.Position.x;
        rolePos.y = mRole.Position.z;

        // Only the current step's circle is tested, so story circles must be entered in order;
        // PlayCG runs before the increment so it uses the index of the circle just entered.
        if (ShapeCollision.CheckPointInCricle(rolePos, mSecretPassData.cgCricle[curCGTriggerStep]))
        {
            PlayCG();

            curCGTriggerStep++;
            // With 2 circles: entering circle 0 makes the step 1, entering circle 1 makes it 2,
            // and 2 + 1 > 2 turns the test off.
            if (curCGTriggerStep + 1 > mSecretPassData.cgCricle.Length)
            {
                bHitCGTest = false;
            }
        }
    }

    private void HitPartArrowTest()
    {
        if (mSecretPassData == null || mSecretPassData.arrowCricle == null)
        {
            return;
        }
        Vector2 rolePos = Vector2.zero;
        rolePos.x = mRole.Position.x;
        rolePos.y = mRole.Position.z;

        // The step advances only below the last index: with 3 circles it goes 0, 1, 2 and then
        // stays, keeping the arrow on the final point.
        if (ShapeCollision.CheckPointInCricle(rolePos, mSecretPassData.arrowCricle[curArrowriggerStep]) && curArrowriggerStep < mSecretPassData.arrowCricle.Length - 1)
        {
            curArrowriggerStep++;
            curArrowPos = CalculateArrowPos(mSecretPassData, curArrowriggerStep);
        }
    }

    //寻找最近的判定点开始
    private void CheckRolePostion()
    {
        if(mRole == null)
        {
            HideDirArrow();
            return;
        }
        if (mSecretPassData == null || mSecretPassData.arrowCricle == null)
        {
            return;
        }

        // The arrow step and the story step are each set to the point of their own list that is
        // nearest the player.
        float distant = maxDis;
        // Distances are measured on the x-z plane; the strict less-than keeps the lower index when
        // two circles are equally near.
        Vector2 test = new Vector2(mRole.Position.x, mRole.Position.z);
        for (int i = 0; i < mSecretPassData.arrowCricle.Length; i++)
        {
            if ((test - mSecretPassData.arrowCricle[i].pos).magnitude < distant)
            {
                distant = (test - mSecretPassData.arrowCricle[i].pos).magnitude;
                curArrowriggerStep = (short)i;
            }
        }

        // With no story circles only the arrow step is reseeded.
        if (mSecretPassData.cgCricle == null)
        {
            return;
        }

        distant = maxDis;
        for (int j = 0; j < mSecretPassData.cgCricle.Length; j++)
        {
            if ((test - mSecretPassData.cgCricle[j].pos).magnitude < distant)
            {
                distant = (test - mSecretPassData.cgCricle[j].pos).magnitude;
                curCGTriggerStep = (short)j;
            }
        }
    }

    #endregion

    private Vector3 CalculateArrowPos(SecretPassJITData data, int curStep)
    {
        if (data == null || data.arrowCricle == null)
        {
            return Vector3.zero;
        }
        // A step past the end is clamped to the last circle.
        if (data.arrowCricle.Length <= curStep)
        {
            curStep = data.arrowCricle.Length - 1;
        }
        Vector3 arrow_pos = Vector3.zero;
        // Height is sampled at truncated integer coordinates while the arrow keeps the exact ones:
        // a circle at (12.7, 5.3) samples (12, 5) and places the arrow at x 12.7, z 5.3.
        float height = GameSceneManager.scene.SampleHeight((int)data.arrowCricle[curStep].pos.x, (int)data.arrowCricle[curStep].pos.y, 0);
        arrow_pos = new Vector3(data.arrowCricle[curStep].pos.x, height, data.arrowCricle[curStep].pos.y);
        return arrow_pos;
    }

    /// <summary>
    /// Always closes door state+1; with hitTest it opens door state, otherwise it also closes door
    /// state unless state is 0. Out-of-range and zero indexes are ignored by CloseDoor and OpenDoor
    /// anyway.
    /// </summary>
    private void SetDoor(SecretPassJITData secretData, int state, bool hitTest)
    {
        CloseDoor(secretData, state + 1);
        if (hitTest)
        {
            OpenDoor(secretData, state);
        }
        else
        {
            if (state == 0)
            {
                return;
            }
            CloseDoor(secretData, state);
        }
    }

    /// <summary>
    /// 关闭下一扇门
    /// </summary>
    private void CloseDoor(SecretPassJITData secretData, int index)
    {
        if (!IsLegality(EffectList, index) || index == 0)
        {
            return;
        }
        // The sub-pass at this index supplies the door effect's scale, rotation, position and
        // collision grid.
        SecretPassJITData info = GetSecretPassInfo(secretData.GetTemplateTpl().Pass[index]);
        if (info == null)
        {
            return;
        }
        if (EffectList[index]==null)
        {
            // The effect loads asynchronously; the callback checks the slot again so a load that
            // finished earlier for the same slot is not duplicated.
            ResourceManagerEx.LoadRes(secretData.GetTemplateTpl().EffectPath, (args) =>
            {
                GameObject gen=args[0] as GameObject;
                if (gen!=null&& EffectList[index] == null)
                {
                    GameObject effect = CacheObjects.Instantiate(gen, Vector3.zero, Quaternion.identity) as GameObject;
                    
                    Vector3 tempSize = Vector3.zero;
                    // Only x takes the template scale; y and z stay 1, and the effect's height is
                    // sampled from the scene at its position.
                    tempSize.x = info.GetTemplateTpl().EffectXScale;
                    tempSize.y = 1;
                    tempSize.z = 1;
                    effect.transform.localScale = tempSize;
                    effect.transform.rotation = Quaternion.Euler(0, info.GetTemplateTpl().EffectYRot, 0);
                    Vector3 effectPos = info.effectPos;
                    effectPos.y = GameScene.mainScene.SampleHeight(info.effectPos, true);
                    effect.transform.position = effectPos;
                    EffectList[index] = effect;
                }
            },LoadedWeight.Low,TYPERES.ETE_PREFAB);
        }
        //关闭碰撞
        var tmpUnit = DynamicList[index];
        // 碰撞
        if (tmpUnit == null)
        {
            // Each slot gets its collision unit once, placed at the effect position; later calls
            // reuse it and only switch collision.
            tmpUnit = GameSceneManager.scene.CreateDynamicUnit(
                info.effectPos,
                ResourceDefine.OtherPath + "RoleRoot",
                0.2f,
                0,
                -1f);
            // The blocking cells come from the map collision entry named by the sub-pass template.
            tmpUnit.grids = TemplateUtilTools.ParseInts(MapCollisionManager.GetMapCollisionInfo(info.GetTemplateTpl().MapCollisionId).mapCollision);

            //碰撞数据存储
            DynamicList[index] = tmpUnit;
        }
        // Runs on every close, for new and reused units alike.
        tmpUnit.SetCustomCollision(true);
    }

    /// <summary>
    /// 开启下一扇门
    /// </summary>
    private void OpenDoor(SecretPassJITData secretData, int index)
    {
        if (!IsLegality(EffectList, index) || index == 0)
        {
            return;
        }

        SecretPassJITData info = GetSecretPassInfo(secretData.GetTemplateTpl().Pass[index]);
        if (info == null)
        {
            return;
        }
        // The effect is destroyed but the collision unit is kept with collision off, so a later
        // CloseDoor reuses it.
        if (EffectList[index]!=null)
        {
            DestroyUtils.GameDestory(EffectList[index]);
            EffectList[index] = null;
        }

        var tmpUnit = DynamicList[index];
        // 碰撞
        if (tmpUnit != null)
        {
            tmpUnit.SetCustomCollision(false);
        }
    }

    /// <summary>
    /// 展示箭头
    /// </summary>
    private void DisplayArrow()
    {
        // While the role follows a team leader, the arrow points at the leader's visual transform
        // if found by name and is hidden otherwise. Without following, it points at curArrowPos
        // when nonzero; that branch leaves visibility to DisplayDirArrow and HideDirArrow.
        if (mRole != null && CRoleObject.followState)
        {
            TeamMemeberRecordItem mTeamLeader = ObjectManager.mRole.teamMemberRecordData.GetTeamLeader();
            CGameObject mDestObj = ObjectManager.FindObjectByName(mTeamLeader.memName);
            if (mDestObj != null)
            {
                mRole.DisplayRoleArrow();
                mRole.SetRoleArrowTarget(mDestObj.mVisualTrans, DirectionArrowForWorld.ArrowDirType.WithDirY);
            }
            else
            {
                mRole.HideRoleArrow();
            }
        }
        else if (mRole != null && mSecretPassData != null && curArrowPos != Vector3.zero)
        {
            mRole.SetRoleArrowTarget(curArrowPos, DirectionArrowForWorld.ArrowDirType.WithDirY);
        }
    }

    /// <summary>
    /// 隐藏箭头
    /// </summary>
    private void HideDirArrow()
    {
        if (mRole != null)
        {
            mRole.HideRoleArrow();
        }
    }

    private void DisplayDirArrow()
    {
        if (mRole != null)
        {
            mRole.DisplayRoleArrow();
        }
    }

    private void PlayCG()
    {
        if (mSecretPassData == null)
        {
            return;
        }
        int cg_que = mSecretPassData.GetTemplateTpl().CGQue;
        // The CG list comes from the sub-pass's CGQue and is indexed by the story step, so the nth
        // story circle plays the nth cutscene of the queue.
        cgList = TemplateManager.GetTemplateData<CGData>().GetCGList(cg_que, cgList);
        if (cgList != null && cgList.Count > 0 && cgList[curCGTriggerStep] != null)
        {
            // Hang-up pause, timer, monster delay and playCG all happen before the scene-CG rule
            // below, even when that rule returns without starting the cutscene.
            StartCGPrepare(mSecretPassData.GetTemplateTpl().CGDelay);
            playCG = true;
            // When the scene's configured CG is this one: a looping one is never started here, and
            // a non-looping one starts only once the role's sceneCgData has a key for the scene.
            if (TemplateManager.GetTemplateData<SceneCGData>().HasTemplate(GameSceneManager.sceneID))
            {
                var data = TemplateManager.GetTemplateData<SceneCGData>().GetTemplate(GameSceneManager.sceneID);
                if (data.CG == cgList[curCGTriggerStep].ID)
                {
                    if (data.IsLoop == (byte) SCENE_CG.SCR_NOT_LOOP_CG &&
                        !ObjectManager.mRole.sceneCgData.HasKey(GameSceneManager.sceneID)) return;
                    else if (data.IsLoop == (byte) SCENE_CG.SCR_IS_LOOP_CG) return;
                }
            }
            Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.Single, cgList[curCGTriggerStep]);
        }
    }

    public void StopCG()
    {
        // Story and boss cutscenes are each skipped, resume hang-up at once and cancel the pending
        // timer; the boss-death case only asks for the area to end and leaves its flag set.
        if(playCG)
        {
            MessageHandler.OnLogicRequestSkipCG();
            playCG = false;
            AutoHangUp();
            TimerManager.Destroy(HANGUPMANAGERPASSCONTROL);
        }
        if (bBossCGPlay)
        {
            MessageHandler.OnLogicRequestSkipCG();
            bBossCGPlay = false;
            AutoHangUp();
            TimerManager.Destroy(HANGUPMANAGERPASSCONTROL);
        }
        if(playBossDeadCG)
        {
            MessageHandler.OnLogicRequestSecretEndNow();
        }
    }

    private void MoveToPos()
    {
        // A zero moveToPos means no automatic move.
        if (mSecretPassData.GetTemplateTpl().moveToPos!=Vector3.zero)
        {
            ObjectManager.mRole.mDynamicUnit.MoveToPosByPos(mSecretPassData.GetTemplateTpl().moveToPos);
        }
    }

    private void AddGo(params object[] argc)
    {
        // argc[0] is the object and argc[1] a bool telling whether it was added or removed;
        // non-NPC objects are ignored.
        CNpcObject pCNpcObject = argc[0] as CNpcObject;
        if (pCNpcObject == null)
        {
            return;
        }
        bool isAdd = (bool)argc[1];
        if (isAdd)
        {
            // NPC types 3 and 8 are handled as bosses: BossCG plays only when no story or boss
            // cutscene flag is set, and the Dead binding and boss music are applied on every add.
            if (pCNpcObject.mNpcInfo.NpcType == 3 || pCNpcObject.mNpcInfo.NpcType == 8)
            {
                TplCG data = TemplateManager.GetTemplateData<CGData>().GetTemplate(mSecretData.GetTemplateTpl().BossCG);
                if (data != null && !bBossCGPlay && !playCG)
                {
                    StartCGPrepare(mSecretData.GetTemplateTpl().CGDelay);
                    bBossCGPlay = true;
                    Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.Single, data);
                }
                BindPropManager.BindProp(pCNpcObject, "Dead", BossDeadCallBack, true);
                Instance.Get<SoundControl>().PlayMusicBg("Secret_Boss");
            }
        }
        else
        {
            if (pCNpcObject.mNpcInfo.NpcType == 3 || pCNpcObject.mNpcInfo.NpcType == 8)
            {
                BindPropManager.UnBindProp(pCNpcObject, "Dead", BossDeadCallBack);
            }
        }
    }

    private void StartCGPrepare(int timeDelay)
    {
        HangUpManager.CloseHangup();
        // timeDelay is in milliseconds and the timer in whole seconds, rounded up: 2500 becomes 3
        // seconds, while the monster delay gets the raw 2500.
        TimerManager.AddDelayTimer(HANGUPMANAGERPASSCONTROL, Mathf.CeilToInt(timeDelay / 1000.0f), AutoHangUp);
        MessageHandler.OnLogicRequestDelayMonster(timeDelay);
    }

    private static bool IsLegality(object[] arr, int index)
    {
        // True only for a non-null array with 0 <= index < Length; reference-type arrays such as
        // EffectList pass as object[] through array covariance.
        if (arr != null && arr.Length > index && index >= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 绘制校检区域
    /// </summary>
    private void DrawRect()
    {
        // Shows the current story circle as a sphere scaled to the radius on x and z and flattened
        // to 0.1; the sphere is created once and reused, and a zero radius leaves it where it was.
        if (mSecretPassData == null)
        {
            return;
        }
        if (showRect == null)
        {
            showRect = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        }
        if (curCGTriggerStep + 1 > mSecretPassData.cgCricle.Length)
        {
            return;
        }
        Cricle2D rect = mSecretPassData.cgCricle[curCGTriggerStep];
        if (rect.radius != 0f)
        {
            tempVec3.x = rect.pos.x;
            tempVec3.z = rect.pos.y;
            tempVec3.y = GameScene.mainScene.SampleHeight(tempVec3, true);
            showRect.transform.position = tempVec3;
            showRect.transform.localScale = new Vector3(rect.radius, 0.1f, rect.radius);
        }
    }

    private float Angle(Vector2 vec)
    {
        // Unsigned angle from the x axis, from 0 to 180 degrees.
        return Vector2.Angle(Vector2.right, vec);
    }

    private Vector3 RotationVec(Vector3 _pos, float angle, Rectangle2D _rect)
    {
        // Reads ObjectManager.mRole into a local that hides the field.
        CRoleObject mRole = ObjectManager.mRole;
        if (mRole == null)
        {
            return Vector3.zero;
        }
        Vector3 roleVec = mRole.Position;
        // Places a point at distance _pos.magnitude from the rectangle's center at the given angle
        // on the ground plane: angle 90, magnitude 2 and center (5, 5) give about x 5, z 7, at
        // role height + 1.
        float posX = Mathf.Cos(angle * Mathf.Deg2Rad) * _pos.magnitude + _rect.pos.x;
        float posY = Mathf.Sin(angle * Mathf.Deg2Rad) * _pos.magnitude + _rect.pos.y;

        Vector3 newPos = Vector3.zero;
        newPos.x = posX;
        newPos.y = roleVec.y + 1f;
        newPos.z = posY;
        return newPos;
    }

    public void DestoryInfo()
    {
        // Reverses SetInfo: unbinds by the same names and handlers, destroys door effects, removes
        // collision units only while a scene exists, drops the convoy callback and cancels the
        // shared timer.
        BindPropManager.UnBindProp(ObjectManager.mRole, "Action", SetRoleState);
        BindPropManager.UnBindProp(ObjectManager.mRole, "FightState", SetFightState);
        ObjectManager.ObjAddOrRemoveChange.RemoveCalls(AddGo);
        HideDirArrow();

        if (EffectList != null)
        {
            for (int i = 0; i < EffectList.Length; i++)
            {
                if (EffectList[i] != null)
                {
                    DestroyUtils.GameDestory(EffectList[i]);
                    EffectList[i] = null;
                }
            }
        }

        if (DynamicList != null && GameSceneManager.scene != null)
        {
            for (int i = 0; i < DynamicList.Length; i++)
            {
                if (DynamicList[i] != null)
                {
                    GameSceneManager.scene.RemoveDynamicUnit(DynamicList[i], true, false);
                    DynamicList[i] = null;
                }
            }
        }
        SceneMode mode = GameSceneManager.GetSceneMode();
        // Either condition unregisters, covering GuardSecret scenes and scenes listed in config.
        if (mode == SceneMode.GuardSecret || needGuard)
        {
            ObjectManager.mRole.UnRegistOnSecretLocation(OnGuradSecetLocation);
        }
        needGuard = false;
        TimerManager.Destroy(HANGUPMANAGERPASSCONTROL);
    }

    private class NpcTalkTime
    {
        /// <summary>
        /// Pairs an ID with a time value.
        /// </summary>
        public string strID;
        public float mTime;

        public NpcTalkTime(string id, float time)
        {
            strID = id;
            mTime = time;
        }
    }

    private void BossHpCallBack(IGameSceneObject sceneObj)
    {

    }

    private void BossDeadCallBack(IGameSceneObject sceneObj)
    {
        int dead = 0;
        // Acts only when Dead reads 1.
        sceneObj.QueryPropInt("Dead", ref dead);
        if(dead == 1)
        {
            HangUpManager.CloseHangup();
            // Slows the game to a fifth of normal speed with a camera zoom, then after 1.2
            // restores normal speed and plays BossDeadCG if the template has it. The timer name
            // carries the object ID so separate bosses get separate timers.
            Time.timeScale = 0.2f;
            PlayEffectContorl.AutoZoomInAndZoomOutCamera(0.3f, 0.2f, 0.5f, -18, 0);
            TimerManager.AddDelayTimer("TimeScaleDelay" + sceneObj.GetObjId(), 1.2f, (args) =>
            {
                Time.timeScale = 1;
                if (TemplateManager.GetTemplateData<CGData>().HasTemplate(mSecretData.GetTemplateTpl().BossDeadCG))
                {
                    TplCG data = TemplateManager.GetTemplateData<CGData>().GetTemplate(mSecretData.GetTemplateTpl().BossDeadCG);
                    if (data != null)
                    {
                        Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.Single, data);
                        playBossDeadCG = true;
                    }
                }
            });
        }
    }
}

/// <summary>
/// 密域关卡数据
/// </summary>
public class SecretPassJITData
{
    /// <summary>
    /// 关卡ID
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// 剧情点区域
    /// </summary>
    public Cricle2D[] cgCricle;
    /// <summary>
    /// 导航点区域
    /// </summary>
    public Cricle2D[] arrowCricle;
    /// <summary>
    /// World position of the door effect and its collision unit; stays zero when oriEffectPos is
    /// empty.
    /// </summary>
    public Vector3 effectPos;
    /// <summary>
    /// Left at its default when DoorRectPos is empty.
    /// </summary>
    public Cricle2D doorCricle;

    public SecretPassJITData(string id)
    {
        this.id = id;
        // The template must exist, since it is dereferenced at once; GetSecretPassInfo checks this
        // before constructing.
        SecretPassTpl data = GetTemplateTpl();
        if (!string.IsNullOrEmpty(data.CGRectPos) && !string.IsNullOrEmpty(data.CGRectSize))
        {
            // Positions and sizes are parallel ';'-separated lists, paired by index: positions
            // "a;b" with sizes "c;d" give two circles, a with c and b with d. The size list needs
            // at least as many entries as the position list.
            string[] cgRect = data.CGRectPos.Split(';');
            string[] cgSize = data.CGRectSize.Split(';');
            this.cgCricle = new Cricle2D[cgRect.Length];
            for (int i = 0; i < cgRect.Length; i++)
            {
                this.cgCricle[i] = UtilTools.ParseCricle(cgRect[i], cgSize[i]);
            }
        }
        if (!string.IsNullOrEmpty(data.ArrowGuide) && !string.IsNullOrEmpty(data.ArrowRectSize))
        {
            string[] arrowRect = data.ArrowGuide.Split(';');
            string[] arrowSize = data.ArrowRectSize.Split(';');
            this.arrowCricle = new Cricle2D[arrowRect.Length];
            for (int i = 0; i < arrowRect.Length; i++)
            {
                this.arrowCricle[i] = UtilTools.ParseCricle(arrowRect[i], arrowSize[i]);
            }
        }
        if (!string.IsNullOrEmpty(data.oriEffectPos))
        {
            effectPos = UtilTools.ParseVector3(data.oriEffectPos);
        }
        if (!string.IsNullOrEmpty(data.DoorRectPos))
        {
            // Only the position string is checked; the size string is passed as it is.
            doorCricle = UtilTools.ParseCricle(data.DoorRectPos, data.DoorRectSize);
        }
    }

    public SecretPassTpl GetTemplateTpl()
    {
        // Looks the template up by id on every call; returns null when the template table is
        // missing.
        SecretPassData data = TemplateManager.GetTemplateData<SecretPassData>();
        if (data != null)
        {
            return data.GetTemplate(id);
        }
        return null;
    }
}
