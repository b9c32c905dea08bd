/*
 * Turns server skill messages into client visuals and sends the client's requests to the server.
 * Stage messages face the caster toward its target or ground point and then play the skill. Effect
 * messages start with a cast UID and an affected ObjectID, then go to per-effect handlers that
 * show names, HP bars and floating text, or queue hit data on the attacker's frame events so
 * numbers appear in time with the animation's hits. The static mCastSkillDic, filled by
 * AddCastSkillInfo, links effect UIDs back to the earlier cast; an unknown UID gives empty skill
 * ids or idents. The rest builds master-apprentice, sworn, treasure and task custom messages and
 * decodes replies into callbacks on ObjectManager.mRole. A submitted task id is held for three
 * seconds so repeat submissions can be detected.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using DataTableDefine;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class MessageHandler
{
    /// <summary>
    /// Turns the raw stage target type into the enum and passes args and the unread index to the
    /// matching handler, which reads its own fields from there. An unknown type is only logged, so
    /// the skill is not played.
    /// </summary>
    public static void StageResetDestHandle(VarList args, int index, int type, CastSkillInfo info)
    {
        MessageDefine.ESkillStageTargetType stageType = (MessageDefine.ESkillStageTargetType)type;

        switch (stageType)
        {
            case MessageDefine.ESkillStageTargetType.SKILL_STAGE_TARGET_TYPE_NONE:
                {
                    StageTargetNone(args, index, info);
                }
                break;
            case MessageDefine.ESkillStageTargetType.SKILL_STAGE_TARGET_TYPE_TARGET:
                {
                    StageTargetSingle(args, index, info);
                }
                break;
            case MessageDefine.ESkillStageTargetType.SKILL_STAGE_TARGET_TYPE_POSITION:
                {
                    StageTargetPosition(args, index, info);
                }
                break;
            default:
                LogSystem.Log(stageType, " no define type");
                break;
        }
    }

    /// <summary>
    /// Reads one float yaw, turns the caster found through info.StrIdent, and plays the skill with
    /// an empty target ident. If the caster or its dynamic unit is missing, the yaw is read but
    /// nothing happens.
    /// </summary>
    public static void StageTargetNone(VarList args, int index, CastSkillInfo info)
    {
        float rotationY = args.GetFloat(index++, 0f);

        string ident = info.StrIdent;
        string skillid = info.SkillID;

        CGameObject obj = ObjectManager.FindObject(ident);

        if (null != obj && null != obj.mDynamicUnit)
        {
            obj.mDynamicUnit.RotaionY(rotationY, true);

            CastSkill(obj, skillid, string.Empty);
        }
    }

    /// <summary>
    /// Reads the target ObjectID; a null id returns before any turning or casting. The skill is
    /// played with the target's ident string even when that target is not found locally, because
    /// only the turn needs the local object.
    /// </summary>
    public static void StageTargetSingle(VarList args, int index, CastSkillInfo info)
    {
        ObjectID targetID = args.GetObject(index++, ObjectID.zero);
        if (targetID.IsNull())
        {
            return;
        }

        string target = targetID.ToString();
        if (null != info)
        {
            CGameObject obj = ObjectManager.FindObject(info.StrIdent);
            if (obj != null && obj.mDynamicUnit != null)
            {
                // NPCs whose info sets bAttackDontRotation keep their facing; players and other
                // objects turn toward the target.
                bool rotation = true;
                if (obj is CNpcObject)
                {
                    CNpcObject npcobj = obj as CNpcObject;
                    if (npcobj != null && npcobj.mNpcInfo != null && npcobj.mNpcInfo.bAttackDontRotation)
                    {
                        rotation = false;
                    }
                }
                if (rotation)
                {
                    CGameObject target2 = ObjectManager.FindObject(target);
                    if (target2 != null && obj.mDynamicUnit != null)
                    {
                        // Keeps the current facing when caster and target are within 0.1 units on
                        // the ground plane, where a look direction would be close to undefined.
                        if (!MathUtils.Distance2DLessEqual(target2.Position, obj.Position, 0.1f))
                        {
                            float rotationY = obj.mDynamicUnit.LookAt(target2.Position);
                            obj.mDynamicUnit.RotaionY(rotationY, true);
                        }
                    }
                }
                CastSkill(obj, info.SkillID, target);
            }
        }
    }

    public static void StageTargetPosition(VarList args, int index, CastSkillInfo info)
    {
        // One 32-bit int holds two signed 16-bit coordinates, split by MathUtils.SplitShort into x
        // and y.
        uint xy = (uint)args.GetInt32(index++, 0);

        short x = 0;
        short y = 0;
        MathUtils.SplitShort(xy, ref x, ref y);

        float fx = x;
        float fy = y;
        // Coordinates arrive in tenths of a unit: a short of 253 becomes 25.3, so the range is
        // about -3276.8 to 3276.7.
        fx /= 10f;
        fy /= 10f;

        if (null != info)
        {
            // The second coordinate is the world z; y is filled from the ground below.
            Vector3 targetpos = Vector3.zero;
            targetpos.x = fx;
            targetpos.y = 0f;
            targetpos.z = fy;

            // Height stays 0 when no scene is loaded, so the point then lies on the y = 0 plane.
            float height = 0;
            if (GameSceneManager.scene != null)
            {
                height = GameSceneManager.scene.SampleHeight(targetpos, true);
            }
            targetpos.y = height;

            // Stored on info so the turn, the cast and any later reader of this cast share the
            // same ground point.
            info.TarPos = targetpos;

            CGameObject obj = ObjectManager.FindObject(info.StrIdent);
            if (obj != null)
            {
                if (obj.mDynamicUnit != null)
                {
                    bool rotation = true;
                    if (obj is CNpcObject)
                    {
                        CNpcObject npcobj = obj as CNpcObject;
                        if (npcobj != null && npcobj.mNpcInfo != null && npcobj.mNpcInfo.bAttackDontRotation)
                        {
                            rotation = false;
                        }
                    }
                    if (rotation && obj.mDynamicUnit != null)
                    {
                        // Uses a 0.3 unit dead zone here, wider than the 0.1 used for object
                        // targets.
                        if (!MathUtils.Distance2DLessEqual(info.TarPos, obj.Position, 0.3f))
                        {
                            float rotationY = obj.mDynamicUnit.LookAt(info.TarPos);
                            obj.mDynamicUnit.RotaionY(rotationY, true);
                        }
                    }
                }
                // Passes an empty target ident with the sampled point, so CastSkill plays at the
                // point instead of the caster's position.
                CastSkill(obj, info.SkillID, "", info.TarPos);
            }
        }
    }

    /// <summary>
    /// The default pos of Vector3.zero means "use the caster's position". A real point at exactly
    /// (0,0,0) is treated the same way, so the skill plays at the caster.
    /// </summary>
    public static void CastSkill(CGameObject player, string skillId, string target, Vector3 pos = default(Vector3))
    {
        if (player != null)
        {
            CGameObject targetobj = ObjectManager.FindObject(target);

            if (pos == Vector3.zero)
            {
                pos = player.Position;
            }
            player.PlaySkill(skillId, targetobj, pos);
        }
    }

    // 技能效果
    public static void HandEffect(VarList args, int index, MessageDefine.ESkillStageEffectType effectType)
    {
        // 技能效果UID
        long uid = args.GetInt64(index++, 0);

        // By this point the cast UID has been read; next comes the affected object. A null
        // ObjectID leaves the ident empty, but the switch still runs and each handler reads from
        // the index after these two fields.
        string bstrIdent = string.Empty;
        ObjectID bobjId = args.GetObject(index++, ObjectID.zero);
        if (!bobjId.IsNull())
        {
            bstrIdent = bobjId.ToString();
        }

        switch (effectType)
        {
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_DecHP:
                Effect_DecHP(args, index, bstrIdent, uid);
                break;
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_AddHP:
                Effect_AddHP(args, index, bstrIdent, uid);
                break;
            // BeHitAttack reads and shows nothing; enum values not listed are also ignored without
            // a log.
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_BeHitAttack:
                break;
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_PlayEffect:
                Effect_PlayEffect(args, index, bstrIdent, uid);
                break;
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_VA:
                Effect_VA(args, index, bstrIdent, uid);
                break;
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_Miss:
                Effect_Miss(args, index, bstrIdent, uid);
                break;
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_Gaint:
                Effect_Gaint(args, index, bstrIdent, uid);
                break;
            case MessageDefine.ESkillStageEffectType.eSkillStageEffectType_Dec_CD:
                Effect_Dec_CD(args, index, bstrIdent, uid);
                break;
        }
    }

    //眩晕
    public static void Effect_VA(VarList args, int index, string ident, long Uid)
    {
        // Stun effect. The skill id comes from the registered cast, or stays empty if the UID is
        // unknown.
        string skillID = string.Empty;
        CastSkillInfo info = GetCastSkill(Uid);
        if (null != info)
        {
            skillID = info.SkillID;
        }

        //击中方向
        int beatAngle = args.GetInt32(index++, 0);

        // This ObjectID is the attacker; a null one ends the handler before the packed hit data is
        // read.
        ObjectID bobjId = args.GetObject(index++, ObjectID.zero);
        if (bobjId.IsNull())
        {
            return;
        }

        // Packed like the stage position: two shorts split from one int, here not scaled.
        uint xy = (uint)args.GetInt32(index++, 0);
        short x = 0;
        short y = 0;
        MathUtils.SplitShort(xy, ref x, ref y);
        // The first short is the starting hit index and the second the number of hits; the beat
        // angle string then goes where the damage text would, with type VA.
        uint atkTimes = (uint)x;
        uint hitCount = (uint)y;

        //伤害结构数据
        PushAttackedData(hitCount, atkTimes, skillID, beatAngle.ToString(), bobjId.ToString(), ident, MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_VA);
    }

    /// <summary>
    /// 当认识的玩家在同一场景的时候，显示血量信息
    /// </summary>
    /// <param name="cobj">cobj是技能释放者</param>
    /// <param name="bobj">bobj是技能被释放者</param>
    public static bool CheckDisplayHP(CGameObject cobj, CGameObject bobj)
    {
        // Needs a local role before any test; otherwise no name or HP is ever shown.
        if (ObjectManager.mRole == null)
        {
            return false;
        }

        if (cobj == null || bobj == null)
        {
            return false;
        }

        //绩效显示主角血条
        if (cobj is CRoleObject || bobj is CRoleObject)
        {
            return true;
        }

        // Pets belonging to the local role also show bars, on either side of the hit.
        if (CNpcObject.bIsPetAndOfRole(cobj) || CNpcObject.bIsPetAndOfRole(bobj))
        {
            return true;
        }

        // For convoy NPCs only the struck side counts, so an escort NPC shows bars when it is hit.
        if (CNpcObject.bRoleConvoyNpc(bobj))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Central display step used by every effect: finds the struck object first, and does nothing
    /// if it is missing.
    /// </summary>
    public static void PlayEffect(string strIdent, string bstrIdent, string hurt, MessageDefine.EHIT_TYPE type)
    {
        CGameObject bobj = ObjectManager.FindObject(bstrIdent);
        
        if (bobj != null)
        {
            CGameObject obj = ObjectManager.FindObject(strIdent);
            // Type-1 NPCs whose Script is not "BuildingNpc" call LookAt toward a known attacker
            // before the display check.
            if(bobj is CNpcObject && ((CNpcObject)bobj).mNpcInfo != null && bobj.mDynamicUnit != null && !((CNpcObject)bobj).mNpcInfo.Script.Equals("BuildingNpc") && ((CNpcObject)bobj).mNpcInfo.NpcType == 1 && obj != null)
            {
                bobj.mDynamicUnit.LookAt(obj.Position);
            }
            // Names and HP bars appear only for pairs that pass CheckDisplayHP, so hits between
            // unrelated objects show no floating text.
            if (CheckDisplayHP(obj, bobj))
            {
                if (obj != null)
                {
                    obj.ShowObjName();
                    obj.ShowObjHP();
                }
                if (bobj != null)
                {
                    bobj.ShowObjName();
                    bobj.ShowObjHP();
                    // The hurt string and hit type decide what floats over the struck object, such
                    // as a damage number, a heal or a miss.
                    bobj.DisplayInfo(hurt, type, false, false);
                }
            }
        }
    }

    //僵直
    public static void Effect_Gaint(VarList args, int index, string ident, long Uid)
    {
        // Stagger effect: reads no args, takes the attacker from the registered cast, and shows
        // empty text.
        string strIdent = string.Empty;
        CastSkillInfo info = GetCastSkill(Uid);
        if (null != info)
        {
            strIdent = info.StrIdent;
        }
        // An unknown UID leaves the attacker ident empty, so only the struck side can display.
        PlayEffect(strIdent, ident, string.Empty, MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_GAINT);
    }

    //冰冻  暂时无此技能效果
    public static void Effect_Dec_CD(VarList args, int index, string idents, long Uid)
    {
    }

    //闪避
    public static void Effect_Miss(VarList args, int index, string ident, long Uid)
    {
        // Dodge effect: unlike the other handlers, the attacker is read from the message, not from
        // the cast record.
        string strIdent = string.Empty;
        ObjectID attackerId = args.GetObject(index++, ObjectID.zero);

        if (!attackerId.IsNull())
        {
            strIdent = attackerId.ToString();
        }
        //  攻击目标：攻击方
        PlayEffect(strIdent, ident, "0" + string.Empty, MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_MISS);
    }

    //掉血
    public static void Effect_DecHP(VarList args, int index, string ident, long Uid)
    {
        // Damage effect. Reads skill id, total damage, attacker and packed hit data, then spreads
        // the damage over the hits.
        string skillID = string.Empty;
        CastSkillInfo info = GetCastSkill(Uid);
        if (null != info)
        {
            skillID = info.SkillID;
        }

        //减HP
        int decHp = args.GetInt32(index++, 0);

        // A null attacker ends the handler, since PushAttackedData needs the attacker to time the
        // hits.
        ObjectID attackerId = args.GetObject(index++, ObjectID.zero);
        if (attackerId.IsNull())
        {
            return;
        }

        // Same packing as in Effect_VA: starting hit index, then hit count.
        uint xy = (uint)args.GetInt32(index++, 0);
        short x = 0;
        short y = 0;
        MathUtils.SplitShort(xy, ref x, ref y);
        uint atkTimes = (uint)x;
        uint hitCount = (uint)y;

        // 攻击目标：防守方
        // 发送客户端攻击方的每次伤害均分（均分的原因；多段攻击时，每次飘伤害要这样才能与实际伤害区分开来）
        decHp /= (int)(hitCount <= 0 ? 1 : hitCount);
        // Worked values: 100 damage over 3 hits shows 33 per hit, because integer division drops
        // the remainder; 2 over 5 hits gives 0, which is raised to 1; a hit count of 0 divides by
        // 1.
        if (decHp <= 0)
        {
            decHp = 1;
        }

        // The attacker id is the source and the effect's affected object is the target, matching
        // the parameter order of PushAttackedData.
        PushAttackedData(hitCount, atkTimes, skillID, decHp.ToString(), attackerId.ToString(), ident, MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_NORMAL);
    }

    /// <summary>
    /// Shows each hit when the attacker's animation reaches it. Hit numbers run from hitIndex to
    /// hitIndex + hitCount - 1. Nothing shows if the attacker or its frameEvt is missing.
    /// </summary>
    private static void PushAttackedData(uint hitCount, uint hitIndex, string skill, string decHp, string cobjId, string targetId, MessageDefine.EHIT_TYPE type)
    {
        CGameObject obj = ObjectManager.FindObject(cobjId);
        if (obj == null)
        {
            return;
        }

        // Example: hitIndex 2, hitCount 3, CurrentHitIndex 3 means hits 2 and 3 have passed and
        // play on timers, while hit 4 is queued.
        uint beginIndex = 0;
        for (uint i = 0; i < hitCount; i++)
        {
            beginIndex = i + hitIndex;
            if (obj.frameEvt != null)
            {
                // A hit the animation has already passed is shown now, because a queued entry for
                // it would never fire.
                if (obj.frameEvt.CurrentHitIndex >= beginIndex)
                {
                    // With several past hits, each goes through a one-frame timer named by
                    // attacker id plus hit number, spreading them over the next frames. A single
                    // hit is shown at once.
                    if (hitCount > 1)
                    {
                        // The trailing arguments become args[0..3] in the delegate, so their order
                        // must match the indices read there.
                        TimerManager.AddDelayTimer(cobjId + beginIndex, Time.deltaTime, delegate(object[] args)
                        {
                            PlayEffect(args[0].ToString(), args[1].ToString(), args[2].ToString(), (MessageDefine.EHIT_TYPE)args[3]);
                        }, cobjId, targetId, decHp, type);
                    }
                    else
                    {
                        PlayEffect(cobjId, targetId, decHp, type);
                    }
                }
                else
                {
                    // Hits still ahead are stored on frameEvt under their hit number, for the
                    // frame event code to show when that hit frame plays.
                    AttackedData attackedData = new AttackedData();
                    //顺序不可乱 移动细粒度后 使用到的ObjectId由细粒度提供
                    attackedData.objectId = cobjId;
                    attackedData.targetObjId = targetId;
                    attackedData.hurt = decHp;
                    attackedData.type = type;
                    obj.frameEvt.PushHitSkillRangeInfo((int)beginIndex, attackedData);
                }
            }
        }
    }

    //加血
    public static void Effect_AddHP(VarList args, int index, string ident, long Uid)
    {
        //发送飘血
        CastSkillInfo info = GetCastSkill(Uid);
        // Heal effect: the source is the registered caster, and the amount is shown right away as
        // ADDHP text, not split or timed like damage.
        string strIdent = string.Empty;
        if (null != info)
        {
            strIdent = info.StrIdent;
        }
        // The amount is turned into the floating text as it is, so 0 or a negative value is shown
        // as sent.
        int addHp = args.GetInt32(index++, 0);


        PlayEffect(strIdent, ident, addHp + string.Empty, MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_ADDHP);
    }

    // 特效播放
    public static void Effect_PlayEffect(VarList args, int index, string ident, long Uid)
    {
        // Reads a "style,id" string. Empty text, or any count of comma parts other than two, ends
        // the handler.
        string tmp = args.GetString(index++, string.Empty);
        if (string.IsNullOrEmpty(tmp))
        {
            return;
        }
        string[] strArray = tmp.Split(new char[] { ',' });
        if (strArray.Length != 2)
        {
            return;
        }

        // Style "2" reads points from the args, "1" plays on the affected object, "3" does
        // nothing, and any other style is ignored.
        string effectStyle = strArray[0];
        string effectId = strArray[1];
        if (effectStyle == "2") //Pos
        {
            PosAddEffect(effectId, args, index);
        }
        else if (effectStyle == "1") //Obj
        {
            ObjAddEffect(effectId, ident);
        }
        else if (effectStyle == "3") //UI
        {
        }
    }

    /// <summary>
    /// Skips two fields, then reads a point count and that many x,z float pairs; a count of 0 or
    /// less reads no points.
    /// </summary>
    private static void PosAddEffect(string effectID, VarList args, int index)
    {
        index++;                    //技能人 ObjectID
        index++;                    //DestPos
        int pointCount = args.GetInt32(index++, 0);        //VarList 长度
        for (int i = 0; i < pointCount; i++)
        {
            float x = args.GetFloat(index++, 0f);
            float y = args.GetFloat(index++, 0f);
            // Height falls back from 100, to the role's current y, to the sampled ground height
            // when the main scene exists; the last available source wins.
            float height = 100f;//默认

            if (ObjectManager.mRole != null)
            {
                height = ObjectManager.mRole.Position.y;
            }

            if (GameScene.mainScene != null)
            {
                Vector3 targetpos = Vector3.zero;
                targetpos.x = x;
                targetpos.y = 0f;
                targetpos.z = y;
                height = GameScene.mainScene.SampleHeight(targetpos, true);
            }

            // The effect control is fetched for each point, and each point's position is built
            // from x, the chosen height and z.
            EffectControl effctrl = Instance.Get<EffectControl>();
            if (effctrl != null)
            {
                Vector3 pos = Vector3.zero;
                pos.x = x;
                pos.y = height;
                pos.z = y;
            }
        }
    }

    /// <summary>
    /// Plays the effect id on the affected object through PlayEffectContorl.
    /// </summary>
    private static void ObjAddEffect(string effectID, string ident)
    {
        // HandEffect leaves the ident empty when the affected ObjectID is null; that case ends
        // here before any lookup.
        if (string.IsNullOrEmpty(ident)) return;
        CGameObject obj = ObjectManager.FindObject(ident);
        if (obj != null)
        {
            PlayEffectContorl playeffctrl = Instance.Get<PlayEffectContorl>();
            if (playeffctrl != null)
                playeffctrl.PlayEffect(effectID, obj);
        }
    }

    /// <summary>
    /// Registers a cast by Uid so later effect messages can find its skill id and caster. A
    /// duplicate Uid keeps the first entry and returns false; nothing here removes entries.
    /// </summary>
    public static bool AddCastSkillInfo(CastSkillInfo cInfo)
    {
        if (!mCastSkillDic.ContainsKey(cInfo.Uid))
        {
            mCastSkillDic.Add(cInfo.Uid, cInfo);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null for an unknown UID; every effect handler here falls back to empty strings in
    /// that case.
    /// </summary>
    public static CastSkillInfo GetCastSkill(long uid)
    {
        CastSkillInfo info;
        if (mCastSkillDic.TryGetValue(uid, out info))
        {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Sends 1 as the first value and the type after it; SnatchTreasureTen differs only in sending
    /// 2.
    /// </summary>
    public static void SnatchTreasureOne(int type)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNATCH_TREASURE, 1, type);
    }
    public static void SnatchTreasureTen(int type)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNATCH_TREASURE, 2, type);
    }
    /// <summary>
    /// The first int is a result code. Nonzero is only logged; zero hands the remaining args,
    /// starting after the code, to the role.
    /// </summary>
    public static void OnResceiveSnatchTreasureMsg(int nid, VarList args, object context)
    {
        int index = 0;
        int result = args.GetInt32(index++, 0);
        if (result != 0)
        {
            LogSystem.Debug("[OnReceiveSnatchTreasureMsg] Failed with:" + result);
        }
        else
        {
            ObjectManager.mRole.OnSnatchTreasureAward(args, index);
        }
    }

    /// <summary>
    /// Decodes the master-apprentice subtype. Most cases pass args and the index just past the
    /// subtype to a callback list on the role, which reads its own fields.
    /// </summary>
    public static void OnReceiveMA(int nid, VarList args, object context)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }

        int index = 0;
        MessageDefine.SCMasterAprtcMsg mav = (MessageDefine.SCMasterAprtcMsg)args.GetInt32(index++, 0);
        switch (mav)
        {
            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_QUERY_RECRUIT:
                if (ObjectManager.mRole.OnMAListCallBack != null)
                {
                    ObjectManager.mRole.OnMAListCallBack.ExecuteCalls(new object[] { args, index });
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_APPLY:

                // In this case a missing main panel returns before the callback runs, so the
                // callback is also skipped.
                PlayerMainPanel panelmain = ObjectManager.mRole.mPlayerMainPanel;
                if (panelmain == null)
                {
                    return;
                }

                if (ObjectManager.mRole.OnMAApplyListOrPromptCallBack != null)
                {
                    ObjectManager.mRole.OnMAApplyListOrPromptCallBack.ExecuteCalls(new object[] { args, index });
                }

                // Reads without advancing, so this is the same first field the callback already
                // saw; 0 lights a quick button that depends on the role's relation.
                int pro = args.GetInt32(index, 0);
                if (pro == 0)
                {
                    // The relation picks the button: MAY_PUPIL lights "Apprentice", and TEACHER,
                    // NO_TEACHER or MAY_TEACHER light "Master".
                    MasterApprenticeCondition role = ObjectManager.mRole.GetMasterPupilRela();
                    if (role == MasterApprenticeCondition.MAY_PUPIL)
                    {
                        panelmain.SetFastBtnState("Apprentice", true);
                    }
                    if (role == MasterApprenticeCondition.TEACHER || role == MasterApprenticeCondition.NO_TEACHER || role == MasterApprenticeCondition.MAY_TEACHER)
                    {
                        panelmain.SetFastBtnState("Master", true);
                    }
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_CONFIRM_REFUSE:

                if (ObjectManager.mRole.OnMAReciveCallBack != null)
                {
                    ObjectManager.mRole.OnMAReciveCallBack.ExecuteCalls(new object[] { args, index });
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_RELEASE_TASK_REFUSE:

                if (ObjectManager.mRole.OnMAReleaseTaskCallBack != null)
                {
                    ObjectManager.mRole.OnMAReleaseTaskCallBack.ExecuteCalls(new object[] { args, index });
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_DELETE_REFUSE:

                if (ObjectManager.mRole.OnRemoveMARelaCallBack != null)
                {
                    ObjectManager.mRole.OnRemoveMARelaCallBack.ExecuteCalls(new object[] { args, index });
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_APPLYTASK_SHOW:
                if (ObjectManager.mRole.OnSynchTaskListOrPrompyCallBack != null)
                {
                    ObjectManager.mRole.OnSynchTaskListOrPrompyCallBack.ExecuteCalls(new object[] { args, index });
                }

                // Unlike the apply case, the callback has already run before this panel check, and
                // the panel is found through UIManager.
                PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (panel == null)
                {
                    return;
                }

                // Again a peek at the callback's first field; 0 lights the "MATask" quick button.
                int has = args.GetInt32(index, 0);

                if (has == 0)
                {
                    panel.SetFastBtnState("MATask", true);
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_GET_APPLYTASK_REFUSE:

                if (ObjectManager.mRole.OnMasterAgreeTaskCallBack != null)
                {
                    ObjectManager.mRole.OnMasterAgreeTaskCallBack.ExecuteCalls(new object[] { args, index });
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_PLAYER_CG:

                // Reads the CG id and then a wide-string name stored on the role; the CG plays
                // only if the id is found in CGData.
                int cgId = args.GetInt32(index++, 0);
                ObjectManager.mRole.maDialogName = args.GetWideStr(index++, string.Empty);

                TplCG cg = TemplateManager.GetTemplateData<CGData>().GetTemplate(cgId);
                if (cg != null)
                {
                    SequenceControl seqCtrl = Instance.Get<SequenceControl>();
                    seqCtrl.StarCG(SequenceControl.CGMode.LocalCG, cg.ID);
                }
                break;

            case MessageDefine.SCMasterAprtcMsg.SC_MASTERAPRTC_FIGHT_AWARD_SHOW:
                // The award string is turned into item views; any open award panel is hidden first
                // so only the new one shows.
                string itemid = args.GetString(index++, string.Empty);
                List<PackDataViewBaseItem> items = AwardManager.ConvertToList(itemid, true);

                if (UIManager.GetPanelScript<TaskAwardPanel>() != null)
                {
                    UIManager.GetPanelScript<TaskAwardPanel>().HideSelf();
                }

                UIManager.CreatePanel<TaskAwardPanel>(true, items, TaskAwardPanel.AwardType.getAward, true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Master-apprentice senders return SendCustom's result, or false without sending when a
    /// required uid or name is empty. Each uses a fixed subcommand number.
    /// </summary>
    public static bool OnLogicQueryAddMA(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return false;
        }

        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 1, uid);
    }

    public static bool OnLogicAgreeMAApply(string uid, bool agree)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return false;
        }

        // The bool is reversed on the wire: agree sends 0 and refuse sends 1.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 2, uid, agree ? 0 : 1);
    }

    public static bool OnLogicQueryMAList()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 15);
    }

    public static bool OnLogicRemoveMA(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return false;
        }

        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 3, uid);
    }

    public static bool OnLogicFindMAByName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        // Names go through WideStr.Make, while uids are sent as plain strings.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 6, WideStr.Make(name));
    }

    public static bool OnLogicMAApplyList()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 7);
    }

    public static bool OnLogicMAReleaseTask(string uid, bool copper)
    {

        if (string.IsNullOrEmpty(uid))
        {
            return false;
        }
        // copper true sends 0 and false sends 1, the same reversal as OnLogicMAOneKey.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 8, uid, copper ? 0 : 1);
    }

    public static bool OnLogicMAApplyTask(int taskID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 9, taskID);
    }

    public static bool OnLogicMAAgreeTaskApply(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return false;
        }

        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 10, uid);
    }

    public static bool OnLogicMATaskApplyList()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 11);
    }

    public static bool OnLogicMAGiveUpTask(int taskID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 12, taskID);
    }

    /// <summary>
    /// No empty check here, so empty content is still sent.
    /// </summary>
    public static bool OnLogicMAComfirmRecurit(string content)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 16, WideStr.Make(content));
    }

    public static bool OnLogicMACancelRecurit()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 17);
    }

    public static bool OnLogicMAOneKey(bool copper)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 18, copper ? 0 : 1);
    }

    /// <summary>
    /// No empty check, unlike the uid-based senders.
    /// </summary>
    public static bool OnLogicMARequestFight(string name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 13, WideStr.Make(name));

    }

    public static bool OnLogicMARequestGetAward(string name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MASTER_APPRENTICE, 14, WideStr.Make(name));
    }

    //客户端请求结拜
    public static void OnLogicRequestSworn(string targetUid)
    {
        // Sworn senders put the target after the CSSwornMsg subcommand; only this one sends a
        // plain uid, while the others wrap names with WideStr.Make.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, (int)MessageDefine.CSSwornMsg.CS_FRIEND_APPLAY_SWORN, targetUid);
    }

    //回复结拜请求
    public static void OnClientReplySwornResult(string name, int result)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, (int)MessageDefine.CSSwornMsg.CS_FRIEND_APPLAY_SWORN_REPLY, WideStr.Make(name), result);
    }

    //答应帮助
    public static void OnClientAgreeHelp(string name)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, (int)MessageDefine.CSSwornMsg.CS_FRIEND_AID, WideStr.Make(name));
    }

    //客户端求助
    public static void OnClientFindHelper(string name = "")
    {
        // With no name, the request carries only the subcommand.
        if (string.IsNullOrEmpty(name))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, (int)MessageDefine.CSSwornMsg.CS_FRIEND_SEEK_AID);
        }
        else
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, (int)MessageDefine.CSSwornMsg.CS_FRIEND_SEEK_AID, WideStr.Make(name));
        }
    }

    //请求取消金兰
    public static void OnLogicRemoveSworn(string name)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, (int)MessageDefine.CSSwornMsg.CS_FRIEND_DEL_SWORN, WideStr.Make(name));
    }

    public static void OnSwornModifyAppellation(string name, string newName)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, (int)MessageDefine.CSSwornMsg.CS_FRIEND_CHANGE_FRIEND_TITILE, WideStr.Make(name), WideStr.Make(newName));
    }

    //收到结拜消息
    public static void OnReceiveSwornMsg(int nid, VarList args, object context)
    {
        // Reads the SCSwornMsg subtype and opens a prompt; other subtypes are ignored.
        if (ObjectManager.mRole == null)
        {
            return;
        }

        int index = 0;
        MessageDefine.SCSwornMsg mav = (MessageDefine.SCSwornMsg)args.GetInt32(index++, 0);
        switch (mav)
        {
            case MessageDefine.SCSwornMsg.S2C_APPLAY_SWORN:
                string pName = args.GetString(index++, string.Empty);
                // OK replies 1 and cancel replies 0 to the sender named in pName, which both
                // delegates capture.
                SystemPrompt.ShowMsgBox(TextManager.GetString("SwornPanel_Apply"), string.Format(TextManager.GetString("SwornPanel_ApplyContent"), pName), PromptType.Style.CANCEL_OK, delegate(PromptType data)
                {
                    OnClientReplySwornResult(pName, 1);
                }, null, delegate(PromptType data)
                {
                    OnClientReplySwornResult(pName, 0);
                }, null, TextManager.GetString("SwornAccept"), TextManager.GetString("SwornRefuse"), true, 0, null, PromptType.LimitTimeType.Sure);
                break;
            case MessageDefine.SCSwornMsg.S2C_SEEK_AID:
                string helperName = args.GetString(index++, string.Empty);
                // Accepting sends the agree-help message; refusing sends nothing back.
                SystemPrompt.ShowMsgBox(TextManager.GetString("SwornPanel_Helper"), string.Format(TextManager.GetString("SwornPanel_SwornHelper"), helperName), PromptType.Style.CANCEL_OK, delegate(PromptType data)
                {
                    OnClientAgreeHelp(helperName);
                }, null, delegate(PromptType data)
                {

                }, null, TextManager.GetString("SwornAccept"), TextManager.GetString("SwornRefuse"), true, 0, null, PromptType.LimitTimeType.Sure);
                break;
        }

    }

    /// <summary>
    /// True while taskID matches the task noted by SetLastSubmitTask, which lasts about three
    /// seconds. Because the field is cleared to 0, a call with taskID 0 also returns true when
    /// nothing is pending.
    /// </summary>
    public static bool CheckTaskHadDone(int taskID, bool showTip = false)
    {
        // 如果提交了，但是服务器上还没有进行处理
        if (submitTaskID == taskID)
        {
            // The tip appears only when asked, so silent checks can block a second submit without
            // a message.
            if (showTip)
            {
                SystemText.ShowMsgTips("TaskHasSubmitPleaseWait", PromptType.Style.OK);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only one task id is tracked; a new submit replaces the old one.
    /// </summary>
    static void SetLastSubmitTask(int taskID)
    {
        submitTaskID = taskID;
        // Removing the timer with the same name first restarts the 3-second window on each submit,
        // so an earlier timer cannot clear the newer id.
        TimerManager.Destroy("DelayerClearsSubmitTaskID");
        TimerManager.AddDelayTimer("DelayerClearsSubmitTaskID", 3f,delegate(object[] args)
        {
            submitTaskID = 0;
        });
    }

    //客户端的发接任务消息
    public static void OnLogicAcceptTask(TaskType.Type taskType)
    {
        // Task senders use the quest header with a TASK_CLIENT_SECOND subcommand, followed by the
        // listed values.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_ACCEPT, (int)taskType);
    }

    /// <summary>
    /// This plain submit does not call SetLastSubmitTask; only the destroy, dialog-end and gather
    /// senders do.
    /// </summary>
    public static void OnLogicSubmitTask(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_SUBMIT, taskId);
    }

    public static void OnLogicActiveTask(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_ACTIVE, taskId);
    }

    public static void OnLogicRefreshTask(TaskType.Type type, int refreshType, int camp = 0, int taskId = 0)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_REFRESH, (int)type, refreshType, camp, taskId);
    }

    public static void OnLogicGiveupTask(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_GIVEUP, taskId);
    }

    public static void OnLogicAcceptFixedTask(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_ACCEPT_FIXED_TASK, taskId);
    }

    public static void OnLogicDestoryTaskComplete(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_DESTORY, taskId);
        // Noted after sending, so CheckTaskHadDone blocks a second send of the same task for the
        // next three seconds.
        SetLastSubmitTask(taskId);
    }

    public static void OnLogicTaskDialogEnd(int taskId, string npcId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_DIALOGEND, taskId, npcId);
        SetLastSubmitTask(taskId);
    }

    public static void OnLogicTaskGatherItem(int taskId, string itemId)
    {
        // Only the item id goes out; taskId is used only for the duplicate guard.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_GATHERITEM, itemId);
        SetLastSubmitTask(taskId);
    }

    /// <summary>
    /// Overload that differs only in parameter order: it sends USEITEM with both values and sets no
    /// guard.
    /// </summary>
    public static void OnLogicTaskGatherItem(string itemId, int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_USEITEM, itemId, taskId);
    }

    public static void OnLogicChapterEnd(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_CHAPTER_END, taskId);
    }

    public static void OnLogicSwitchGroup(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_SWITCH_GROUP, taskId);
    }
    //Q版宠物伙伴战切换阵型
    public static void TeamOfferSwitchGroup()
    {
        // Uses the team-offer header with 2 as the only value.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAMOFFER, 2);
    }

    public static void OnLogicSwitchScene(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_SWITCH_SCENE, taskId);
    }

    public static void OnLogicSelectCamp(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_SELECT_CAMP, taskId);
    }

    public static void OnLogicCGDone(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_CG_DONE, taskId);
    }

    /// <summary>
    /// State 1 is dropped when the role's LinkNpc property holds a non-null ObjectID; all other
    /// states are always sent.
    /// </summary>
    public static void OnLogicSetAutoWalkState(int state)
    {
        if (1 == state)
        {
            ObjectID npcId = ObjectID.zero;
            ObjectManager.mRole.mDataObject.QueryPropObject("LinkNpc",ref npcId);
            if (!npcId.IsNull())
            {
                return;
            }
        }
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_AUTO_WALK, state);
    }
}
