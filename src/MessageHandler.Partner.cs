/*
 * Handles the client side of several game features through one partial class: marriage and
 * confession, mounts, informal PVP and scene transfer, partners, and the princess-bless activity.
 * Server callbacks read their values from a VarList in order using a running index. In most of
 * them the first value is a sub-opcode that a switch uses to choose a case, and that case then
 * reads its own fields and updates text, panels or the player's role. Outgoing requests call
 * GameCommand.SendCustom with a feature header and an object array. For most features the first
 * element of that array is a numeric sub-command. Mount messages are the exception: they go
 * through the shared handlers dictionary, which RegisterMountSubHandler must fill before
 * OnMsgMount can dispatch anything.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Proto.Marry;
using Galletro.Protobuffer;
/// <summary>
/// 本模块是消息处理统一入口
/// 外部调用 OnLogicXX
/// 服务器消息回调 OnMsgXX
/// 负责管理C/S之间的状态同步等
/// </summary>
public partial class MessageHandler
{
    #region 情侣系统
    /// <summary>
    /// Reads the MarryMSG opcode at index 0, then only the fields that belong to that case, so the
    /// order of the index++ reads must match the server's field order for that opcode. In
    /// CONFESS_RESULT, RELIEVE_RESULT and MARRY_APPLY_RESULT a result of 0 means success. For a
    /// nonzero result, Enum.GetName returns the name of the EmLoversResult member with that value,
    /// or null when no member has that value.
    /// </summary>
    public static void OnMsgMarryCallBack(int nid, VarList args, object content)
    {
        int index = 0;
        // A missing value reads as 0, so an empty list is treated as opcode 0.
        int opcode = args.GetInt32(index++, 0);
        // Starts at -1 and is overwritten only by the cases that read a result code.
        int nResult = -1;
        string playerName = string.Empty;
        switch ((MessageDefine.MarryMSG)opcode)
        {
            case MessageDefine.MarryMSG.CONFESS_RESULT:
            {
                nResult = args.GetInt32(index++, 0);
                if (nResult == 0)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_marry_conpess_req"));
                }
                else
                {
                    // Uses the enum member's name as the system-string key. A code of 3, for
                    // example, looks up the text stored under the name of the member whose value
                    // is 3.
                    SystemText.ShowNoneSystemText(TextManager.GetSysString(Enum.GetName(typeof(MessageDefine.EmLoversResult), nResult)));
                }
                break;
            }
            // The forward-cancel and forward-request opcodes are accepted here but trigger no
            // client action.
            case MessageDefine.MarryMSG.MARRY_FORWARD_CANCEL:
                break;
            case MessageDefine.MarryMSG.MARRY_FORWARD_REPLY:
            {
                nResult = args.GetInt32(index++, 0);
                // The EmLoversResult member name is shown as the text itself, with no TextManager
                // lookup.
                SystemText.ShowNoneSystemText(Enum.GetName(typeof(MessageDefine.EmLoversResult), nResult));
                break;
            }
            case MessageDefine.MarryMSG.MARRY_FORWARD_REQUEST:
                break;
            case MessageDefine.MarryMSG.NER_MARRY_LIST_REPLY:
            {
                // Passes the whole VarList on, so MarryPanel parses the history entries itself. If
                // that panel is not open, the reply is dropped.
                MarryPanel mp = UIManager.GetPanelScript<MarryPanel>();
                if (mp != null)
                    mp.MarryHistoryCallBack(args);
                break;
            }
            case MessageDefine.MarryMSG.RELIEVE_NOTICE:
            {
                playerName = args.GetWideStr(index++, string.Empty);
                // The divorcing player's name fills the notice template through FormatEx.
                SystemText.ShowNoneSystemText(SystemEx.FormatEx(TextManager.GetSysString("sys_marry_divorce_notice"), new object[] { playerName }));
                break;
            }
            case MessageDefine.MarryMSG.RELIEVE_RESULT:
            {
                // The result code is read before the name, and the name is read on both branches
                // even though only the success text uses it.
                nResult = args.GetInt32(index++, 0);
                playerName = args.GetWideStr(index++, string.Empty);
                if (nResult == 0)
                {
                    SystemText.ShowNoneSystemText(SystemEx.FormatEx(TextManager.GetSysString("sys_marry_divorce_success"), new object[] { playerName }));
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetSysString(Enum.GetName(typeof(MessageDefine.EmLoversResult), nResult)));
                }
                break;
            }
            case MessageDefine.MarryMSG.COFESS_REFUSE_NOTIFY:
            {
                // In this message the name comes before the code, the reverse of RELIEVE_RESULT.
                // The code selects the localized template, and the name fills its {0}.
                playerName = args.GetWideStr(index++, string.Empty);
                nResult = args.GetInt32(index++, 0);
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetSysString(Enum.GetName(typeof(MessageDefine.EmLoversResult), nResult)), playerName));
                break;
            }
            case MessageDefine.MarryMSG.COFESS_SUCCEED_NOTIFY:
            {
                playerName = args.GetWideStr(index++, string.Empty);
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetSysString("sys_marry_conpess_agree"), playerName));
                break;
            }
            case MessageDefine.MarryMSG.MARRY_SUCCEED_NOTIFY:
            {
                playerName = args.GetWideStr(index++, string.Empty);
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetSysString("sys_marry_marry_success"), playerName));
                break;
            }
            case MessageDefine.MarryMSG.MARRY_APPLY_RESULT:
            {
                nResult = args.GetInt32(index++, 0);
                if (nResult == 0)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_marry_task_take_success"));
                }
                else
                {
                    SystemText.ShowNoneSystemText(Enum.GetName(typeof(MessageDefine.EmLoversResult), nResult));
                }
                break;
            }
            case MessageDefine.MarryMSG.MARRY_BROADCAST:
            {
                // The broadcast carries an effect id followed by the two names. Ids 1, 2 and 3
                // choose EUI_Marry1, EUI_Marry2 or EUI_Marry3. Any other id leaves effectName
                // empty, but AddEffect is still called with that empty name.
                int resultId = args.GetInt32(index++, 0);
                string ManName = args.GetWideStr(index++, string.Empty);
                string WomenName = args.GetWideStr(index++, string.Empty);
                string effectName = string.Empty;
                switch (resultId)
                {
                    case 1:
                        effectName = "EUI_Marry1";
                        break;
                    case 2:
                        effectName = "EUI_Marry2";
                        break;
                    case 3:
                        effectName = "EUI_Marry3";
                        break;
                }
                SystemText st = UIManager.GetPanelScript<SystemText>();
                if (st != null)
                {
                    // The effect is placed at y = -160 relative to the SystemText panel, and only
                    // when that panel exists.
                    st.AddEffect(effectName, new UnityEngine.Vector3(0f, -160f, 0f));
                }
                // The broadcast line is added whether or not the effect panel was found. ManName
                // fills {0} and WomenName fills {1}.
                SystemText.AddBroadcast(string.Format(TextManager.GetSysString("marry_broadcast"), ManName, WomenName));
                break;
            }
        }
    }
    /// <summary>
    /// 本方是没有猜中另外一方
    /// </summary>
    /// <param name="playerId"></param>
    public static void OnLogicConfess(string playerId)
    {
        // Sends the confession request with the chosen player's id as its only argument.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LOVERS, new object[] { (int)LoversCustom.C2S_CONFESS_REQ, playerId });
    }
    /// <summary>
    /// 对方已猜中，放弃了求婚
    /// </summary>
    public static void OnLogicCancelConfess()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LOVERS, new object[] { (int)LoversCustom.C2S_CANCEL_CONFESS_REQ });
    }
    /// <summary>
    /// 对方已猜中，接受了求婚
    /// </summary>
    /// <param name="playerId"></param>
    public static void OnLogicAgreeConfess(string playerId)
    {
        // Agree and refuse use the same C2S_CONFESS_REPLY sub-command. The third element tells
        // them apart: 1 means agree and 2 means refuse.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LOVERS, new object[] { (int)LoversCustom.C2S_CONFESS_REPLY, playerId, 1 });
    }
    /// <summary>
    /// 对方已猜中，拒绝了求婚
    /// </summary>
    /// <param name="playerId"></param>
    public static void OnLogicRefuseConfess(string playerId)
    {
        // Sends 2 in the reply slot, the refusal counterpart of OnLogicAgreeConfess.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LOVERS, new object[] { (int)LoversCustom.C2S_CONFESS_REPLY, playerId, 2 });
    }
    /// <summary>
    /// 安排求婚的时间
    /// </summary>
    /// <param name="type"></param>
    public static void OnLogicPropose(int type)
    {
        // The chosen type is passed through unchecked as the only argument.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LOVERS, new object[] { (int)LoversCustom.C2S_FORWARD_REQUEST, type});
    }
    /// <summary>
    /// 离婚
    /// </summary>
    public static void OnLogicDivorce()
    {
        // Takes no arguments, so the server alone decides which partnership is dissolved.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LOVERS, new object[] { (int)LoversCustom.C2S_RELIEVE_REQ});
    }
    #endregion





    #region 坐骑
    /// <summary>
    /// Binds each mount sub-message to an instance method of the role object that
    /// ObjectManager.mRole holds at call time, so mRole must be set first. The ContainsKey guards
    /// make repeated calls harmless. They also mean an existing entry keeps pointing at the role it
    /// was first bound to until UnRegisterMountSubHandler clears the dictionary.
    /// </summary>
    public static void RegisterMountSubHandler()
    {
        CRoleObject role = ObjectManager.mRole;
        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_CHANGE_SKIN) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_CHANGE_SKIN, role.OnMsgMountSkinChange);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_SKIN_MSG_RES) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_SKIN_MSG_RES, role.OnMsgMountSkinList);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_UPGRADE_LEVEL) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_UPGRADE_LEVEL, role.OnMsgMountLevelUp);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_UPGRADE_STEP) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_MOUNT_UPGRADE_STEP, role.OnMsgMountStepUp);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SHOW_OR_HIDE) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SHOW_OR_HIDE, role.OnMsgMountShowAction);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_FEED_RESULT) == false)
        {
            // SC_RIDE_FEED_RESULT is bound to OnMsgMountOneKeyFeedRate, and on the next entry
            // SC_RIDE_SINGLE_FEED_RATE is bound to OnMsgMountFeedResult. The sub-message names and
            // method names cross over.
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_FEED_RESULT, role.OnMsgMountOneKeyFeedRate);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SINGLE_FEED_RATE) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SINGLE_FEED_RATE, role.OnMsgMountFeedResult);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SKILL_UNLOCK) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SKILL_UNLOCK, role.OnMsgMountSkillUnlock);
        }

        if (handlers.ContainsKey(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SKIN_UNLOCK) == false)
        {
            handlers.Add(MessageDefine.S2C_Mount_Sub_Msg.SC_RIDE_SKIN_UNLOCK, role.OnMsgMountSkinUnlock);
        }
    }

    /// <summary>
    /// Clears every entry, so the next call to RegisterMountSubHandler rebinds all handlers to the
    /// role current at that time.
    /// </summary>
    public static void UnRegisterMountSubHandler()
    {
        if (handlers.Count > 0)
        {
            handlers.Clear();
        }
    }

    /// <summary>
    /// Reads the sub-message id, then passes the list together with the advanced index (1) so the
    /// handler continues reading right after the id. Sub-messages with no registered handler are
    /// ignored without any notice.
    /// </summary>
    public static void OnMsgMount(int nid, VarList args, object context)
    {
        int index = 0;
        MessageDefine.S2C_Mount_Sub_Msg subMsg = (MessageDefine.S2C_Mount_Sub_Msg)args.GetInt32(index++, 0);
        Action<VarList, int> subhandler;
        if (handlers.TryGetValue(subMsg, out subhandler))
        {
            subhandler(args, index);
        }
    }

    /// <summary>
    /// 请求坐骑皮肤列表
    /// </summary>
    public static void OnLogicMountQuerySkinList(int mountIndex = 1)
    {
        // mountIndex defaults to 1 when the caller does not name a mount.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_MOUNT_SKIN_MSG_REQ, mountIndex });
    }

    /// <summary>
    /// 切换坐骑皮肤
    /// </summary>
    public static void OnLogicMountChhngeSkin(string skinID, int mountIndex = 1)
    {
        // The skin id goes before the mount index, the reverse of the query request's argument
        // order.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_MOUNT_CHANGE_SKIN, skinID, mountIndex });
    }

    /// <summary>
    /// 坐骑进阶
    /// </summary>
    /// <param name="quality">进阶品质</param>
    /// <param name="num">消耗果实的个数</param>
    public static void OnMountRaise(int quality, int feedCount)
    {
        // Sends the single-feed sub-command with the quality and the fruit count in that order.
        // The count is what the summary calls num.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_MOUNT_SINGLE_FEED, quality, feedCount});
    }




    public static void OnLockMountSkin(string skinId,  int type)
    {
        // The skin id and the unlock type are forwarded unchanged.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_RIDE_SKIN_UNLOCK, skinId, type});
    }

    public static void OnMountSkillUpgrade(string skillId)
    {
        // Skill upgrade and skill unlock differ only in their sub-command and both send just the
        // skill id.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_MOUNT_SKILL_UPGRADE, skillId});
    }

    public static void OnMountSkillUnlock(string skillId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_RIDE_SKILL_UNLOCK, skillId});

    }

    public static void OnMountRideUPDown(int type)
    {
        // Sends the manual mount/dismount sub-command with the caller's type value.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_MOUNT_MANUAL_UP_DOWN, type});
    }

    public static void OnMountSkinFlag(string id)
    {
        // Sends the clear-skin-flag sub-command for a single skin id.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RIDE, new object[] { (int)MessageDefine.C2S_Mount_Sub_Msg.CS_RIDE_CLEAR_SKIN_FLAG, id});
    }

    #endregion

    #region PVP
    /// <summary>
    /// Has no sub-opcode. The list holds a source id and a target id, which are passed to every
    /// listener registered on onExchangeSuccess.
    /// </summary>
    public static void OnMsgExchangeSuccess(int nid, VarList args, object context)
    {
        int index = 0;
        int nSoureID = args.GetInt32(index++, 0);
        int nTargetID = args.GetInt32(index++, 0);
        onExchangeSuccess.ExecuteCalls(nSoureID, nTargetID);
    }

    /// <summary>
    /// Returns 0 when targetScene has no client template, 2 when the transfer is refused or handled
    /// another way, and 1 when a task prompt or map change is under way. The checks run in this
    /// order: qinggong movement, minimum level, combat state, task transfer, then scene kind. For
    /// example, a level 30 role going to a scene with LowLevel 40 sees the level message filled
    /// with 40 and gets 2 back.
    /// </summary>
    public static int Transfer(int targetScene, int taskID = 0)
    {
        SceneClient sc = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(targetScene);
        if (sc == null)
        {
            return 0;
        }

        DynamicUnit currentDynamicUnit = ObjectManager.mRole.mDynamicUnit;
        if (currentDynamicUnit != null && currentDynamicUnit.yMoveControl != null && currentDynamicUnit.yMoveControl.CheckQingGonging())
        {
            // This key is passed to ShowNoneSystemText as given, with no TextManager lookup.
            SystemText.ShowNoneSystemText("QingGongCanNotTransfer");
            return 2;
        }

        if (sc != null && ObjectManager.mRole.mLevel < sc.LowLevel)
        {
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("sys_info_tool_box_027"), sc.LowLevel));
            return 2;
        }

        // While fightState is 1, transfer is allowed only if the role holds at least one
        // offer-type quest. Otherwise the map message is shown and 2 is returned.
        if (ObjectManager.mRole.fightState == 1)
        {
            if (ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_OFFER).Count <= 0)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("sys_info_map_string4"));
                return 2;
            }
        }

        if (taskID != 0)
        {
            // A task transfer skips the scene-kind branch below. It returns 1 as soon as the
            // confirmation prompt is built, before the player answers.
            OnLogicTaskTransfer(targetScene, taskID);
            return 1;
        }
        
        //捕获玩家在场景中的公共驿站传送行为
        if (GameSceneManager.sceneID < GameConfigManager.GetIntVal("MaxNormalScene"))
        {
            // This branch runs only while the current scene id is below the MaxNormalScene config
            // value. The target's template script decides whether the destination is a guild
            // station.
            SceneMode sceneType = GameSceneManager.GetSceneType(sc.script);
            if (sceneType == SceneMode.GuildStation)    //本次传送是回到据点
            {
                // Going back to the guild station waits for the transfer slider and then calls
                // OnLogicEnterGuildStation. It still returns 2, not 1.
                ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(() => OnLogicEnterGuildStation());
                return 2;
            }
            else
            {
                // The map panel is closed first. The change-map request is sent only when the
                // slider's callback runs, not when Transfer returns.
                if (UIManager.HasPanel<MapPanel>())
                    UIManager.HidePanel(UIManager.GetPanelScript<MapPanel>());
                ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(() =>
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MAP, new object[] { (int)MapChangeMessage.SM_CHANGE_MAP, targetScene });
                });
                return 1;
            }
        }
        else
        {
            // Outside the normal scenes no transfer is sent. The leave-station message is shown
            // only when the role is not in follow state.
            if (!CRoleObject.followState)
                SystemText.ShowNoneSystemText(TextManager.GetUIString("LeaveGuildStation"));
            return 2;
        }
    }

    /// <summary>
    /// Builds a CANCEL_OK prompt on layer 3 from a pooled PromptType. A single-camp battle scene
    /// gets a fixed text, and any other scene gets a text naming its nation and scene. On OK the
    /// transfer slider plays and then OnLogicSwitchScene(taskID) runs, so targetScene only shapes
    /// the text.
    /// </summary>
    private static void OnLogicTaskTransfer(int targetScene, int taskID)
    {
        PromptType pt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        pt.layer = 3;
        pt.title = TextManager.GetString("UI_Tips");
        SceneClient sc = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(targetScene);
        if (sc == null)
            return;
        if (GameSceneManager.GetSceneType(sc.script) == SceneMode.SingleCampBattleScene)
        {
            pt.content = TextManager.GetString("sys_task_battleTransmit");//最终场景不显示地区和具体场景，直接传过去
        }
        else
        {
            pt.content = string.Format(TextManager.GetUIString("confirmTransfer"), MapConfigManager.GetNationNameAndSceneNameBySceneId(targetScene));
        }

        pt.style = PromptType.Style.CANCEL_OK;
        pt.callback_ok = delegate(PromptType p)
        {
            ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(
            () =>
            {
                OnLogicSwitchScene(taskID);
            });
        };
        // The filled PromptType is the single argument the SystemPrompt panel is created with.
        UIManager.CreatePanel<SystemPrompt>(true, new object[] { pt });
    }
    /// <summary>
    /// 预制体兑换
    /// </summary>
    /// <param name="exchangeId">桃金币兑换预制体的主键编号</param>
    public static void OnLogicExchange(int exchangeId, int exchangeCount)
    {
        // Unlike the other requests, this array carries no sub-command: the header alone
        // identifies the exchange, followed by the id and the count.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EXCHANGE_CAPITAL, new object[] { exchangeId, exchangeCount });
    }

    /// <summary>
    /// Refuses with PVP_Faild_01 when the target or its dynamic unit is missing. Refuses with
    /// PVP_Faild_02 when either the target or the player's own role is not on a walkable
    /// static-grid cell for its collision size. Only then is the target's name sent as a wide
    /// string.
    /// </summary>
    public static void RequestPVP(CGameObject obj)
    {
        if (obj == null || obj.mDynamicUnit == null)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("PVP_Faild_01"), PromptType.Style.OK);
            return;
        }

        if (!GameSceneManager.scene.isValidWalkForStaticGrid(obj.Position, obj.mDynamicUnit.collisionSize) || !GameSceneManager.scene.isValidWalkForStaticGrid(ObjectManager.mRole.Position, ObjectManager.mRole.mDynamicUnit.collisionSize))
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("PVP_Faild_02"), PromptType.Style.OK);
            return;
        }

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_INFORMAL_PVP, new object[] { (int)MsgInformalPVP.PVP_REQUEST, WideStr.Make(obj.Name) });
    }

    public static void ReplyPVP(string targetName, int reply)
    {
        // The target name is wrapped with WideStr.Make, as in RequestPVP, and the reply value is
        // sent unchanged.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_INFORMAL_PVP, new object[] { (int)MsgInformalPVP.PVP_REPLY, WideStr.Make(targetName), reply });
    }

    public static void GiveUpPVP()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_INFORMAL_PVP, new object[] {(int)MsgInformalPVP.PVP_GIVEUP});
    }

    /// <summary>
    /// Request, ready-time and work sub-commands go to the role with the index just past the
    /// sub-command. The fight result is parsed here, and any other sub-command is ignored.
    /// </summary>
    public static void OnResceivePVPMsg(int nid, VarList args, object context)
    {
        int index = 0;
        MsgInformalPVP subCmd = (MsgInformalPVP)args.GetInt32(index++, 0);
        switch (subCmd)
        {
            case MsgInformalPVP.PVP_REQUEST:
                ObjectManager.mRole.OnPVPRequest(args, index);
                break;
            case MsgInformalPVP.PVP_READY_TIME:
                ObjectManager.mRole.OnPVPReadyTime(args, index);
                break;
            case MsgInformalPVP.PVP_WORK:
                ObjectManager.mRole.OnPvpTime(args, index);
                break;
            case MsgInformalPVP.PVP_FIGHT_RESULT:
                OnPVPResult(args, index);
                break;
        }
    }

    /// <summary>
    /// The layout is a count followed by that many (name string, result int) pairs. Both fields of
    /// each pair are read before any check, so skipping a pair still keeps the index aligned. For
    /// example, size 2 with "A",1,"B",0 plays the win action on A and the defeat action on B. Names
    /// that are empty, not found, or have no ap are skipped.
    /// </summary>
    private static void OnPVPResult(VarList args, int index)
    {
        int size = args.GetInt32(index++, 0);
        for (int i = 0; i < size; ++i)
        {
            string role = args.GetString(index++, string.Empty);
            int result = args.GetInt32(index++, 0);

            if (!string.IsNullOrEmpty(role))
            {
                CGameObject obj = ObjectManager.FindObjectByName(role);
                if (obj != null && obj.ap != null)
                {
                    if (result == 1)
                    {
                        obj.DoAction(ActionName.AC_WIN);
                    }
                    else
                    {
                        obj.DoAction(ActionName.AC_Defeat);
                    }
                }
            }
        }

        // Runs after the loop in every case, including a count of 0.
        ObjectManager.mRole.OnPVPResult();
    }
    #endregion



    #region 伙伴系统
    /// <summary>
    /// Reads the partner sub-message at index 0. Each case reads only its own extra fields, and
    /// many cases only show an effect, a sound or a text.
    /// </summary>
    public static void OnPartnerMessageCallback(int nid, VarList args, object context)
    {
        int index = 0;
        int optype = args.GetInt32(index++, 0);
        switch(optype)
        {
            // 0 激活伙伴
            case (int)MessageDefine.SCPartnerMsg.ACTIVATE_PET_SUCCEED:
                PartnerPanel.Static_CreatePartnerShow(PartnerShowType.Active);
                break;
            case (int)MessageDefine.SCPartnerMsg.PET_SKILL_POINT_TIMER:
            {
                LogSystem.Log("PET_GET_SKILL_POINT_TIMER");
                // The skill-point timer is read as a 64-bit value. It reaches the skill sub-panel
                // only when both the partner panel and its skill sub-panel exist; otherwise it is
                // dropped.
                long skillPointTimer = args.GetInt64(index++, 0);

                PartnerPanel panel = UIManager.GetPanelScript<PartnerPanel>();
                if (panel != null)
                {
                    SubPartnerSkill subPanel = panel.GetSubUI<SubPartnerSkill>(PartnerPanel.SubPanelType.Skill);
                    if (subPanel != null)
                    {
                        subPanel.StartSkillPointTimer(skillPointTimer);
                    }
                }
                //伙伴技能点CD时间
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_CLEAR_CD_SUCCEED :
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RolePanel_FightClear"));
            break;
        // 1 等级提升
        case (int)MessageDefine.SCPartnerMsg.RISE_PET_LEVEL_SUCCEED:
            // Level and star rises play UI audio 132, and the step rise below plays 133.
            SoundControl.PlayUIAudio(132);
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerErrorLevelUpSuccess"));
            break;
        // 2 星级提升
        case (int)MessageDefine.SCPartnerMsg.RISE_PET_STAR_SUCCEED:
            SoundControl.PlayUIAudio(132);
            PartnerPanel.Static_CreatePartnerShow(PartnerShowType.Star);
            break;
        // 3 阶阶段提升
        case (int)MessageDefine.SCPartnerMsg.RISE_PET_STEP_SUCCEED:
            SoundControl.PlayUIAudio(133);
            // The step value comes before the pet id, and both are passed to the step show.
            int step = args.GetInt32(index++, 0);
            string petId = args.GetString(index++, string.Empty);
            PartnerPanel.Static_CreatePartnerShow(PartnerShowType.Step, step, petId);
        break;
        // 8 技能购买成功
        case (int)MessageDefine.SCPartnerMsg.PET_BUY_SKILL_POINT_SUCCEED :
            LogSystem.Log("PET_BUY_SKILL_SUCCEED");
        break;
        // 4 技能重铸成功
        case (int)MessageDefine.SCPartnerMsg.PET_RISE_SKILL_SUCCEED:
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerErrorSkillUpSuccess"));
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_JOUST_SUCCESS_REWARD:
            // Reads a type, an id and a param, then builds an award string headed by the
            // PartnerFriendValue config text F. For example, type 5, id a1 and param 2 give
            // "F:5,a1:2", while param 0 gives just "F:5".
            int type = args.GetInt32(index++, 0);
            string id = args.GetString(index++, string.Empty);
            int param = args.GetInt32(index++, 0);

            string fstr = GameConfigManager.GetStrVal("PartnerFriendValue");
            string makeup = string.Empty;
            if (param > 0)
            {
                makeup = string.Format("{0}:{1},{2}:{3}", fstr, type, id, param);
            }
            else
            {
                makeup = string.Format("{0}:{1}", fstr, type);
            }
            List<PackDataViewBaseItem> view = AwardManager.ConvertToList(makeup, true);
            
            // Any open award panel is hidden first, so only the new reward panel stays on screen.
            if (UIManager.GetPanelScript<TaskAwardPanel>() != null)
            {
                UIManager.GetPanelScript<TaskAwardPanel>().HideSelf();
            }
            UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { view, TaskAwardPanel.AwardType.getAward, true });
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_AWAKEN_SUCCESS:
            {
                PartnerPanel.Static_CreatePartnerShow(PartnerShowType.Awake);
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_AWAKEN_WEAPON_UPGRADE_SUCCESS:
            {
                PartnerPanel.Static_CreatePartnerShow(PartnerShowType.AwakeWeapon);
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_GRASP_CANCEL:
            {
                // The giftBaptizeSaveed flag is cleared on cancel and set when the save panel is
                // shown or a save succeeds.
                ObjectManager.mRole.giftBaptizeSaveed = false;
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_GRASP_SHOW_SAVE_PANEL:
            {
                ObjectManager.mRole.giftBaptizeSaveed = true;
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_GRASP_SUCCESS:
            {
                // The gift id comes before the gift book id in the list.
                string giftId = args.GetString(index++, string.Empty);
                string giftBookId = args.GetString(index++, string.Empty);
                ObjectManager.mRole.OnGiftBaptizeSuccess(giftId, giftBookId);
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_GRASP_SAVE_SUCCESS:
            {
                ObjectManager.mRole.giftBaptizeSaveed = true;
                ObjectManager.mRole.OnSuccessSaveGift();
            }
            break;
        // Engrave, unengrave and learn successes are accepted with no client-side work.
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_ENGRAVE_SUCCESS:
            {
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_UNENGRAVE_SUCCESS:
            {
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_LEARN_SUCCESS:
            {
            }
            break;
        case (int)MessageDefine.SCPartnerMsg.PET_TALENT_PET_REST_CD:
            {
                if (ObjectManager.mRole != null)
                {
                    // The state value is read only when a role exists. If it does not, the field
                    // stays unread, which is harmless because nothing is read after it.
                    int tempState = args.GetInt32(index++, 0);
                    ObjectManager.mRole.OnPartnerStateCDChange(tempState);
                }
            }
            break;
            default:
            break;
        }
    }

    /// <summary>
    /// Action for request partner message.
    /// </summary>
    /// <param name="petID">Pet I.</param>
    public static bool OnLogicRequestActivePartner(string petID)
    {
        // The partner requests each send a fixed numeric sub-command first, followed by their
        // arguments, and return SendCustom's bool. Activation uses 0.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 0, petID });
    }

    /// <summary>
    /// Request player free a partner from a partner slot
    /// </summary>
    /// <param name="partnerID">Pet create ID</param>
    /// <returns></returns>
    public static bool OnLogicRequestPartnerRest(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 8, partnerID });
    }
    
    public static bool OnLogicQueryPartnerSkill(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 4, partnerID});
    }

    public static bool OnLogicQueryPartnerSkillPoint()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 6 });
    }

    public static bool OnLogicRequestPartnerFight(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] {7, partnerID});
    }
    
    public static bool OnLogicRequestExchangeSeat(int leftIndex, int rightIndex)
    {
        // Sends the two seat indexes in left-then-right order.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] {9, leftIndex, rightIndex});
    }

    public static bool OnLogicRequestClearCD(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 10, partnerID });
    }

    public static bool OnLogicRequestRisePartnerSkill(string partnerID, string SkillID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 5, partnerID, SkillID });
    }

    public static bool OnLogicRequestPartnerStarUp(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 2, partnerID });

    }

    public static bool OnLogicRequestPartnerLevelUp(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 1, partnerID });
    }

    public static bool OnLogicRequestPartnerStepUp(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 3, partnerID });
    }

    public static bool OnLogicRequestPartnerVisit(int type, string partnerID, int times = 1)
    {
        // Sends one visit request per iteration and returns true whatever the sends report. A
        // times value of 0 or less sends nothing.
        for (int i = 0; i < times; i++)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 12, type, partnerID });
        }

        return true;
    }

    /// <summary>
    /// Request player join a partner to battle array
    /// </summary>
    /// <param name="partnerID">Pet create ID</param>
    /// <returns></returns>
    public static bool OnLogicRequestPartnerJoust(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 13, partnerID });
    }

    public static bool OnLogicRequestPartnerHelpOn(int index, string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 14, index, partnerID });
    }

    public static bool OnLogicRequestPartnerHelpOff(int index)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 15, index});
    }

    public static bool OnLogicRequestPartnerArrayOn(string id)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 16, id });
    }

    public static bool OnLogicRequestPartnerArrayOff(string id)
    {
        // Array removal uses 18 and array exchange below uses 17, so the codes do not follow
        // declaration order.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 18, id });
    }

    public static bool OnLogicRequestPartnerArrayExChange(string id, string changeid)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 17, id, changeid });
    }

    public static bool OnLogicRequestSetAutoArrayOn(int bAuto)
    {
        // bAuto is an int and is forwarded as is.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 19, bAuto });
    }
    public static bool OnLogicRequestPartnerAwake(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 20, partnerID });
    }
    public static bool OnLogicRequestPartnerAwakeSkilUp(string partnerID,string skillID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 21, partnerID, skillID });
    }
    /// <summary>
    /// This overload adds a count and uses sub-command 22, where the two-argument form uses 21.
    /// </summary>
    public static bool OnLogicRequestPartnerAwakeSkilUp(string partnerID, string skillID,int count)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 22, partnerID, skillID, count });
    }

    public static bool OnLogicRequestPartnerGraspGift(string partnerID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 23, partnerID });
    }

    public static bool OnLogicRequestPartnerLearnGiftSave(int result)
    {
        // The result value is forwarded unchanged after sub-command 24.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 24, result});
    }

    public static bool OnLogicRequestPartnerGiftEngrave(string partnerID, string giftID, int result)
    {
        // The partner id, gift id and result follow sub-command 25 in that order.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 25, partnerID, giftID, result });
    }

    public static bool OnLogicRequestPartnerLearnGift(string partnerID, string giftBookID)
    {
        // Learning a gift sends the partner id followed by the gift book id.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, new object[] { 26, partnerID, giftBookID });
    }
    #endregion




    #region 寻找助手
    /// <summary>
    /// Reads the PrincessBlessCustomS2C opcode. Three of the cases forward their fields to
    /// LimitActivityPanel, and each is dropped when that panel is not open.
    /// </summary>
    public static void OnPrincessBless(int nid, VarList args, object context)
    {
        int index = 0;
        MessageDefine.PrincessBlessCustomS2C optype = (MessageDefine.PrincessBlessCustomS2C)args.GetInt32(index++, 0);
        switch (optype)
        {
            case MessageDefine.PrincessBlessCustomS2C.PBS_S2C_BIG_REWARD_LIST:
                {
                    // A count comes first, followed by that many reward strings, which are
                    // collected in order.
                    int count = args.GetInt32(index++, 0);
                    string[] rewardList = new string[count];
                    for (int i = 0; i < rewardList.Length; i++)
                    {
                        rewardList[i] = args.GetString(index++, string.Empty);
                    }
                    LimitActivityPanel lap = UIManager.GetPanelScript<LimitActivityPanel>();
                    if (lap != null)
                    {
                        lap.GetAwardList(rewardList);
                    }
                }
                break;
            case MessageDefine.PrincessBlessCustomS2C.PBS_S2C_BLESS_INFO:
                {
                    // Fields in wire order: countday, count (raised to 0 if negative), a
                    // comma-separated content string, a start-time string and activeday. Only the
                    // number of content entries is kept: "a,b,c" gives 3, and an empty string
                    // gives 0. The panel receives the values in a different order from the wire.
                    int countday = args.GetInt32(index++, 0);
                    int count = args.GetInt32(index++, 0);
                    if (count < 0)
                    {
                        count = 0;
                    }
                    int counts = 0;
                    string content = args.GetString(index++, string.Empty);
                    if (!string.IsNullOrEmpty(content))
                    {
                        counts = content.Split(',').Length;
                    }
                    string starttime = args.GetString(index++, string.Empty);
                    int activeday = args.GetInt32(index++, 0);
                    LimitActivityPanel lap = UIManager.GetPanelScript<LimitActivityPanel>();
                    if (lap != null)
                    {
                        lap.PrincessWishInfo(countday, count, activeday, counts, starttime);
                    }
                }
                break;

            case MessageDefine.PrincessBlessCustomS2C.PBS_S2C_CONFIG_INFO:
                {
                    // Wire order is round, platform, start, end, interval, dates, outdate, reward.
                    // The panel call takes reward before dates and outdate.
                    int round = args.GetInt32(index++, 0);
                    int platform = args.GetInt32(index++, 0);
                    long starttime = args.GetInt64(index++, 0);
                    long endtime = args.GetInt64(index++, 0);
                    int Interval = args.GetInt32(index++, 0);
                    string dates = args.GetString(index++, string.Empty);
                    string outdate = args.GetString(index++, string.Empty);
                    int reward = args.GetInt32(index++, 0);
                    LimitActivityPanel lap = UIManager.GetPanelScript<LimitActivityPanel>();
                    if (lap != null)
                    {
                        lap.PrincessWishConfigInfo(round, platform, starttime, endtime, Interval, reward, dates, outdate);
                    }
                }
                break;

            case MessageDefine.PrincessBlessCustomS2C.PBS_S2C_STATE_NOTICE:
                // ShowPrincessEnter reads this list again from index 0 and skips the opcode
                // itself.
                UIManager.CallPanelFunc<PlayerMainPanel>(ShowPrincessEnter, args.Clone());
                break;

            case MessageDefine.PrincessBlessCustomS2C.PBS_S2C_APPLY_SUCCESS:
                // Reads nation, vip, phase and the player name. The chat line gets its nation text
                // from the key "Nation" followed by the number, so nation 2 gives "Nation2", and
                // has a partner-style link to PrincessWishPanel appended. A separate broadcast is
                // added as well.
                int nation = args.GetInt32(index++, 0);
                int vip = args.GetInt32(index++, 0);
                int phase = args.GetInt32(index++, 0);
                string playername = args.GetWideStr(index++, string.Empty);
                string msg = string.Format(TextManager.GetSysString("sys_Info_princess_wish_notice"), 
                    TextManager.GetUIString("Nation" + nation), ChatModule.GenerateVipName(vip, playername), phase);
                msg += string.Format(TextManager.GetUIString("ChatLinkAppendUrlPartner"), 4, "PrincessWishPanel");
                ChatModule.AddSpeechInfos(ChatType.System, TextManager.GetUIString("Chat_BtnSystem"), msg, 0, string.Empty, 0, 0, 0,
                    string.Empty, UtilTools.GetTotleSeconds(), 0, string.Empty, string.Empty, 0);
                string acrossmsg = string.Format(TextManager.GetSysString("sys_tip_princess_wish_notice"), playername, phase);
                SystemText.AddBroadcast(acrossmsg);
                break;
        }
    }

    /// <summary>
    /// Skips the opcode, reads the state result and shows it on the main panel. If the activity
    /// panel is open, a result of 3 shows a box whose OK hides that panel, and a result of 2
    /// re-queries both the bless info and the config so the panel refreshes.
    /// </summary>
    private static void ShowPrincessEnter(PanelLogic pl, params object[] args)
    {
        VarList list = (VarList)args[0];
        int index = 0;
        index++;
        int result = list.GetInt32(index++, 0);
        ((PlayerMainPanel)pl).ShowPricnessWish(result);
        if (result == 3)
        {
            if (UIManager.HasPanel<LimitActivityPanel>())
            {
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("PrincessWishPanel_Ranlottery03"),
                    PromptType.Style.OK, (args2) =>
                    {
                        UIManager.HidePanel(UIManager.GetPanelScript<LimitActivityPanel>());
                    });
            }
        }
        else if (result == 2)
        {
            if (UIManager.HasPanel<LimitActivityPanel>())
            {
                MessageHandler.OnClientQueryMyBlessInfo();
                MessageHandler.OnClientQueryBlessConfigInfo();
            }
        }
    }

    public static bool OnClientQueryBlessConfigInfo()
    {
        // Sends only the config-query sub-command. The reply arrives as PBS_S2C_CONFIG_INFO.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_PRINCESS_BLESS, new object[]{ (int)MessageDefine.PrincessBlessCustomC2S.PBS_C2S_QUERY_CONFIG });
    }

    public static bool OnClientQueryMyBlessInfo()
    {
        // Sends only the bless-query sub-command. The reply arrives as PBS_S2C_BLESS_INFO.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_PRINCESS_BLESS, new object[] { (int)MessageDefine.PrincessBlessCustomC2S.PBS_C2S_QUERY_BLESS });
    }
    #endregion
}
