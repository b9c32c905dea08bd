/*
 * Static helpers that spawn and tidy special scene objects: statue models built from packed
 * VarList records, and the function NPCs or level doors of a scene. AddForceVisualObj reads each
 * record, loads and combines a role model, restyles it with a statue shader, places it through the
 * scene and stores it in woshipNpcModelDic, while effect objects arrive in effectList through
 * EffectCallBack. RefreshWorshipNpc destroys those models and effects. GenerateCurrentSceneDoor
 * fills taskNpcDic, ChangeTaskNpcLayer moves those units between layers, and RecycleNpcObj empties
 * the dictionary.
 */
using System.Collections.Generic;
using Galletro.Client.Core.Util;
using Galletro.Client.Common.Template;
using Galletro.Client.Module.Player;
using Galletro.Client.Module.Resource;
using Galletro.Client.Module.Skill.Common;
using Galletro.Client.Utils;
using Galletro.Client.Module.Map;
using DG.Tweening;
using UnityEngine;
using System;
using DataTable;

public class SpecialCullingManager
{
    /// <summary>
    /// Keyed by the role ObjectID string; a later record for the same role replaces the earlier
    /// entry.
    /// </summary>
    public static Dictionary<string, GameObject> woshipNpcModelDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Filled by EffectCallBack as statue effects are created; RefreshWorshipNpc destroys its
    /// entries.
    /// </summary>
    static List<GameObject> effectList = new List<GameObject>();


    /// <summary>
    /// 雕像特效添加
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="context"></param>
    public static void AddForceVisualObj(int nid, VarList args, object context)
    {
        WorshipNpcActionData actionData = TemplateManager.GetTemplateData<WorshipNpcActionData>();
        RoleInfoData roleData = TemplateManager.GetTemplateData<RoleInfoData>();
        VarList innerArgs = args.Clone();
        int param = 0;

        // The first value is the record count, and each record takes nine slots: an unread string,
        // role id, template id, weapon id, cloth id, x, y, z and orient. For a count of 2, record
        // one sits in slots 1–9 and record two in 10–18.
        for (int i = innerArgs.GetInt32(param++, 0), count = 0; count < i; ++count)
        {
            innerArgs.GetString(param++, string.Empty);
            ObjectID roleId = innerArgs.GetObject(param++, default(ObjectID));
            string roleTmplId = innerArgs.GetString(param++, string.Empty);
            string weaponId = innerArgs.GetString(param++, string.Empty);
            string clothId = innerArgs.GetString(param++, string.Empty);
            float x = innerArgs.GetFloat(param++, 0f);
            float y = innerArgs.GetFloat(param++, 0f);
            float z = innerArgs.GetFloat(param++, 0f);
            float orient = innerArgs.GetFloat(param++, 0f);
            // All nine slots are read before this check, so skipping a record keeps the following
            // records aligned.
            if (string.IsNullOrEmpty(roleTmplId))
                continue;
            RoleInfoTpl roleTpl = roleData.GetTemplate(roleTmplId);
            if (roleTpl == null)
            {
                LogSystem.LogError("雕像模型编号错误: " + roleTmplId + "雕像应该是老号。。。");
                continue;
            }

            // The action template key is Job and Sex joined by an underscore; for example, Job 3
            // and Sex 1 give "3_1".
            WorshipNpcAction worshipTpl = actionData.GetTemplate(roleTpl.Job + "_" + roleTpl.Sex);
            ModelLoader.AssembleRoleForUI convoyProsonerAssem = new ModelLoader.AssembleRoleForUI();
            convoyProsonerAssem.strModel = roleTmplId;
            convoyProsonerAssem.weaponId = weaponId;
            convoyProsonerAssem.clothId = clothId;
            convoyProsonerAssem.needCombine = true;
            convoyProsonerAssem.path = ResourceDefine.ObjectPath;
            convoyProsonerAssem.sex = (EnumSex)roleTpl.Sex;
            // Runs after the model is combined: if it has a CharacterCombineCustom, the first
            // material gets the statue shader fed with the body, hair and weapon textures. The
            // worship action then starts, and the effect is attached.
            convoyProsonerAssem.combineFinished = () =>
            {
                //set shader
                CharacterCombineCustom charCombine = convoyProsonerAssem.fbxObj.GetComponent<CharacterCombineCustom>();
                if (charCombine == null)
                    return;
                SkinnedMeshRenderer sRender = convoyProsonerAssem.fbxObj.GetComponent<SkinnedMeshRenderer>();
                if (sRender != null)
                {
                    Material mat = sRender.materials[0];
                    mat.shader = CookShaders.Find("Custom/CharacterCombineStatue");
                    mat.SetTexture("_MainTex", charCombine.bodyMat.mainTexture);
                    mat.SetTexture("_MainTex1", charCombine.hairMat.mainTexture);
                    mat.SetTexture("_MainTex2", charCombine.weaponMat.mainTexture);
                    mat.SetColor("_Color", new Color(1.0f, 0.627f, 0.0f, 1.0f));
                    mat.SetFloat("_Shininess", 0.04f);
                    mat.SetColor("_SpecColor", new Color(0.7f, 0.7f, 0.7f, 1.0f));
                    mat.SetFloat("_EnvTexMul", 1.15f);
                    mat.SetFloat("_MainTexMul", 1.01f);
                }
                Animator animator = convoyProsonerAssem.fbxObj.GetComponent<Animator>();
                if (animator != null)
                    animator.CrossFade(Animator.StringToHash(worshipTpl.Action), 0f, 0, worshipTpl.Time);
                Instance.Get<EffectControl>().PlayEffect("EModel_Worship04", convoyProsonerAssem.fbxObj.transform, EffectCallBack);
            };

            // Runs once loading finishes; it does nothing if no model object was produced.
            convoyProsonerAssem.callFunc = (convoyProsonerAssemble) =>
            {
                if (convoyProsonerAssem.fbxObj != null)
                {
                    // If the matching scene object exists, it is given the statue's HeadPoint so
                    // its head panel can attach above the statue.
                    CGameObject obj = ObjectManager.FindObject(roleId.ToString());
                    if (obj != null)
                    {
                        obj.headpoint = Extensions.FindChild(convoyProsonerAssem.fbxObj, "HeadPoint");
                        obj.mPlayerHeadPanel.AddInfo(obj);
                    }
                    // The model is stored before it is handed to the scene, so RefreshWorshipNpc
                    // can find and destroy it.
                    woshipNpcModelDic[roleId.ToString()] = convoyProsonerAssem.fbxObj;
                    convoyProsonerAssem.fbxObj.transform.localScale = Vector3.one * GameConfigManager.GetFloatVal("WorshipModelScale");
                    convoyProsonerAssem.fbxObj.transform.position = new Vector3(x, y, z);
                    // orient is in radians and is turned into a yaw in degrees; for example,
                    // 1.5708 gives about 90°.
                    convoyProsonerAssem.fbxObj.transform.eulerAngles = new Vector3(0, orient * Mathf.Rad2Deg, 0);
                    convoyProsonerAssem.fbxObj.SetLayerRecursively(GameLayer.Layer_Worship);
                    convoyProsonerAssem.fbxObj.transform.localEulerAngles = new Vector3(0, orient * Mathf.Rad2Deg, 0);
                    // ActiveWoshipNpcCallBack is passed so the scene can start the statue's idle
                    // pose.
                    GameSceneManager.scene.CreateSpecStaticUnit(new Vector3(x, y, z), convoyProsonerAssem.fbxObj, ActiveWoshipNpcCallBack);
                }
            };
            ModelLoader.LoadModelForUI(convoyProsonerAssem, false, true);
        }
    }

