/*
 * Handles server messages that ask the client to show effects from a VarList. HandingEffectMessage
 * reads a display type from slot 0 and sends the following slots to the HP-gain or HP-loss
 * handlers, or starts a cutscene chain. The cutscene path collects linked CG templates by
 * following NextCGID and passes the list to SequenceControl. The remaining static handlers read an
 * object id or a position from the list at a given index and act on the matching scene object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galletro.Client.Core.Util;
using Galletro.Framework;
using UnityEngine;
using static MessageDefine;

public class MessageHandEffect
{
    public static void HandingEffectMessage(int nid, Galletro.Client.Core.Util.VarList args, object text)
    {
        // Prints the whole argument list under a "[buff]" prefix before it is decoded.
        UtilTools.PrintVarlist("[buff]", args, false);
        
        int i = 0;
        // Slot 0 holds the display type; i then points to slot 1, where the HP handlers start
        // reading.
        MessageDefine.CustomDisplayType ntype = (MessageDefine.CustomDisplayType)args.GetInt32(i++, 0);
        switch (ntype) {
            case MessageDefine.CustomDisplayType.CUSTOM_ADD_HP:
                Effect_AddHP(args, i);
                break;
            case MessageDefine.CustomDisplayType.CUSTOM_DEC_HP_WITH_EFFECT:
                Effect_DecHP(args, i);
                break;
            case MessageDefine.CustomDisplayType.CUSTOM_PLAY_CG:
                // The CG path reads fixed slots: template index at 2, first position at 3-5,
                // second position at 6-8.
                int index = args.GetInt32(2, 0);
                if( index == 1000) {//临夕斩
                    // Index 1000 runs a QinggongShowControl show on the GameControl object, adding
                    // the component on first use, with an effect id built from "lxd" and the
                    // player's job.
                    GameObject gameController = GameObject.Find("GameControl");
                    QinggongShowControl qinggong = gameController.GetComponent<QinggongShowControl>();
                    if(qinggong == null) {
                        qinggong = gameController.AddComponent<QinggongShowControl>();
                    }
                    string effectId = UtilTools.StringBuilder("lxd", (RoleJob)ObjectManager.mRole.job);
                    qinggong.SetDatas(effectId, QinggongShowControl.QingGongMode.LingXiDao);
                    qinggong.Showtime(null);
                }
                else {
                    float x = args.GetFloat(3, 0);
                    float y = args.GetFloat(4, 0);
                    float z = args.GetFloat(5, 0);
                    float x1 = args.GetFloat(6, 0);
                    float y1 = args.GetFloat(7, 0);
                    float z1 = args.GetFloat(8, 0);

                    TplCG cg = TemplateManager.GetTemplateData<CGData>().GetTemplate(index);
                    if (cg != null) {
                        List<TplCG> cgList = new List<TplCG>();
                        // Non-local CGs get the positions sent by the server; only the first two
                        // in the chain do, and later ones keep their template positions.
                        if (cg.IsLocal == 0) {
                            cg.position = new Vector3(x, y, z);
                        }

                        cgList.Add(cg);

                        TplCG cgNext = TemplateManager.GetTemplateData<CGData>().GetTemplate(cg.NextCGID);
                        if (cgNext != null) {
                            if (cg.IsLocal == 0) {
                                cgNext.position = new Vector3(x1, y1, z1);
                            }
                            cgList.Add(cgNext);
                            // Past the second CG, the rest of the chain is added by following
                            // NextCGID.
                            GetCGList(cgNext.NextCGID, ref cgList);
                        }
                        Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.SpecialCG, cgList);
                    }
                }
                break;
            case MessageDefine.CustomDisplayType.CUSTOM_ADD_EFFECT_TO_OBJ:
                //不需要 只需要客户端判断则可
                break;
            case MessageDefine.CustomDisplayType.CUSTOM_ADD_EFFECT_TO_POS:
                //不需要 只需要客户端判断则可
                break;
           
            default:
                LogSystem.Log("no define type", ntype);
                break;
        }
    }

    /// <summary>
    /// Appends the CG for cgID and then its successors recursively; it stops at a missing template
    /// or a NextCGID of 0.
    /// </summary>
    static void GetCGList(int cgID, ref List<TplCG> list) {
        TplCG cg = TemplateManager.GetTemplateData<CGData>().GetTemplate(cgID);
        if(cg != null) {
            list.Add(cg);
            if(cg.NextCGID != 0) {
                GetCGList(cg.NextCGID, ref list);
            }
            
        }
        
    }

    /// <summary>
    /// Reads an object id and an extra string; it hides the object's model, and for a PuppetNpc it
    /// also plays two position effects, two sounds on the player role, and a hit event built from
    /// effect info "10313".
    /// </summary>
    public static void Effect_EffectToObj(Galletro.Client.Core.Util.VarList args, int index) {
        Galletro.Client.Core.Util.ObjectID oid = args.GetObject(index++, new ObjectID());
        if (!oid.IsNull()) {
            //extra
            string extra = args.GetString(index++, string.Empty);

            CGameObject mobj = ObjectManager.FindObject(oid.ToString());//获取被击中的对象
            if (mobj != null) {
                mobj.mFBX.SetActive(false);
                if (mobj is CNpcObject && ((CNpcObject)mobj).mstrScript.Equals("PuppetNpc")) {
                    Instance.Get<EffectControl>().PlayPosEffect("EM1020104_Skill3_03", mobj.Position);
                    Instance.Get<EffectControl>().PlayPosEffect("EM1020104_Skill3_04", mobj.Position);
                    CRoleObject role = ObjectManager.mRole;
                    Instance.Get<PlayEffectContorl>().PlaySound(role, "Snd_Fan01_S3_02", true);
                    Instance.Get<PlayEffectContorl>().PlaySound(role, "Snd_Fan01_S3_03", true);

                    PlayEffectInfo info = Instance.Get<PlayEffectContorl>().GetEffectInfo("10313");
                    if (info != null) {
                        AnimationEvent evt = new AnimationEvent();
                        evt.objectReferenceParameter = info;
                        // The event carries the effect info with intParameter 3 and goes through
                        // the object's frame event OnSkillHit.
                        evt.intParameter = 3;
                        mobj.frameEvt.OnSkillHit(evt);
                    }
                }
            }
            else {
                LogSystem.Log("not find obj", oid.ToString());
            }
        }
        else {
            LogSystem.Log("Effect_DecHP without oid");
        }
    }

    public static void Effect_EffectToPos(Galletro.Client.Core.Util.VarList args, int index) {
        // Skips one slot, then reads x and z and an extra string; height comes from the main
        // scene's sampled height, or else the player role's y.
        index++;
        Vector3 v3 = Vector3.zero;
        v3.x = args.GetFloat(index++, 0);
        v3.z = args.GetFloat(index++, 0);
        //extra
        string extra = args.GetString(index++, string.Empty);
        if (GameScene.mainScene != null) {
            v3.y = GameScene.mainScene.SampleHeight(v3, true);
        }
        else if (ObjectManager.mRole != null) {
            v3.y = ObjectManager.mRole.Position.y;
        }
    }

    public static void Effect_DecHP(Galletro.Client.Core.Util.VarList args, int index) {
        Galletro.Client.Core.Util.ObjectID oid = args.GetObject(index++, new ObjectID());
        if (!oid.IsNull()) {
            int hurtvalue = args.GetInt32(index++, 0);
            // Skips the slot after the damage value.
            index++;
            CGameObject mobj = ObjectManager.FindObject(oid.ToString());
            // Damage is sent to HurtOutPut before the lookup, so it is recorded even when the
            // object is not found.
            HurtOutPut.Instance.InPutHurt(hurtvalue.ToString(), oid.ToString());
            if (mobj != null)
            {
                mobj.DisplayInfo(hurtvalue + string.Empty, MessageDefine.EHIT_TYPE.BUFF_HIT_DECHP, false, false);
            }
            else
            {
                LogSystem.Log("not find obj", oid.ToString());
            }
        }
        else {
            LogSystem.Log("Effect_DecHP without oid");
        }
    }

    /// <summary>
    /// Reads an object id and a heal amount from the given index and shows it on the object as an
    /// HP-gain hit.
    /// </summary>
    public static void Effect_AddHP(Galletro.Client.Core.Util.VarList args, int index) {
        ObjectID oid = args.GetObject(index++, new ObjectID());
        if (!oid.IsNull()) {
            int hurtvalue = args.GetInt32(index++, 0);

            CGameObject mobj = ObjectManager.FindObject(oid.ToString());
            if (mobj != null) {
                mobj.DisplayInfo(hurtvalue + string.Empty, MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_ADDHP, false, false);
            }
            else {
                LogSystem.Log("not find obj", oid.ToString());
            }
        }
        else {
            LogSystem.Log("Effect_AddHP without oid");
        }
    }
    
}
