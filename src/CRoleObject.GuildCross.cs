/*
 * Keeps client-side state for the guild cross battle and the mail box on the role object, and
 * routes item links to UI panels. Group slots in groupList are padded with empty members. A move
 * between groups fills the target's first empty slot and pushes the vacated slot to the end of its
 * source list. Server VarList payloads for map buildings, players and buffs are decoded into the
 * shared mapObjects map, and each change is pushed to CrossMapObjectCallBack subscribers. Mail
 * messages are dispatched by a leading type code to handlers that update mMailsData and then fire
 * updateMail.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Pads groups 0 through GCFMaxGroupNum, which is max + 1 groups, with empty slots until each
    /// holds GCFGroupPlayerNum members. groupList must already hold that many groups, or the index
    /// throws. Example: with max 3 and a player number of 5, a group with 2 members gets 3 empty
    /// slots appended, and a group already at 5 or more is left as it is.
    /// </summary>
    public void AddEmptyMember()
    {
        int count = GetGuildCrossConst(GuildCrossConsts.GCFMaxGroupNum);
        for (int i = 0; i < count + 1; i++)
        {
            GroupData gData = groupList[i];
            int playerNum = GetGuildCrossConst(GuildCrossConsts.GCFGroupPlayerNum);
            // Starting at the current count means only the missing slots are appended, after any
            // occupied ones.
            for (int j = gData.memberList.Count; j < playerNum; j++)
            {
                GroupMemberData memberData = new GroupMemberData();
                memberData.isEmpty = true;
                gData.memberList.Add(memberData);
            }
        }
    }

    /// <summary>
    /// Returns the first slot flagged empty in the given group. It returns null when the index is
    /// past the end of the list or when no slot is free. Moved and exited members are pushed to the
    /// end, so free slots stay after occupied ones, and the first free slot is the next to fill.
    /// </summary>
    public GroupMemberData GetFirstEmptyMember(int groupIndex)
    {
        if (groupList.Count <= groupIndex)
        {
            return null;
        }
        List<GroupMemberData> tempList = groupList[groupIndex].memberList;
        for (int i = 0; i < tempList.Count; i++)
        {
            if (tempList[i].isEmpty)
            {
                return tempList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Searches every group for a slot whose playerName matches and returns that group, or null.
    /// Unlike GetMemberByPlayerName, it does not skip slots flagged empty.
    /// </summary>
    public GroupData GetGroupData(string playerName)
    {
        for (int i = 0; i < groupList.Count; i++)
        {
            List<GroupMemberData> tempList = groupList[i].memberList;
            for (int j = 0; j < tempList.Count; j++)
            {
                if (playerName.Equals(tempList[j].playerName))
                {
                    return groupList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the occupied slot for playerName in one group. Empty slots are skipped, so a name
    /// left in a vacated slot is never matched.
    /// </summary>
    public GroupMemberData GetMemberByPlayerName(int groupIndex, string playerName)
    {
        if (groupList.Count <= groupIndex)
        {
            return null;
        }
        List<GroupMemberData> tempList = groupList[groupIndex].memberList;
        for (int i = 0; i < tempList.Count; i++)
        {
            if (!tempList[i].isEmpty && tempList[i].playerName.Equals(playerName))
            {
                return tempList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Moves a player between groups without allocating. It calls Clone on the target's first empty
    /// slot with the source slot, then flags the source slot empty and moves it to the end of the
    /// source list, so occupied slots stay ahead of free ones. Nothing changes when the player is
    /// not in sourceGroup or the target group has no free slot.
    /// </summary>
    public void AdjustGroupMember(string playerName, int sourceGroup, int targetGroup)
    {
        GroupMemberData tData = GetMemberByPlayerName(sourceGroup, playerName);
        if (tData == null)
        {
            return;
        }
        GroupMemberData target = GetFirstEmptyMember(targetGroup);
        if (target == null)
        {
            return;
        }
        target.Clone(tData);
        tData.isEmpty = true;
        List<GroupMemberData> tempList = groupList[sourceGroup].memberList;
        tempList.Remove(tData);
        tempList.Add(tData);
        // Counts and battle values are shifted after the slot change. tData still holds its
        // battleValue here, because flagging it empty does not clear its other fields in this
        // code.
        groupList[sourceGroup].memberCount--;
        groupList[sourceGroup].MinusBattleValue(tData.battleValue);
        groupList[targetGroup].memberCount++;
        groupList[targetGroup].AddBattleValue(tData.battleValue);
        // The cached mGroupData follows the local role only when the moved player is that role.
        // When there is no local role, the name compared is string.Empty.
        string mPlayerName = string.Empty;
        if (ObjectManager.mRole != null)
        {
            mPlayerName = ObjectManager.mRole.Name;
        }

        if (mPlayerName.Equals(playerName))
        {
            mGroupData = groupList[targetGroup];
        }
    }

    /// <summary>
    /// Marks the first totalGroupCount groups open and never clears openStatus on the others.
    /// totalGroupCount must be below groupList.Count, or a warning is logged and nothing is marked.
    /// Example: with 4 groups, a count of 4 is rejected, while 3 opens groups 0 to 2.
    /// </summary>
    public void OpenGroup(int totalGroupCount)
    {
        if (totalGroupCount >= groupList.Count)
        {
            LogSystem.LogWarning(new object[] { "Out of range!--->", totalGroupCount, ">", groupList.Count });
            return;
        }

        for (int i = 0; i < totalGroupCount; i++)
        {
            groupList[i].openStatus = true;
        }
    }

    /// <summary>
    /// Takes a player out of matching in one group. The slot is flagged empty, memberCount drops,
    /// and the slot goes to the end of the list as in AdjustGroupMember. A player not found in that
    /// group is ignored.
    /// </summary>
    public void ExitMatch(string playerName, int sourceGroup)
    {
        GroupMemberData tData = GetMemberByPlayerName(sourceGroup, playerName);
        if (tData == null)
        {
            return;
        }
        tData.isEmpty = true;
        List<GroupMemberData> tempList = groupList[sourceGroup].memberList;
        groupList[sourceGroup].memberCount--;
        tempList.Remove(tData);
        tempList.Add(tData);
    }

    /// <summary>
    /// Sends the two GVG battle main-info requests, sub-codes 1 then 2, only while dataInited is
    /// false and the local role exists and has a guild name. dataInited is not set here, so
    /// repeated calls send again until something else sets it.
    /// </summary>
    public void RequestMainInfo()
    {
        if (!dataInited)
        {
            CRoleObject user = ObjectManager.mRole;
            if (user == null)
            {
                return;
            }
            // check guild is null;
            if (string.IsNullOrEmpty(user.GuildName))
            {
                return;
            }
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, new object[] { 1 });
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, new object[] { 2 });
        }
    }

    /// <summary>
    /// Sets promoted once the role has a guild name, a positive thisWeekCount and enrollmentStatus
    /// 1. Once it is true, nothing here resets it, so later calls do nothing.
    /// </summary>
    public void OpenPropmot()
    {
        if (!promoted)
        {
            if (string.IsNullOrEmpty(GuildName))
            {
                return;
            }
            if (guildMemberData.thisWeekCount <= 0)
            {
                return;
            }
            if (guildMemberData.enrollmentStatus != 1)
            {
                return;
            }
            promoted = true;
        }
    }

    /// <summary>
    /// Resets mateResult to 0 whenever guildMemberData exists and its enrollmentStatus is non-zero.
    /// </summary>
    public void SetMateStatus()
    {
        if (guildMemberData != null && guildMemberData.enrollmentStatus != 0)
        {
            mateResult = 0;
        }
    }

    /// <summary>
    /// Panel callback that fills the SystemPrompt with an OK-only match-result message. The
    /// PromptType is taken from the object pool and handed to UpdateContent.
    /// </summary>
    public void OnCallMateResultPrompt(PanelLogic view, params object[] args)
    {
        SystemPrompt sp = view as SystemPrompt;
        if (sp != null)
        {
            PromptType promptType = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            promptType.layer = 3;
            promptType.title = TextManager.GetString("UI30108");
            promptType.content = TextManager.GetUIString("UIGVG_Star_003");
            promptType.style = PromptType.Style.OK;
            sp.UpdateContent(promptType);
        }
    }

    /// <summary>
    /// Shows the match-result prompt only when enrollmentStatus is 4, mateResult is non-zero and
    /// the local group's groupType is not 1. The panel is created first so that CallPanelFunc can
    /// reach it to fill in its content.
    /// </summary>
    public void PrompotMateResult()
    {
        if (guildMemberData.enrollmentStatus == 4 && mateResult != 0 && mGroupData != null && mGroupData.groupType != 1)
        {
            UIManager.CreatePanel<SystemPrompt>(true, new object[] { });
            UIManager.CallPanelFunc<SystemPrompt>(OnCallMateResultPrompt);
        }
    }

    /// <summary>
    /// True when the current scene ID equals the CrossGuildSceneID config value, parsed as an int
    /// with 0 passed as the IntParse fallback.
    /// </summary>
    public bool BInCrossGuildScene()
    {
        int curMapID = GameSceneManager.sceneID;
        int targetMapID = UtilTools.IntParse(GameConfigManager.GetConfigDataById("CrossGuildSceneID"), 0);
        return curMapID == targetMapID;
    }
    /// <summary>
    /// Panel callback that fills SystemPrompt with a cancel/OK message whose OK button is wired to
    /// OpenGuildCrossPanel.
    /// </summary>
    public void OnCallSystemPrompt(PanelLogic view, params object[] args)
    {
        SystemPrompt sp = view as SystemPrompt;
        if (sp != null)
        {
            PromptType promptType = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            promptType.layer = 3;
            promptType.title = TextManager.GetString("UI30108");
            promptType.content = TextManager.GetUIString("UIGVG_Star_001");
            promptType.style = PromptType.Style.CANCEL_OK;
            promptType.callback_ok = OpenGuildCrossPanel;
            sp.UpdateContent(promptType);
        }
    }

    private void OpenGuildCrossPanel(PromptType data)
    {
    }

    public void OpenGuildAllocate()
    {
    }

    private void OpenGuildAllocate(PanelLogic view, params object[] args)
    {
    }

    /// <summary>
    /// Reads a guild-cross constant from the GameConfigData template, keyed by the enum member's
    /// name, so enum names must match the template keys. The value is parsed with 0 given as the
    /// IntParse fallback.
    /// </summary>
    public int GetGuildCrossConst(GuildCrossConsts key)
    {
        int retVal = 0;
        retVal = UtilTools.IntParse(TemplateManager.GetTemplateData<GameConfigData>().GetTemplate(key.ToString()).Value, 0);
        return retVal;
    }

    /// <summary>
    /// Static reset. It clears on_rank_callbacks, then empties the calls of each callback set in
    /// global_rank_callbacks, walked in mList order, before clearing that map.
    /// </summary>
    public static void Init()
    {
        on_rank_callbacks.Clear();
        int count = global_rank_callbacks.Count;
        for (int i = 0; i < count; ++i)
        {
            if (global_rank_callbacks[global_rank_callbacks.mList[i]] != null)
            {
                global_rank_callbacks[global_rank_callbacks.mList[i]].ClearCalls();
            }
        }
        global_rank_callbacks.Clear();
    }

    /// <summary>
    /// Drops every map-object subscriber and every cached map object. Either may be null, and each
    /// is skipped if so.
    /// </summary>
    public void ClearGCFMapObject()
    {
        if (CrossMapObjectCallBack != null)
        {
            CrossMapObjectCallBack.ClearCalls();
        }
        if (mapObjects != null)
        {
            mapObjects.Clear();
        }
    }

    /// <summary>
    /// Replays each cached map object to the new callback before registering it, so a late
    /// subscriber starts from the current state. Null callbacks are ignored.
    /// </summary>
    public void AddGCFMapObjectCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback == null)
        {
            return;
        }

        int count = mapObjects.Count;
        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                callback(mapObjects[mapObjects.mList[i]]);
            }
        }

        CrossMapObjectCallBack.AppendCalls(callback);
    }

    public void RemoveGCFMapObjectCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback == null)
        {
            return;
        }
        CrossMapObjectCallBack.RemoveCalls(callback);
    }

    /// <summary>
    /// Re-sends every cached map object to the subscribers, with one ExecuteCalls per object in
    /// mList order.
    /// </summary>
    public void RefershGCFMapObjectData()
    {
        int count = mapObjects.Count;
        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                if (CrossMapObjectCallBack != null)
                {
                    CrossMapObjectCallBack.ExecuteCalls(new object[] { mapObjects[mapObjects.mList[i]] });
                }
            }
        }
    }

    /// <summary>
    /// Decodes building records from index onward. Each record is one Int32 that SplitByte breaks
    /// into four signed bytes: type, id, dead and camp. The id selects a GVG_building entry, whose
    /// Key becomes the mapObjects key and whose position is used. The object is created on first
    /// sight, updated in place after that, and pushed to subscribers.
    /// </summary>
    public void OnCrossMapObjectCallBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        if (args == null)
        {
            return;
        }
        int count = args.GetCount();
        while (index < count)
        {
            sbyte type = 0;
            sbyte id = 0;
            sbyte dead = 0;
            sbyte camp = 0;
            // index advances before the template check. A record with an unknown id is skipped
            // with its single entry consumed, so the next record still lines up.
            int value = args.GetInt32(index++);
            MathUtils.SplitByte((uint)value, ref type, ref id, ref dead, ref camp);
            GCFObjTypes t = (GCFObjTypes)type;
            // Because id is an sbyte, building ids range from -128 to 127.
            int tID = id;            
            GVGBuildingTpl tData = TemplateManager.GetTemplateData<GVGBuildingData>().GetMapBuildingPositionData(tID);
            string ID = tID.ToString();
            if (tData == null)
            {
                LogSystem.LogError(new object[] { "Not Find ", t.ToString(), "  id = ", tID, " in GVG_building.XML" });
                continue;
            }
            ID = tData.Key;            
            float x = tData.PosX;
            float z = tData.PosZ;
            int d = (int)dead;
            int c = (int)camp;
            GCFMapObject tObj = null;
            // Reusing the object by key keeps references held by subscribers valid across updates.
            mapObjects.TryGetValue(ID,out tObj);
            if (tObj == null)
            {
                tObj = new GCFMapObject();
                mapObjects[ID] = tObj;
            }
            tObj.objectID = ID;
            tObj.type = t;
            tObj.camp = c;
            tObj.dead = d;
            tObj.x = x;
            tObj.z = z;

            if (CrossMapObjectCallBack != null)
            {
                CrossMapObjectCallBack.ExecuteCalls(new object[] { tObj });
            }
        }
    }

    /// <summary>
    /// Decodes player records of three entries each. The first entry is the object ID string. The
    /// second is an Int32 split into two shorts, dead and camp. The third is an Int32 split into
    /// two shorts, x and z, in tenths of a unit.
    /// </summary>
    public void OnCrossMapPlayerCallBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        if (args == null)
        {
            return;
        }
        int count = args.GetCount();
        while (index < count)
        {
            string objID = args.GetString(index++);
            short dead = 0;
            short camp = 0;
            int value = args.GetInt32(index++);
            MathUtils.SplitShort((uint)value, ref dead, ref camp);
            int d = dead;
            int c = camp;
            float x = 0;
            float z = 0;
            short xx = 0;
            short zz = 0;
            int pos = args.GetInt32(index++);
            MathUtils.SplitShort((uint)pos, ref xx, ref zz);
            x = xx;
            z = zz;
            // Positions arrive scaled by ten. Example: xx 1234 and zz -56 give x 123.4 and z -5.6.
            x /= 10;
            z /= 10;
            GCFMapObject tObj = null;
            // Players are keyed by their own ID string, not by a template key.
            mapObjects.TryGetValue(objID,out tObj);
            if (tObj == null)
            {
                tObj = new GCFMapObject();
                mapObjects[objID] = tObj;
            }
            tObj.objectID = objID;
            tObj.type = GCFObjTypes.GVG_OBJ_TYPE_PLAYER;
            tObj.camp = c;
            tObj.dead = d;
            tObj.x = x;
            tObj.z = z;

            if (CrossMapObjectCallBack != null)
            {
                CrossMapObjectCallBack.ExecuteCalls(new object[] { tObj });
            }
        }
    }

    /// <summary>
    /// Decodes buff records of three entries each: a config string, an Int32 split into the buff id
    /// and a dead flag, and a countdown Int32. The id selects a GVG_buff entry that supplies the
    /// key and position. camp is always 0 for buffs.
    /// </summary>
    public void OnCrossMapBuffDataCallBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        if (args == null)
        {
            return;
        }
        int count = args.GetCount();
        while (index < count)
        {
            float x = 0;
            float z = 0;
            string config = args.GetString(index++);
            int value = args.GetInt32(index++);
            short dead = 0;
            short did = 0;
            // The order here is did, then dead, unlike the dead/camp order used for players.
            MathUtils.SplitShort((uint)value, ref did, ref dead);
            int dID = did;
            string objID = "BUFF-" + dID;
            GVGBuffTpl tData = TemplateManager.GetTemplateData<GVGBuffData>().GetMapBuffPositionData(dID);
            // The countdown is read before the template check, so a skipped record still consumes
            // all three of its entries.
            int countTime = args.GetInt32(index++);
            if (tData == null)
            {
                LogSystem.LogError(new object[] { "Not Find GVG_OBJ_TYPE_BUFF,  id = ", dID, " in GVG_buff.XML" });
                continue;
            }
            x = tData.x;
            z = tData.z;
            objID = tData.Key;
            int d = (int)dead;
            GCFMapObject tObj = null;
            mapObjects.TryGetValue(objID, out tObj);
            if (tObj == null)
            {
                tObj = new GCFMapObject();
                mapObjects[objID] = tObj;
            }
            tObj.objectID = objID;
            tObj.type = GCFObjTypes.GVG_OBJ_TYPE_BUFF;
            tObj.camp = 0;
            tObj.dead = d;
            tObj.x = x;
            tObj.z = z;
            tObj.config = config;
            tObj.SetCountDown(countTime);

            if (CrossMapObjectCallBack != null)
            {
                CrossMapObjectCallBack.ExecuteCalls(new object[] { tObj });
            }
        }
    }

    /// <summary>
    /// Keeps one helper entry per name. An existing entry with the same name is removed and the new
    /// one appended, so it moves to the end.
    /// </summary>
    public void AddHelper(HelperData data)
    {
        HelperData tHelper = HelperDatas.Find(x => x.name == data.name);
        if (tHelper != null)
        {
            HelperDatas.Remove(tHelper);
        }
        HelperDatas.Add(data);
    }

    public List<HelperData> GetHelperInfo()
    {
        // Keeps helpers recorded less than 60 seconds ago by Time.realtimeSinceStartup and drops
        // older ones from HelperDatas for good. The returned list is the same object now stored in
        // HelperDatas.
        List<HelperData> retList = HelperDatas.FindAll(x => { return Time.realtimeSinceStartup - x.time < 60; });
        HelperDatas = retList;
        return retList;
    }

    public void ClearAllHelperInfo()
    {
        HelperDatas.Clear();
    }

    /// <summary>
    /// 带颜色和等级的名字
    /// </summary>
    public string GetColorName(ItemInfo itemInfo)
    {
        // For equipment, the name key is strID with the character at position 9 replaced by '0';
        // for example "ABCDEFGHIJKL" becomes "ABCDEFGHI0KL". An equipment ID of ten characters or
        // fewer leaves id as string.Empty. Other items use strID unchanged.
        string id = string.Empty;
        if (itemInfo.IsEquip)
        {
            char[] chars = itemInfo.strID.ToCharArray();
            if (chars.Length > 9)
            {
                chars[9] = '0';
                id = new string(chars);
            }
        }
        else 
        { 
            id = itemInfo.strID; 
        }

        // The looked-up name is a format string, filled with iLimitLevel times UIShowLevelTimes
        // and wrapped in a rich-text color tag built from nameColor.
        return string.Format("<color={0}>{1}</color>", itemInfo.nameColor, System.SystemEx.FormatEx(TextManager.GetNameString(id), new object[] { itemInfo.iLimitLevel * UIHelp.UIShowLevelTimes }));
    }

    /// <summary>
    /// 设置颜色
    /// </summary>
    public string GetColor(ItemInfo itemInfo, string str)
    {
        if (itemInfo.IsEquip == true)
        {
            char[] chars = itemInfo.strID.ToCharArray();
            if (chars.Length > 9)
            {
                chars[9] = '0';
            }
        }
        // Wraps str in a rich-text color tag using the item's nameColor.
        return string.Format("<color={0}>{1}</color>", itemInfo.nameColor, str);
    }

    /// <summary>
    /// Same name lookup as GetColorName, without the color tag.
    /// </summary>
    public string GetName(ItemInfo itemInfo)
    {
        string id = string.Empty;
        if (itemInfo.IsEquip)
        {
            char[] chars = itemInfo.strID.ToCharArray();
            if (chars.Length > 9)
            {
                chars[9] = '0';
                id = new string(chars);
            }
        }
        else
        {
            id = itemInfo.strID;
        }
        return System.SystemEx.FormatEx(TextManager.GetNameString(id), new object[] { itemInfo.iLimitLevel * UIHelp.UIShowLevelTimes });
    }

    //背包中的物品是否可以整理， 可以整理就是不需要整理
    public bool GetRidOfItem(PackDataViewBaseItem packItem)
    {
        // Returns true when the item cannot be taken further. That is the case for a jewel with no
        // template of the same item type one level higher. It is also the case for a compose entry
        // with an empty target ID or a target UtilsProp cannot resolve, and for an item with no
        // compose entry. Example: a level 3 jewel returns false only if a level 4 jewel of its
        // type exists.
        if (packItem.itemInfo is JewelItemInfo)
        {
            JewelItemInfo jewelInfo = packItem.itemInfo as JewelItemInfo;
            JewelItemInfo nextJewelInfo = TemplateManager.GetTemplateData<JewelData>().Query(info =>
            {
                return (jewelInfo.iItemType == info.iItemType && (jewelInfo.iLevel + 1) == info.iLevel);
            }
            );
            if (nextJewelInfo == null)
            {
                return true;
            }
        }
        else if (TemplateManager.GetTemplateData<ItemComposeData>().HasTemplate(packItem.itemInfo.strID))
        {
            ItemCompose compose = TemplateManager.GetTemplateData<ItemComposeData>().GetTemplate(packItem.itemInfo.strID);
            if (string.IsNullOrEmpty(compose.ID) || UtilsProp.GetItemInfo(compose.ID) == null)
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the UI target named by funcPanel. param is read differently per case: as an int, a
    /// scene ID, or colon-separated ints. itemID is an optional item. Unknown names fall to the
    /// default and are opened as a panel by that name. After the switch, HideTip closes open tip
    /// panels but keeps the item tip for LinkPanel and Empty. Cases that return early skip HideTip.
    /// </summary>
    public void GoToEvent(GameObject linkObj, string funcPanel, string itemID, string param)
    {
        switch (funcPanel)
        {
            case "SecretCloneEnterPanel":
                // param is used both as a string scene ID and parsed as an int. With no clone
                // record, the link object is switched to its Closed state instead of opening a
                // panel.
                SecretItemTpl mTpl_ = ObjectManager.mRole.GetDataBySceneID(param);
                CloneSceneRecordItem mData_ = ObjectManager.mRole.cloneSceneRecordData.QueryCloneSceneDataBySceneID(UtilTools.IntParse(param));
                if (mData_ != null)
                {
                    UIManager.CreatePanel(funcPanel, true, new object[] { mTpl_, mData_ });
                }
                else if (linkObj != null)
                {
                    linkObj.FindChild("Closed").SetActive(true);
                    linkObj.FindChild("Button").SetActive(false);
                }
                break;
            case "SkillPanel":
                // param is either "view" or "view:sub"; for example "2:5" opens SkillPanel with 2
                // and 5. The Life view is blocked until the Meridian function is active.
                string[] skillParams = param.Split(':');
                //技能面板做判断，玩家技能经验是否开启
                if (skillParams.Length >= 1 && int.Parse(skillParams[0]) == (int)SkillViewType.Life)
                {
                    CRoleObject skillRole = ObjectManager.mRole;
                    if (!skillRole.CheckFuncActivity(CRoleObject.FuncType.Meridian, false))
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetString("ItemTipPanel_UseTip"));//功能未开启不能开启生活技能
                        return;
                    }
                }
                if (skillParams.Length == 2)
                    UIManager.CreatePanel<SkillPanel>(true, new object[] { int.Parse(skillParams[0]), int.Parse(skillParams[1]) });
                else
                    UIManager.CreatePanel<SkillPanel>(true, new object[] { int.Parse(skillParams[0]) });
                break;
            case "AuctionPanel":
                CRoleObject role_ = ObjectManager.mRole;
                if (role_.mLevel < GameConfigManager.GetIntVal("AuctionOpenLevel"))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("AuctionNotOpen"));
                    return;
                }
                // A param of 0 together with an item ID opens the auction for that item. Otherwise
                // param is passed as an int.
                if (int.Parse(param) == 0 && !string.IsNullOrEmpty(itemID))
                {
                    OpenAuctionPanel(UtilsProp.GetItemInfo(itemID));
                }
                else
                {
                    OpenAuctionPanel(int.Parse(param));
                }
                break;
            case "BossPanel":
            case "DailyZonePanel":
                UIManager.CreatePanel(funcPanel, true, new object[] { int.Parse(param) });
                break;
            case "MountPanel":
                string[] mountParams = param.Split(':');
                // MountPanel takes "a:b". Anything with fewer than two parts opens at 0, 0.
                if (mountParams.Length >= 2)
                {
                    UIManager.PresentMountPanel(int.Parse(mountParams[0]), int.Parse(mountParams[1]));
                }
                else
                {
                    UIManager.PresentMountPanel(0, 0);
                }
                break;
            case "EquipPanel":
                // When the character panel is closed, it is created on the tab from param, plus
                // the forging template's PosLimit when itemID has such a template. When it is
                // already open, OnClickEquip is called on the existing script, with PosLimit or 1
                // as the first argument.
                if (!UIManager.HasPanel<CharacterMainPanel>())
                {
                    if (!string.IsNullOrEmpty(itemID) && TemplateManager.GetTemplateData<EquipForgingData>().HasTemplate(itemID))
                    {
                        UIManager.CreatePanel<CharacterMainPanel>(true, new object[] 
                        { 
                            (CharacterMainPanel.EquipPanelTab)int.Parse(param), 
                            TemplateManager.GetTemplateData<EquipForgingData>().GetTemplate(itemID).PosLimit 
                        });
                    }
                    else
                    {
                        UIManager.CreatePanel<CharacterMainPanel>(true, new object[] 
                        { 
                            (CharacterMainPanel.EquipPanelTab)int.Parse(param) 
                        });
                    }
                }
                else if (!string.IsNullOrEmpty(param))
                {
                    if (!string.IsNullOrEmpty(itemID) && TemplateManager.GetTemplateData<EquipForgingData>().HasTemplate(itemID))
                    {
                        UIManager.GetPanelScript<CharacterMainPanel>().OnClickEquip(TemplateManager.GetTemplateData<EquipForgingData>().GetTemplate(itemID).PosLimit, int.Parse(param));
                    }
                    else
                    {
                        UIManager.GetPanelScript<CharacterMainPanel>().OnClickEquip(1, int.Parse(param));
                    }
                }
                else
                {
                    UIManager.GetPanelScript<CharacterMainPanel>().OnClickEquip(1);
                }
                break;
            case "CharacterPanel":
                UIManager.CreatePanel<CharacterMainPanel>(true, new object[] { (CharacterTab)int.Parse(param) });
                break;
            case "ShopPanel":
                UIManager.CreatePanel(funcPanel, true, new object[] { (ShopTab)int.Parse(param) });
                break;
            case "CampBattleInfoPanel":
                UIManager.CreatePanel<CampPanel>(true, new object[] { int.Parse(param) });
                break;
            case "Border":
                MessageHandler.Transfer(GameConfigManager.GetIntVal("BorderSceneId"), 0);
                break;
            case "PartnerPanel":
                // With an item ID, the second argument is -1. Otherwise an empty ID and the parsed
                // param are passed.
                if (!string.IsNullOrEmpty(itemID))
                {
                    CreatePartnerPanel4TianGe(itemID, -1);
                }
                else
                {
                    CreatePartnerPanel4TianGe(string.Empty, int.Parse(param));
                }
                break;

            case "Escort":
                UIManager.CreatePanel<EscortPanel>(true, new object[0]);
                break;
            case "DailyTask":
                MessageHandler.OnLogicAcceptTask(TaskType.Type.QUEST_TYPE_DAILY);
                break;
            case "LinkPanel":
                // An open ItemTipPanel is refreshed rather than recreated, which is why HideTip
                // keeps the item tip for this case.
                if (UIManager.HasPanel<ItemTipPanel>())
                {
                    object[] parameters = new object[] { UtilsProp.GetItemInfo(itemID), false };
                    UIManager.GetPanelScript<ItemTipPanel>().RefreshTipPanel(parameters);
                }
                else
                {
                    UIManager.CreatePanel<ItemTipPanel>(true, new object[] { UtilsProp.GetItemInfo(itemID), false });
                }
                break;
            case "MarkerPanel":
                CRoleObject role = ObjectManager.mRole;
                // With no active mark, a message is shown and break is used rather than return, so
                // HideTip still runs.
                if (string.IsNullOrEmpty(role.activeMarkID))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("MarkLock"));
                    break;
                }
                UIManager.CreatePanel(funcPanel, true, new object[0]);
                break;
            case "CampPanel":
                UIManager.CreatePanel<CampPanel>(true, new object[] { (CampPanel.CampTab)int.Parse(param) });
                break;
            case "ComposePanel":
                // Opens ComposePanel on the first pack entry holding itemID, or with no arguments
                // when no entry is found.
                List<PackDataViewBaseItem> packList = Instance.Get<PackageDataView>().GetListByItemId(itemID);
                if (packList != null && packList.Count > 0)
                {
                    UIManager.CreatePanel<ComposePanel>(true, new object[] { packList[0] });
                }
                else
                {
                    UIManager.CreatePanel<ComposePanel>(true, new object[] { });
                }
                break;
            case "PayShoppingPanel":
                // A bare "tab" gets 0 as the second argument, while "tab:n" passes n.
                string[] parametersSplit = param.Split(':');
                if (parametersSplit.Length == 1) //默认限购，容错为1
                {
                    UIManager.CreatePanel<PayShoppingPanel>(true, new object[] { (ShopPanelTab)int.Parse(param), 0, itemID });
                }
                else
                {
                    UIManager.CreatePanel<PayShoppingPanel>(true, new object[] { (ShopPanelTab)int.Parse(parametersSplit[0]), int.Parse(parametersSplit[1]), itemID });
                }
                break;
            case "GuildListPanel":
                // Players without a guild get the guild list. Others get their guild info on the
                // tab given by param.
                if (string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
                {
                    UIManager.CreatePanel<GuildListPanel>(true, new object[] { });
                }
                else
                {
                    UIManager.CreatePanel<GuildInfoPanel>(true, new object[] { int.Parse(param) });
                }
                break;
            case "HangUp":
                OnHangUpEvent();
                break;
            case "TeamWanted":
                //跳页前先隐藏之前的页面
                UIManager.HideAllPanelAboveNormal();
                ObjectManager.mRole.OnClickActivity(TemplateManager.GetTemplateData<ActivityData>().GetTemplate(int.Parse(param)));
                break;
            case "ActivityPanel":
                UIManager.CreatePanel<ActivityPanel>(true, new object[] { int.Parse(param) });
                break;
            case "LimitActivityPanel":
                UIManager.CreatePanel<LimitActivityPanel>(true, new object[] { int.Parse(param) });
                break;
            case "WonderfulActivityPanel":
                UIManager.CreatePanel<WonderfulActivityPanel>(true, new object[] { int.Parse(param) });
                break;
            case "Empty":
                break;
            default:
                UIManager.CreatePanel(funcPanel, true, new object[] { });
                break;
        }
        HideTip(funcPanel != "LinkPanel" && funcPanel != "Empty");
    }

    /// <summary>
    /// 取消Tip枚举方式
    /// </summary>
    public void HideTip(bool bHideItemTip = true)
    {
        // Equip and bianstone tips are always hidden. The item tip is hidden only when
        // bHideItemTip is true.
        if (UIManager.HasPanel<EquipTipPanel>())
            UIManager.GetPanelScript<EquipTipPanel>().HideSelf();
        if (UIManager.HasPanel<ItemTipPanel>() && bHideItemTip)
            UIManager.GetPanelScript<ItemTipPanel>().HideSelf();
        if (UIManager.HasPanel<BianstoneTipPanel>())
            UIManager.GetPanelScript<BianstoneTipPanel>().HideSelf();
    }

    /// <summary>
    /// 挂机事件
    /// </summary>
    private void OnHangUpEvent()
    {
        //跳页前先隐藏之前的页面
        UIManager.HideAllPanelAboveNormal();

        /*屏蔽禁止挂机地图*/
        if (GameSceneManager.sceneID == 401 || GameSceneManager.sceneID >= 500)
        {
            SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_info_hangup_failed"));
            return;
        }

        // point and sceneID start as zero and the current scene, and the branch below overwrites
        // them with the chosen target.
        Vector3 point = Vector3.zero;
        int sceneID = GameSceneManager.sceneID;
        //查找配置中的挂机点
        List<HangUpPointTpl> points = TemplateManager.GetTemplateData<HangUpPointData>().GetPointsByScene(GameSceneManager.sceneID);
        // With no points in this scene, the first configured point across all scenes is used,
        // together with its own scene ID, so the path may lead to another scene. GetAll must then
        // return at least one entry.
        if (points.Count == 0)
        {
            HangUpPointTpl firstHangUpPoint = TemplateManager.GetTemplateData<HangUpPointData>().GetAll()[0];
            point = firstHangUpPoint.PositionVec;
            sceneID = firstHangUpPoint.SceneID;
        }
        else
        {
            // Nearest-point search. Because shortest starts at 0, i == 0 seeds it with the first
            // distance. Example: distances 8, 3 and 5 pick the second point.
            float shortest = 0;
            for (int i = 0; i < points.Count; i++)
            {
                float dist = Vector3.Distance(ObjectManager.mRole.Position, points[i].PositionVec);
                if (dist < shortest || i == 0)
                {
                    shortest = dist;
                    point = points[i].PositionVec;
                }
            }
        }
        // Starts pathfinding to the chosen point in the chosen scene, which is passed as its ID
        // string.
        FindRoadTool.FindPath(sceneID.ToString(), point, 2f, null, null, 0, true);
    }

    #region 邮件数据请求

    public void RequestMailData()
    {
        // Sub-code 1 asks the server for the mail list.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SYSTEM_MAIL, new object[] { 1 });
    }

    /// <summary>
    /// Dispatches a mail message by its first Int32, and each handler is given the index just past
    /// that code. Type 2 clears the cache before rebuilding it. Type 8 plays the new-mail sound,
    /// re-requests the list and notifies newMailReceive.
    /// </summary>
    public void OnMailMessageCallback(int nid, Galletro.Client.Core.Util.VarList args, object text)
    {
        int index = 0;
        int type = args.GetInt32(index++);
        switch (type)
        {
            case 2:
                mMailsData.Clear();
                OnGetMailList(index, args, type);
                break;
            case 3:
                OnDeleteMail(index, args, type);
                break;
            case 4:
                OnDeleteAllMails(index, args, type);
                break;
            case 5:
                OnGetAttachments(index, args);
                break;
            case 6:
                OnGetAllAttachments(index, args);
                break;
            case 7:
                OnReadMail(index, args);
                break;
            case 1:
                // Type 1 skips one entry and echoes the next Int32 back in a sub-code 2 request,
                // with 1 as its second value.
                index++;
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SYSTEM_MAIL, new object[] { 2, 1, args.GetInt32(index++) });
                break;
            case 8:
                SoundControl.PlayUIAudio((int)UISoundEnum.MAIL_RECEIVED_TIP);
                RequestMailData();
                newMailReceive.ExecuteCalls(new object[0]);
                break;
        }
    }

    /// <summary>
    /// Reads mailCount and fieldNum, then reads the fields of record i at absolute positions 3 +
    /// field + i * fieldNum. This matches startIndex only because type, count and fieldNum take
    /// entries 0 to 2. Example: with fieldNum 7, mail 1 starts at entry 10 and its sender is at 11.
    /// A fieldNum above the seven fields read makes the stride skip the extra fields.
    /// </summary>
    private void OnGetMailList(int startIndex, Galletro.Client.Core.Util.VarList args, int type)
    {
        int mailCount = args.GetInt32(startIndex++);
        int fieldNum = args.GetInt32(startIndex++);
        for (int i = 0; i < mailCount; i++)
        {
            MailData mailData = new MailData();
            mailData.index = args.GetString(3 + 0 + i * fieldNum);
            if (string.IsNullOrEmpty(mailData.index))
            {
                // An empty index is replaced with "ErrorFlag" before it is used as the cache key.
                mailData.index = "ErrorFlag";
            }
            mailData.sender = args.GetString(3 + 1 + i * fieldNum);
            mailData.sendTime = args.GetInt64(3 + 2 + i * fieldNum);
            mailData.title = args.GetString(3 + 3 + i * fieldNum);
            mailData.isRead = args.GetInt32(3 + 4 + i * fieldNum);
            mailData.hasAttachment = args.GetInt32(3 + 5 + i * fieldNum);
            mailData.isReceived = args.GetInt32(3 + 6 + i * fieldNum);
            mailData.isSelect = 0;
            mMailsData.Add(mailData.index, mailData);
        }
        if (updateMail != null)
        {
            updateMail.ExecuteCalls(new object[0]);
        }
        UpdateMailPanel(type);
    }

    /// <summary>
    /// The reply carries the mail index and a status. Only status 1 removes the mail and refreshes
    /// the panel and listeners; any other status leaves the cache unchanged.
    /// </summary>
    private void OnDeleteMail(int startIndex, Galletro.Client.Core.Util.VarList args, int type)
    {
        string index = args.GetString(startIndex++);
        int success = args.GetInt32(startIndex++);
        switch (success)
        {
            case 1:
                RemoveMail(index);
                UpdateMailPanel(type);
                if (updateMail != null)
                {
                    updateMail.ExecuteCalls(new object[0]);
                }
                break;
            case 0:
                break;
            case 2:
            case 3:
            default:
                break;
        }
    }

    private void OnDeleteAllMails(int startIndex, Galletro.Client.Core.Util.VarList args, int type)
    {
        // The status is the number of deleted mail indices that follow. A status of 0 shows a
        // no-mail message, unless the friend panel's isAllBtnClick flag is set, in which case the
        // flag is cleared instead. Example: status 2 removes the indices at startIndex and
        // startIndex + 1.
        int success = args.GetInt32(startIndex++);
        if (success == 0)
        {
            FriendPanel friendPanel = UIManager.GetPanelScript<FriendPanel>();
            if (friendPanel != null)
            {
                if (!friendPanel.isAllBtnClick)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetString("MailPanel_NoMailDelete"));
                }
                else
                {
                    friendPanel.isAllBtnClick = false;
                }
            }
        }
        for (int i = 0; i < success; i++)
        {
            string index = args.GetString(startIndex + i);
            RemoveMail(index);
        }
        if (updateMail != null)
        {
            updateMail.ExecuteCalls(new object[0]);
        }
        UpdateMailPanel(type);
    }

    /// <summary>
    /// Status 1 marks the cached mail received, refreshes it in the panel and shows its award from
    /// the cached capital and items. Listeners are notified on status 1 even when the mail is not
    /// cached.
    /// </summary>
    private void OnGetAttachments(int startIndex, Galletro.Client.Core.Util.VarList args)
    {
        string index = args.GetString(startIndex++);
        int success = args.GetInt32(startIndex++);
        switch (success)
        {
            case 1:
                MailData hasGetMailAwrds;
                if (mMailsData.TryGetValue(index, out hasGetMailAwrds))
                {
                    hasGetMailAwrds.isReceived = 1;
                    ReadMailInMailPanel(hasGetMailAwrds);

                    List<PackDataViewBaseItem> mailAwards = AwardManager.ConvertToList(hasGetMailAwrds.capital, hasGetMailAwrds.items);
                    ShowAward(mailAwards);
                }
                if (updateMail != null)
                {
                    updateMail.ExecuteCalls(new object[0]);
                }
                break;
            case 0:
                break;
            case 2:
            default:
                break;
        }
    }

    /// <summary>
    /// Each claimed mail takes three entries (index, capital, items), so record i starts at
    /// startIndex + 3i. Example: count 2 with startIndex 2 reads entries 2 to 4 and then 5 to 7.
    /// Awards from cached mails are merged into one list and shown once, and indices not in the
    /// cache are skipped.
    /// </summary>
    private void OnGetAllAttachments(int startIndex, Galletro.Client.Core.Util.VarList args)
    {
        List<PackDataViewBaseItem> totleAwards = new List<PackDataViewBaseItem>();
        int count = args.GetInt32(startIndex++);
        for (int i = 0; i < count; i++)
        {
            string index = args.GetString(startIndex + i * 3);
            MailData mailData;
            if (mMailsData.TryGetValue(index, out mailData))
            {
                mailData.isReceived = 1;
                mailData.isRead = 1;
                mailData.capital = args.GetString(startIndex + 1 + i * 3);
                mailData.items = args.GetString(startIndex + 2 + i * 3);
                ReadMailInMailPanel(mailData);
                CombineAward(totleAwards, AwardManager.ConvertToList(mailData.capital, mailData.items));
            }
        }
        ShowAward(totleAwards);
    }

    /// <summary>
    /// Merges awards by strID. A match adds the award's stackNumber onto the existing entry.
    /// Otherwise the award object itself is appended, so later merges change that object's
    /// stackNumber.
    /// </summary>
    void CombineAward(List<PackDataViewBaseItem> totleAwards, List<PackDataViewBaseItem> awards)
    {
        for (int i = 0; i < awards.Count; i++)
        {
            PackDataViewBaseItem item = CheckItemHave(totleAwards, awards[i]);
            if (item != null)
            {
                item.stackNumber += awards[i].stackNumber;
            }
            else
            {
                totleAwards.Add(awards[i]);
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with the same strID, or null.
    /// </summary>
    PackDataViewBaseItem CheckItemHave(List<PackDataViewBaseItem> totleAwards, PackDataViewBaseItem award)
    {
        foreach (PackDataViewBaseItem event1 in totleAwards)
        {
            if (event1.itemInfo.strID.Equals(award.itemInfo.strID))
            {
                return event1;
            }
        }
        return null;
    }

    /// <summary>
    /// 邮件阅读状态
    /// </summary>
    private void OnReadMail(int startIndex, Galletro.Client.Core.Util.VarList args)
    {
        // Only success 1 carries data. It holds the index, then sender, existTime, sendTime, type,
        // title, text, capital, items, isRead and isReceived, in that fixed order. Listeners are
        // notified before the mail panel is refreshed. For a mail missing from the cache, the
        // remaining fields are not read.
        int success = args.GetInt32(startIndex++);
        if (success == 1)
        {
            string index = args.GetString(startIndex++);
            MailData mailData;
            if (mMailsData.TryGetValue(index, out mailData))
            {
                mailData.sender = args.GetString(startIndex++);
                mailData.existTime = args.GetInt64(startIndex++);
                mailData.sendTime = args.GetInt64(startIndex++);
                mailData.type = args.GetInt32(startIndex++);
                mailData.title = args.GetString(startIndex++);
                mailData.text = args.GetString(startIndex++);
                mailData.capital = args.GetString(startIndex++);
                mailData.items = args.GetString(startIndex++);
                mailData.isRead = args.GetInt32(startIndex++);
                mailData.isReceived = args.GetInt32(startIndex++);
                if (updateMail != null)
                {
                    updateMail.ExecuteCalls(new object[0]);
                }
                ReadMailInMailPanel(mailData);
            }

        }
    }
    #endregion  
}