    /// <summary>
    /// Jumps, with no blend, to Action06 at normalized time 0.5 on layer 0.
    /// </summary>
    private static void ActiveWoshipNpcCallBack(GameObject obj)
    {
        Animator animator = obj.GetComponent<Animator>();
        if (animator != null)
            animator.CrossFade(Animator.StringToHash("Action06"), 0, 0, 0.5f);
    }

    private static void EffectCallBack(GameObject obj)
    {
        effectList.Add(obj);
    }



    /// <summary>
    /// Destroys every stored statue model, empties the dictionary and then destroys each recorded
    /// effect object that still exists.
    /// </summary>
    public static void RefreshWorshipNpc()
    {
        //assemble model destroy
        foreach (KeyValuePair<string, GameObject> p in woshipNpcModelDic)
        {
            if (p.Value != null)
            {
                DestroyUtils.GameDestory(p.Value, false);
            }
        }
        woshipNpcModelDic.Clear();

        //effect destroy
        for (int i = 0; i < effectList.Count; ++i)
        {
            if (effectList[i] != null)
            {
                EffectControl.DestroyEffect(effectList[i]);
            }
        }
    }
    #region 场景关卡门NPC相关
    /// <summary>
    /// Keyed by the NPC template id; regenerating the same id replaces its entry.
    /// </summary>
    public static Dictionary<string, GameObjectUnit> taskNpcDic = new Dictionary<string, GameObjectUnit>();

    /// <summary>
    /// 生成当前场景op
    /// </summary>
    /// <param name="sceneID"></param>
    public static void GenerateCurrentSceneDoor(int sceneID)
    {
        SceneFuncNpcData sceneFuncNpcData = TemplateManager.GetTemplateData<SceneFuncNpcData>();
        List<TplSceneFuncNpc> lsSceneFuncNpc = sceneFuncNpcData.GetSceneFuncNpcList(sceneID); 
        // A scene with no function NPC list produces nothing and leaves taskNpcDic unchanged.
        if (lsSceneFuncNpc == null) return;

        for (int i = 0; i < lsSceneFuncNpc.Count;i++)
        {
            TplSceneFuncNpc tpl = lsSceneFuncNpc[i];
            if (tpl != null)
            {
                GameObjectUnit gu = GameSceneManager.scene.CreateSpecStaticUnit(tpl);
                taskNpcDic[tpl.id] = gu;
            }
        }

    }
    /// <summary>
    /// 改变任务NPC或者关卡门的图层
    /// </summary>
    public static void ChangeTaskNpcLayer(bool isShow)
    {
        foreach (var pair in taskNpcDic)
        {
            // Entries whose unit or instance is gone are skipped rather than removed.
            if (pair.Value == null || pair.Value.ins == null)
            {
                continue;
            }

            // Hiding puts every instance on the Invisible layer. Showing uses the Dialogue layer
            // for the NPC currently shown as npc1 in an open TaskDialoguePanel, and the Monster
            // layer for all others.
            if (!isShow)
            {
                pair.Value.ins.SetLayerRecursively(GameLayer.Layer_Invisible);
            }
            else
            {
                if (UIManager.GetPanelScript<TaskDialoguePanel>() && UIManager.GetPanelScript<TaskDialoguePanel>().npc1 == pair.Value.ins)
                {
                    pair.Value.ins.SetLayerRecursively(GameLayer.Layer_Dialogue);
                }
                else
                {
                    pair.Value.ins.SetLayerRecursively(GameLayer.Layer_Monster);
                }
            }
        }
    }
    /// <summary>
    /// 回收NPC对象
    /// </summary>
    public static void RecycleNpcObj()
    {
        // Only the dictionary is emptied; the units themselves are not destroyed here.
        taskNpcDic.Clear();
    }
    #endregion

}
