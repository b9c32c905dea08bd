/*
 * Handles the player role's mail removal and mail panel refresh, template lookups for marks and
 * attribute names, mount stats and red-dot checks, server replies for mounts and PVP, and bag
 * updates that drive the fast-use panel and automatic equipment smelting. Server messages arrive
 * as a VarList and a start index, and their fields are read in a fixed order. The mount skin list
 * handler rebuilds mountSkinItemDatas, and the skin, unlock and fight-power checks read that cache
 * together with template data. Bag changes reach OnPackDataUpdataCallBack only after InitPackage
 * registers it with PackageDataView. It then passes each change to every delegate in
 * packDataUpdataCallBack, which includes OnFastUseCallBack. OnFastUseCallBack fills the fast-use
 * collections on PackageDataView and opens or refreshes FastUsePanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using GameStruct;

//角色玩家（主角）

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// 删除游戏角色的邮件
    /// </summary>
    /// <param name="mainIndex"></param>
    /// <returns></returns>
    bool RemoveMail(string mainIndex)
    {
        // Returns true only when the key exists. On a missing key nothing changes: the panel's
        // removed count is not bumped and no updateMail callbacks run.
        if (mMailsData.ContainsKey(mainIndex))
        {
            // The removed-mail counter goes up only when the friend panel is open, so removals
            // made while it is closed are not counted by the panel.
            FriendPanel friendPanel = UIManager.GetPanelScript<FriendPanel>();
            if (friendPanel != null)
            {
                friendPanel.AddRemoveMailCount(1);
            }
            mMailsData.Remove(mainIndex);
            // The updateMail listeners run after the entry is removed, so they see the dictionary
            // without this mail.
            if (updateMail != null)
            {
                updateMail.ExecuteCalls();
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 更新邮件的界面表现
    /// </summary>
    /// <param name="type"></param>
    void UpdateMailPanel(int type)
    {
        // Hands the whole mMailsData dictionary and the type to the panel, which rebuilds its view
        // from them. Nothing happens when the panel isn't open.
        FriendPanel friendPanel = UIManager.GetPanelScript<FriendPanel>();
        if (friendPanel != null)
        {
            friendPanel.UpdateMailData(mMailsData, type);
        } 
    }
    /// <summary>
    /// 收件箱界面：点击读取某一封邮件的回调
    /// </summary>
    /// <param name="mailData">mailData.</param>
    void ReadMailInMailPanel(MailData mailData)
    {
        FriendPanel friendPanel = UIManager.GetPanelScript<FriendPanel>();
        if (friendPanel != null)
        {
            friendPanel.OnReadMail(mailData);
        }
    }
    /// <summary>
    /// 打开领取邮件奖励界面
    /// </summary>
    /// <param name="list">List.</param>
    void ShowAward(List<PackDataViewBaseItem> list)
    {
        // An empty reward list returns without opening the award panel. A null list would throw on
        // Count.
        if(0 == list.Count)
		{
			return;	
		}	
        // The panel receives three arguments in this order: the reward list, the mail-reward award
        // type, and a true flag.
        UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { list, TaskAwardPanel.AwardType.mailReward, true });
    }
    #region 配置数据
    /// <summary>
    /// 获取头衔列表 
    /// </summary>
    public static List<Mark> GetMarkList()
    {
        MarkData markData = TemplateManager.GetTemplateData<MarkData>();
        // ToList builds a new list, so callers can add or remove entries without changing the
        // template data.
        return markData.data.ToList();
    }

    /// <summary>
    /// 获取头衔 
    /// </summary>
    public static Mark GetMarkByID(string id)
    {
        MarkData markData = TemplateManager.GetTemplateData<MarkData>();
        // Returns null when the mark table isn't available or has no entry for id, so callers must
        // check for null.
        if (markData != null && markData.HasTemplate(id))
        {
            return markData.GetTemplate(id);
        }
        return null;
    }

    /// <summary>
    /// 获取头衔外观
    /// </summary>
    public static TplMarkApperance GetMarkSkinById(string id)
    {
        MarkApperanceData markData = TemplateManager.GetTemplateData<MarkApperanceData>();

        // As with marks, returns null when the appearance table is missing or lacks the id.
        if (markData != null && markData.HasTemplate(id))
        {
            return markData.GetTemplate(id);
        }
        return null;
    }
    /// <summary>
    /// 获取属性名字 
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string getAttrNameByType(AttrType type)
    {
        // Types without a case here, such as Str, Dex, Sta and NULL, return an empty string rather
        // than a localized name.
        string name = string.Empty;
        switch (type)
        {
            case AttrType.HP:
                name = TextManager.GetUIString("HPAdd");
                break;
            case AttrType.ATT:
                name = TextManager.GetUIString("AttackAdd");
                break;
            case AttrType.DEF:
                name = TextManager.GetUIString("DefendAdd");
                break;
            case AttrType.CRITICAL:
                name = TextManager.GetUIString("CritAdd");
                break;
            case AttrType.DOD:
                name = TextManager.GetUIString("AttackText");
                break;
            case AttrType.HIT:
                name = TextManager.GetUIString("HitAdd");
                break;
            case AttrType.THOUGH:
                name = TextManager.GetUIString("TougAdd");
                break;
            case AttrType.MISS:
                name = TextManager.GetUIString("MissAdd");
                break;
            default:
                break;
        }
        return name;
    }
    /// <summary>
    /// 获取属性类型
    /// </summary>
    /// <param name="att"></param>
    /// <returns></returns>
    public static AttrType getAttType(string att)
    {
        // Comparisons are exact and case-sensitive, and a null att throws. Any unmatched string
        // gives AttrType.NULL, so "hpadd" maps to NULL while "HPAdd" maps to HP.
        if (att.Equals("HPAdd"))
            return AttrType.HP;
        if (att.Equals("AttackAdd"))
            return AttrType.ATT;
        if (att.Equals("DefendAdd"))
            return AttrType.DEF;
        if (att.Equals("CritAdd"))
            return AttrType.CRITICAL;
        if (att.Equals("DOD"))
            return AttrType.DOD;
        if (att.Equals("HitAdd"))
            return AttrType.HIT;
        if (att.Equals("TougAdd"))
            return AttrType.THOUGH;
        if (att.Equals("MissAdd"))
            return AttrType.MISS;
        if (att.Equals("Str"))
            return AttrType.Str;
        if (att.Equals("Dex"))
            return AttrType.Dex;
        if (att.Equals("Sta"))
            return AttrType.Sta;
        return AttrType.NULL;
    }
    #endregion

    #region 坐骑
    /// <summary>
    /// 获取 伴侣Id
    /// </summary>
    public string loverId
    {
        get
        {
            // id starts empty, so if QueryPropString doesn't write to it the role is treated as
            // having no partner.
            string id = string.Empty;
            mDataObject.QueryPropString("Lovers", ref id);
            return id;
        }
    }
    /// <summary>
    /// 获取 伴侣名称
    /// </summary>
    public string loverName
    {
        get
        {
            string name = string.Empty;
            // loverId is a property and is re-queried on every comparison. The loop doesn't break,
            // so if several friend records share the id, the name of the last one wins. A partner
            // missing from the friend records gives an empty name.
            if (!string.IsNullOrEmpty(loverId))
            {
                var datas = ObjectManager.mRole.friendRecord.GetAllData().Values.ToList();
                foreach (FriendRecordItem item in datas)
                {
                    if (item.id == loverId)
                    {
                        name = item.name;
                    }
                }
            }

            return name;
        }
    }
    /// <summary>
    /// 获取 婚际状态
    /// </summary>
    public int marryState
    {
        get
        {
            // Starts at MarryFalse, so a role without a LoversState property reports not married.
            int state = (int)(MarryState.MarryFalse);
            mDataObject.QueryPropInt("LoversState", ref state);
            return state;
        }
    }
    /// <summary>
    /// 获取坐骑属性包
    /// </summary>
    public PropPackNew GetMountPack(int strPropKey)
    {
        // A missing pack id logs an error that includes the id and returns null. Callers such as
        // GetMountPropPack pass that null on.
        if (TemplateManager.GetTemplateData<MountAttributePackData>().HasTemplate(strPropKey))
        {
            return TemplateManager.GetTemplateData<MountAttributePackData>().GetTemplate(strPropKey);
        }
        else
        {
            LogSystem.LogError(" Dont Have Mount Package!  ID:" + strPropKey);
        }
        return null;
    }
    public void GetMountPropPack(string mountID, int level, int stepLevel, ref PropPackNew propPack)
    {
        // propPack is replaced first, so the caller always loses the pack it passed in. An unknown
        // mount yields an empty pack, while a known mount whose pack id has no template yields
        // null.
        propPack = new PropPackNew();
        PropPackNew baseProp = new PropPackNew();

        MountClientTpl mountTemp = TemplateManager.GetTemplateData<MountClientData>().GetMountClient(mountID);
        if (mountTemp != null)
        {
            // The pack id is built from the template's base id, plus stepLevel times 1000, plus
            // level. For example, base 20000 with step 3 and level 7 gives 23007. Levels of 1000
            // or more would overlap the next step's ids. int.Parse throws if baseAddPackge is not
            // a number.
            int mountPackID = int.Parse(mountTemp.baseAddPackge) + stepLevel * 1000 + level;
            baseProp = GetMountPack(mountPackID);
            if (baseProp != null)
                propPack = baseProp;
            else
                propPack = null;
        }
        else
        {
            LogSystem.Log("MountManager Dont Have MountClient!   ID：" + mountID);
        }
    }
    public void GetMountSkinPropPack(string skinID, ref PropPackNew propPack, bool isActive = true)
    {//激活和基础
        MountSkinClientTpl mountSkin = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(skinID);
        // An unknown skin returns at once and leaves propPack as the caller passed it.
        if (mountSkin == null)
        {
            return;
        }
        PropPackNew AcPack = new PropPackNew();
        // With isActive, the activation pack is merged into a fresh empty pack, so a missing
        // activation pack still gives an empty pack rather than null. Without it, the base pack is
        // returned directly and can be null.
        if (isActive)
        {
            PropPackNew acProp = GetMountPack(mountSkin.actAddPackge);
            if (acProp != null)
            {
                AcPack = AcPack.CombinePack(acProp);
            }
        }
        else
        {
            AcPack = GetMountPack(mountSkin.addPackge);
        }
        propPack = AcPack;
    }
    /// <summary>
    /// 骑乘按钮点击响应
    /// </summary>
    public void OnRideBtnClick()
    {
        // The guards run in this order: dead, no owned mounts, CantMove set to 1, a ride already
        // pending (mReadyRide), a skill playing. The CantMove case shows the same tip as owning no
        // mount.
        if (Dead)
        {
            return;
        }
        //判断是否有可以骑乘的坐骑
        if (Instance.Get<MountDataView>().mountDataViewObjectItems.Count <= 0)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_NoGet"), PromptType.Style.FAILED);
            return;
        }
        //判断是否是不能移动状态，不可以移动的时候不能骑乘
        int iscant = 0;
        mDataObject.QueryPropInt("CantMove", ref iscant);
        if (iscant == 1)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_NoGet"), PromptType.Style.FAILED);
            return;
        }
        if (mReadyRide)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("MountRidingTip"), PromptType.Style.FAILED);
            return;
        }
        if (IsPlaySkill)
        {
            return;
        }
        // Dismounting is sent without checking combat. Mounting is refused while FightState is 1
        // or more. Either way this only sends a request; the riding state changes when the server
        // answers.
        if (isOnMount)
        {
            MessageHandler.OnMountRideUPDown((int)OpType.op_Down);
        }
        else
        {
            int i = 0;
            mDataObject.QueryPropInt("FightState", ref i);
            if (i >= 1)
            {
                SystemText.ShowMsgTips(TextManager.GetUIString("FightMountRidingTip"), PromptType.Style.FAILED);
                return;
            }
            MessageHandler.OnMountRideUPDown((int)OpType.op_Up);
        }
    }
    public MessageDefine.MountSkinItemData GetNoRemoteSkinDataByID(string skinID)
    {
        MessageDefine.MountSkinItemData getTPlMountSkin = null;
        // Looks only in the local skin cache that OnMsgMountSkinList fills. Returns null for skins
        // the player doesn't own.
        if (mountSkinItemDatas.TryGetValue(skinID, out getTPlMountSkin))
        {
            return getTPlMountSkin;
        }
        return null;
    }
    /// <summary>
    /// 获取当前激活的普通皮肤数据
    /// </summary>
    /// <returns></returns>
    public MountSkinClientTpl GetNoActiveSkin()
    {
        // Returns the template of the first cached skin whose state is above zero, in the
        // dictionary's enumeration order. Returns null when no skin is active or the template is
        // missing.
        foreach (MessageDefine.MountSkinItemData skinData in mountSkinItemDatas.Values)
        {
            if (skinData.state > 0)
            {
                return TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(skinData.skinID);
            }
        }
        return null;
    }
    #region 坐骑的提示规则判断
    /// <summary>
    /// 是否可以继续喂养坐骑 指定色阶
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public bool CanFeed(int color)
    {
        // count starts as the amount already fed at this color. For colors 1 to 3 it becomes the
        // remaining allowance: VIP maximum minus amount fed. With a maximum of 10 and 7 fed, 3
        // remain and feeding is allowed. ColorLv4 is unlimited. Any other color keeps the fed
        // amount, so it passes only when something was fed before.
        int count = ObjectManager.mRole.rideFeedRecordData.GetFeedNumByColor(color);
        switch ((FeedItemT)color)
        {
            case FeedItemT.ColorLV1:
                int palyerColor1 = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_mount_feed_num1", ObjectManager.mRole.VipLevel);
                count = palyerColor1 - count;
                break;
            case FeedItemT.ColorLV2:
                int palyerColor2 = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_mount_feed_num2", ObjectManager.mRole.VipLevel);
                count = palyerColor2 - count;
                break;
            case FeedItemT.ColorLV3:
                int palyerColor3 = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_mount_feed_num3", ObjectManager.mRole.VipLevel);
                count = palyerColor3 - count;
                break;
            case FeedItemT.ColorLv4:
                count = int.MaxValue;
                break;
            default:
                break;
        }
        // A positive allowance is not enough on its own. The active mount's step must also be
        // below totalStep, the step cap.
        return count > 0 && Instance.Get<MountDataView>().GetActiveRemoteMount().stepLevel < this.totalStep;
    }
    /// <summary>
    /// 坐骑是否有一键喂养食物, 一键喂养规则： 有什么喂什么
    /// </summary>
    /// <returns></returns>
    public bool CanFeed()
    {
        var mountData = Instance.Get<MountDataView>();
        var _ActivieData = mountData.GetActiveRemoteMount();
        // No active mount, or a mount already at totalStep, means nothing can be fed.
        if (_ActivieData == null || _ActivieData.stepLevel >= totalStep)
            return false;
        // Checks the feed items in feedItemIds order and stops at the first one that is in the bag
        // and still allowed for its color. An item with no info is treated as color 0.
        foreach (var item in feedItemIds)
        {
            var info = UtilsProp.GetItemInfo(item, 0);
            int iColorLevel = info != null ? info.iColorLevel : 0;
            int count = ObjectManager.mRole.GetItemCountByItemId(item);
            if (count > 0 && CanFeed(iColorLevel))
                return true;
        }
        return false;
    }
    /// <summary>
    /// 是否能升级坐骑技能
    /// </summary>
    /// <returns></returns>
    public bool CanUpgradeMountSkill()
    {

        // Walks the mount template's skills in order. The first skill still at level 0 decides the
        // result outright: unlock items must be enough and the mount step must reach unlockStep.
        // Skills after it are not checked.
        MountDataViewObjectItem _ActivieData = Instance.Get<MountDataView>().GetActiveRemoteMount();
        if (_ActivieData == null)
            return false;
        MountClientTpl mct = TemplateManager.GetTemplateData<MountClientData>().GetMountClient(_ActivieData.mountId);
        for (int i = 0; i < mct.skills.Count; i++)
        {
            string skillID = mct.skills[i].SkillId;
            int current = ObjectManager.mRole.passiveSkillRecordData.GetActiveMountSkillLevel(skillID);
            if (current == 0)
            {
                var mount_skill_unlock = TemplateManager.GetTemplateData<MountSkillUnlockData>().GetMountSkillUnlockConfig(skillID);
                int _NeedNum = mount_skill_unlock.needNum;
                string item_id = mount_skill_unlock.itemId;
                int ownedCount = ObjectManager.mRole.GetItemCountByItemId(item_id);
                var _ActivieData1 = Instance.Get<MountDataView>().GetActiveRemoteMount();
                return ownedCount >= _NeedNum && _ActivieData1.stepLevel >= mount_skill_unlock.unlockStep;
            }
            else
            {
                // The next-level config key is the skill id followed by the next level number; for
                // example, a skill at level 2 looks up its id followed by "3". If no config
                // exists, which happens at max level, the skill is skipped.
                var mount_skill_config = TemplateManager.GetTemplateData<MountSkillConfigData>().GetMountSkillConfig(skillID + (current + 1).ToString());
                if (mount_skill_config != null)
                {
                    int gold = mount_skill_config.needGoldCoin;
                    int mount_skill_item_need_Num = mount_skill_config.needNum;
                    int _MountSkillItemActive = ObjectManager.mRole.GetItemCountByItemId(mount_skill_config.itemId);
                    // An upgrade needs three things: enough upgrade items, enough copper (MCopper)
                    // for the gold cost, and a mount step strictly above the skill's current
                    // level. A step 3 mount can raise a level 2 skill but not a level 3 one.
                    bool _Can = _MountSkillItemActive >= mount_skill_item_need_Num
                        && ObjectManager.mRole.moneyData.MCopper >= gold
                        && _ActivieData.stepLevel > current;
                    if (_Can)
                        return _Can;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 是否有新皮肤
    /// </summary>
    /// <returns></returns>
    public bool CanHaveNewSkin()
    {
        foreach (MessageDefine.MountSkinItemData skindata in mountSkinItemDatas.Values)
        {
            // A newSkinFlag of 0 marks a skin as new, so any such cached skin lights the
            // indicator.
            if (skindata.newSkinFlag == 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 对应的皮肤条页上是否有新皮肤
    /// </summary>
    /// <param name="normalSkin"></param>
    /// <param name="advanceSkin"></param>
    public void CanHaveNewSkin(out bool normalSkin, out bool advanceSkin)
    {
        // Both flags are cleared first. Skin templates with source 0 set normalSkin and those with
        // source 1 set advanceSkin. Other sources and missing templates are ignored.
        normalSkin = advanceSkin = false;
        foreach (MessageDefine.MountSkinItemData skindata in mountSkinItemDatas.Values)
        {
            if (skindata.newSkinFlag == 0)
            {
                MountSkinClientTpl tempMedal = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(skindata.skinID);
                if (tempMedal != null)
                {
                    if (tempMedal.source == 0)
                    {
                        normalSkin = true;
                    }
                    else if (tempMedal.source == 1)
                    {
                        advanceSkin = true;
                    }
                }
            }
        }
    }
    public bool CanHaveUnlockMount()
    {
        // Returns true as soon as any skin template passes CanHaveUnLockMountSkin, so the cost
        // depends on where the first unlockable skin sits.
        MountSkinClientTpl[] skins = TemplateManager.GetTemplateData<MountSkinClientData>().GetAll();
        foreach (MountSkinClientTpl skintpl in skins)
        {
            if (!CanHaveUnLockMountSkin(skintpl.id))
                continue;
            else return true;
        }
        return false;
    }
    public bool CanHaveUnLockMountSkin(string skinid)
    {
        // Only skins not already in the owned cache are candidates. Beyond that, the unlock
        // template must exist and unlockFee must be present.
        if (ObjectManager.mRole.GetNoRemoteSkinDataByID(skinid) == null)
        {
            MountSkinUnlockTpl unLockTpl = TemplateManager.GetTemplateData<MountSkinUnlockData>().GetUnlockSkin(skinid);
            if (unLockTpl != null)
            {
                // cost is expected as item id and count separated by a colon; fee is split the
                // same way, and its second part is the coin amount.
                string[] cost = unLockTpl.unlockItems.Split(':');//消耗1001:1
                if (string.IsNullOrEmpty(unLockTpl.unlockFee))
                {
                    return false;
                }
                string[] fee = unLockTpl.unlockFee.Split(':');//消耗金币2:8000
                long chargon = ObjectManager.mRole.moneyData.MCopper;

                // Copper must be strictly greater than the fee, so holding exactly the fee amount
                // fails.
                if (chargon > long.Parse(fee[1]))
                { 
                    // When the skin has a prerequisite, that skin must already be owned before the
                    // item cost counts. Without one, the cost string must split into exactly two
                    // parts.
                    if (!string.IsNullOrEmpty(unLockTpl.preSkinId))
                    {
                        MessageDefine.MountSkinItemData preSkinData = ObjectManager.mRole.GetNoRemoteSkinDataByID(unLockTpl.preSkinId);
                        if (preSkinData != null)
                        {
                            if (ObjectManager.mRole.HaveEnoughItem(cost[0], UtilTools.IntParse(cost[1], 0), false))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (cost.Length == 2)
                        {
                            if (ObjectManager.mRole.HaveEnoughItem(cost[0], UtilTools.IntParse(cost[1], 0), false))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
    #endregion
    #region 坐骑接收消息的响应
    /// <summary>
    /// 坐骑皮肤列表消息
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountSkinList(Galletro.Client.Core.Util.VarList args, int index)
    {
        // The first field at index is skipped, then a count is read, followed by count triples of
        // skin id, state and new flag. The cache is cleared first, so it mirrors exactly what the
        // server sent.
        index++;
        int count = args.GetInt32(index++, 0);
        mountSkinItemDatas.Clear();
        for (int i = 0; i < count; i++)
        {
            MessageDefine.MountSkinItemData skinData = new MessageDefine.MountSkinItemData();
            skinData.skinID = args.GetString(index++, string.Empty);
            skinData.state = args.GetInt32(index++, 0);
            skinData.newSkinFlag = args.GetInt32(index++, 0);
            mountSkinItemDatas.Add(skinData.skinID, skinData);
        }
        // The mount panel is refreshed only if it exists, so a closed panel rereads the cache when
        // it next opens.
        if (UIManager.HasPanel<MountPanel>())
        {
            UIManager.GetPanelScript<MountPanel>().SkinChangCallback();
        }
    }
    /// <summary>
    /// 坐骑换皮肤回复
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountSkinChange(Galletro.Client.Core.Util.VarList args, int index)
    {
        // Skips the first field and reads a result code: 0 shows the failure tip, 1 shows the
        // success tip, and any other value shows nothing.
        index++;
        int ret = args.GetInt32(index++, 0);
        switch (ret)
        {
            case 0:
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_ChangeSkin_01"), PromptType.Style.FAILED);
                break;
            case 1:
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_ChangeSkin_02"), PromptType.Style.SUCCESS);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 坐骑升级
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountLevelUp(Galletro.Client.Core.Util.VarList args, int index)
    {
        // Level-up results play a matching sound for both failure and success. Codes other than 0
        // and 1 are ignored.
        index++;
        int iRet = args.GetInt32(index++, 0);
        switch (iRet)
        {
            case 0:
                SoundControl.PlayUIAudio((int)UIAudioType.upgrade_fail);
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_UpgradeLevel_01"), PromptType.Style.FAILED);
                break;
            case 1:
                SoundControl.PlayUIAudio((int)UIAudioType.upgrade_success);
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_UpgradeLevel_02"), PromptType.Style.SUCCESS);
                break;
        }
    }
    /// <summary>
    /// 坐骑进阶
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountStepUp(Galletro.Client.Core.Util.VarList args, int index)
    {
        // Unlike level-up, a failed step-up shows only the tip and plays no sound.
        index++;
        int iRet = args.GetInt32(index++, 0);
        switch (iRet)
        {
            case 0:
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_UpgradeStep_01"), PromptType.Style.FAILED);
                break;
            case 1:
                SoundControl.PlayUIAudio((int)UIAudioType.upgrade_step_success);
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_UpgradeStep_02"), PromptType.Style.SUCCESS);
                break;
        }
    }
    /// <summary>
    /// 坐骑外形变化消息
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountShowAction(Galletro.Client.Core.Util.VarList args, int index)
    {
        // Unlike the other handlers, no leading field is skipped: the object id is read straight
        // from index. The mount of whichever object matches is reloaded, which may be another
        // player. An unknown id only logs a warning.
        Galletro.Client.Core.Util.ObjectID cid = args.GetObject(index++, new Galletro.Client.Core.Util.ObjectID());
        CGameObject cGameObject = ObjectManager.FindObject(cid.ToString());
        if (cGameObject != null)
        {
            cGameObject.LoadMount(false);
        }
        else
        {
            LogSystem.LogWarning("dont have cGameObject: " + cid);
        }
    }
    /// <summary>
    /// 下发一键喂养指定物品的暴击概率
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountOneKeyFeedRate(Galletro.Client.Core.Util.VarList args, int index)
    {
        int domainID = args.GetInt32(index++, 0);
        int listCount = args.GetInt32(index++, 0);
        for (int i = 0; i < listCount; i++)
        {
            float Crit = args.GetFloat(index++, 0);
            int Crit_rate = args.GetInt32(index++, 0);
        }
    }
    /// <summary>
    /// 坐骑喂养结果
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountFeedResult(Galletro.Client.Core.Util.VarList args, int index)
    {
        // The crit value is the first field, and it is shown only when the upgrade panel is open.
        float curCrit = args.GetFloat(index++, 0);
        MountUpgradePanel mountUpgradePanel = UIManager.GetPanelScript<MountUpgradePanel>();
        if (mountUpgradePanel != null)
        {
            mountUpgradePanel.ShowCritEffect(curCrit);
        }
    }
    /// <summary>
    /// 坐骑技能解锁/提升
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountSkillUnlock(Galletro.Client.Core.Util.VarList args, int index)
    {
    }
    /// <summary>
    /// 坐骑皮肤解锁完成
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnMsgMountSkinUnlock(Galletro.Client.Core.Util.VarList args, int index)
    {
        // Only refreshes the mount panel; the owned-skin cache is not touched here and changes
        // only when a skin list message arrives.
        if (UIManager.HasPanel<MountPanel>())
        {
            UIManager.GetPanelScript<MountPanel>().SkinChangCallback();
        }
    }

    #endregion
    /// <summary>
    /// 坐骑战力
    /// </summary>
    /// <returns></returns>
    public int GetMountFight()
    {
        // Mount fight power is 0 without an active mount. The step pack is looked up with rideStar
        // as the level. The skin pack uses the active skin's base pack (isActive false), not its
        // activation pack.
        MountDataViewObjectItem mItem = Instance.Get<MountDataView>().GetActiveRemoteMount();
        if (mItem == null)
        {
            return 0;
        }
        PropPackNew prop = new PropPackNew();
        GetMountPropPack(mItem.mountId, mItem.rideStar, mItem.stepLevel, ref prop);//加阶属性
        PropPackNew skinProp = new PropPackNew();
        MountSkinClientTpl mountSkin = ObjectManager.mRole.GetNoActiveSkin();
        if (mountSkin != null)
        {
            GetMountSkinPropPack(mountSkin.id, ref skinProp, false);//外形属性
        }
        // The packs are combined only when both exist. If the skin pack is null, the step pack
        // alone is rated, with a factor of 1.
        if (prop != null && skinProp != null)
        {
            prop = prop.CombinePack(skinProp);
        }
        return UtilsProp.GetBattleAbility(prop, 1f);
    }
    #endregion
    #region PVP
    public void OnPVPRequest(Galletro.Client.Core.Util.VarList args, int index)
    {
        // The requester name and a time limit come from the message. Accepting replies with 1.
        // Refusing, or letting the timer run out (LimitTimeType.Cancel), replies with 2.
        string requestName = args.GetString(index++, string.Empty);
        int time = args.GetInt32(index++, 0);

        SystemPrompt.ShowMsgBox(TextManager.GetUIString("CompetitionPanel_PVP"),
            string.Format(TextManager.GetUIString("SystemPrompt_PVP"), requestName),
            PromptType.Style.CANCEL_OK,
            (data) => { MessageHandler.ReplyPVP(requestName, 1); },
            null,
            (data) => { MessageHandler.ReplyPVP(requestName, 2); },
            null,
            TextManager.GetUIString("GuildInfoPanel_AgreeApply"),
            TextManager.GetUIString("GuildInfoPanel_RefuseApply"),
            false,
            time,
            () => { MessageHandler.ReplyPVP(requestName, 2); },
            PromptType.LimitTimeType.Cancel);

    }

    public void OnPVPReadyTime(Galletro.Client.Core.Util.VarList args, int index)
    {
        int readyTime = args.GetInt32(index++, 0);
        // Opens the countdown panel in ready mode with the server's ready time.
        UIManager.CreatePanel<CountDownPanel>(true, new object[] { readyTime, CountDownPanel.CountDownType.ready });
    }
    public void OnPvpTime(Galletro.Client.Core.Util.VarList args, int index)
    {
        // On entering PVP the role is forced off its mount and qinggong is disabled. changeQG
        // records that this handler turned it off, so OnPVPResult re-enables it only in that case.
        int time = args.GetInt32(index++, 0);
        PlayerMainPanel playerMainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (playerMainPanel != null)
        {
            playerMainPanel.EnterPVP(time);
        }

        bPVP = true;
        DownMount(false);
        if (ObjectManager.mRole!=null )
        {
            if (ObjectManager.mRole.canUseQinggong)
            {
                this.changeQG = true;
                ObjectManager.mRole.CanUseQinggong(false);
            }
        }
    }
    public void OnPVPResult()
    {
        // Clears the PVP flag and any locked target. Qinggong comes back only if OnPvpTime
        // disabled it, and changeQG is reset so a second result won't enable it again.
        PlayerMainPanel playerMainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (playerMainPanel != null)
        {
            playerMainPanel.ExitPVP();
        }
        bPVP = false;
        Instance.Get<SkillControl>().CancelLockTarget();
        if (ObjectManager.mRole != null && changeQG)
        {
            ObjectManager.mRole.CanUseQinggong(true);
            changeQG = false;
        }
    }
    #endregion

    #region 玩家背包数据
    /// <summary>
    /// 初始化包裹数据
    /// </summary>
    public void InitPackage()
    {
        // Registers the fan-out dispatcher with PackageDataView and adds fast-use to the local
        // list. ReleasePackage removes only the local entry; the registration with PackageDataView
        // stays.
        Instance.Get<PackageDataView>().RegistPackageDataViewCallBack(OnPackDataUpdataCallBack);
        this.AddPackDataUpdataCallBack(OnFastUseCallBack);
        // Outside PK mode an existing fast-use panel is hidden at startup.
        if (GameSceneManager.GetSceneMode() != GameMode.PK)
        {
            if (UIManager.HasPanel<FastUsePanel>())
            {
                UIManager.GetPanelScript<FastUsePanel>().HideSelf();
            }
        }
    }
    /// <summary>
    /// 释放包裹数据
    /// </summary>
    public void ReleasePackage()
    {
        this.RemovePackDataUpdataCallBack(OnFastUseCallBack);
    }

    public void AddPackDataUpdataCallBack(PackDataUpdataCallBack callBack)
    {
        packDataUpdataCallBack.Add(callBack);
    }

    public void RemovePackDataUpdataCallBack(PackDataUpdataCallBack callBack)
    {
        packDataUpdataCallBack.Remove(callBack);
    }

    void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        if (packDataUpdataCallBack != null)
        {
            // Each delegate is called in order with the same update type, slot index and name.
            for (int i = 0; i < packDataUpdataCallBack.Count; i++)
            {
                packDataUpdataCallBack[i](updataType, obj_index, name);
            }
        }
    }

    public void OnResetFastUse()
    {
        // The fast-use collections are cleared before the rebuild, then RefreshFastUse runs on
        // every bag item in mPackItems, so entries for items no longer in the bag are dropped.
        Instance.Get<PackageDataView>().ClearFastDic();
        foreach (KeyValuePair<int, PackDataViewBaseItem> keyValue in Instance.Get<PackageDataView>().mPackItems)
        {
            RefreshFastUse(keyValue.Value);
        }
    }

    public void OnFastUseCallBack(UpdataType updataType, string obj_index = null, string name = null)
    {
        // On remove, add or property changes, with the main panel open, low space triggers
        // auto-smelting. For example, with EmptyBoxNum at 5 and 3 free slots, the bag tip shows
        // and AutoForge runs; with 6 free slots the tip hides.
        if (updataType == UpdataType.REMOVE || updataType == UpdataType.ADD || updataType == UpdataType.PROPERTY)
        {
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (Instance.Get<PackageDataView>().packageViewProp.FreePackBoxCount <= GameConfigManager.GetIntVal("EmptyBoxNum"))//包裹空格不足时进行自动熔炼装备
                {
                    if (panel.bagTip.activeSelf == false)
                    {
                        panel.bagTip.SetActive(true);
                    }
                    AutoForge();
                }
                else
                {
                    panel.bagTip.SetActive(false);
                }
            }
        }
        if (updataType == UpdataType.REMOVE_BEFORE)
        {
            // REMOVE_BEFORE arrives while the item is still in the bag, so it can be looked up by
            // slot. obj_index must parse as an integer. A box is dropped from the fast list, and
            // Remove's result means the panel refreshes only if the box was listed.
            PackDataViewBaseItem item = GetItemByIndex(int.Parse(obj_index));
            if (item == null)
                return;
            //单个箱子信息同步发生变化时 ，不会移除或增加箱子
            if (item.itemInfo.strScript.Equals("BoxItem") && Instance.Get<PackageDataView>().fastPackItems.Remove(item))
            {
                if (mbShowaFastUse)
                {
                    if (UIManager.HasPanel<FastUsePanel>())
                    {
                        UIManager.GetPanelScript<FastUsePanel>().RefreshPackInfoDic();
                    }
                    else
                    {
                        UIManager.CreatePanel<FastUsePanel>(true);
                    }
                }
            } 
            else if (CheckRemoveEnchant(item))
            {
                if (mbShowaFastUse)
                {
                    if (UIManager.HasPanel<FastUsePanel>())
                    {
                        UIManager.GetPanelScript<FastUsePanel>().RefreshPackInfoDic();
                    }
                    else
                    {
                        UIManager.CreatePanel<FastUsePanel>(true);
                    }
                }
            }
        }
        if (updataType == UpdataType.CHANAGE)
        {
            // CHANGE refreshes the fast-use panel for box items without editing fastPackItems.
            PackDataViewBaseItem item = GetItemByIndex(int.Parse(obj_index));
            if (item == null)
                return;

            if (item.itemInfo.strScript.Equals("BoxItem") && mbShowaFastUse)
            {
                if (UIManager.HasPanel<FastUsePanel>())
                {
                    UIManager.GetPanelScript<FastUsePanel>().RefreshPackInfoDic();
                }
                else
                {
                    UIManager.CreatePanel<FastUsePanel>(true);
                }
            }
        }
        if (updataType == UpdataType.ADD)
        {
            // A newly added item that meets the auto-smelt rules is sent for smelting straight
            // away, alone in one message. Any other new item goes through the fast-use checks.
            PackDataViewBaseItem item = GetItemByIndex(int.Parse(obj_index));
            if (item == null)
                return;
            if (IsForgeEquip(item))
            {
                Galletro.Client.Core.Util.VarList varList = Galletro.Client.Core.Util.VarList.GetVarList();
                varList.AddString(item.uniqueId);
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_SMELT, 1, varList);
                varList.Collect();
            }
            else
                RefreshFastUse(item);
        }

    }
    void AutoForge()
    {
        // Collects equipment whose color level is at or below the configured forge quality and
        // whose slot already holds gear with at least the same battle ability. Items for an empty
        // slot, or items stronger than what is worn, are kept.
        List<PackDataViewBaseItem> equipList = Instance.Get<PackageDataView>().GetCertainKindOfItems(ItemInfoType.Equip).Values.ToList();
        List<PackDataViewBaseItem> forgeEquipList = new List<PackDataViewBaseItem>();
        int autoForgeQulity = Config.GetForgeQuality();
        foreach (PackDataViewBaseItem item in equipList)
        {
            if (item.itemInfo.iColorLevel > autoForgeQulity)
                continue;
            int position = UtilsProp.GetEquipPosition(((EquipItemInfo)item.itemInfo).strEquipType);
            PackDataViewBaseItem existedEquip = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(position);
            if (existedEquip == null || existedEquip.battleAbility < item.battleAbility)
            {
                continue;
            }
            forgeEquipList.Add(item);
        }
        // Sends the list from its end in batches of up to six per message. For example, 14 items
        // go out as 6, 6 and 2. Each VarList is collected after sending.
        int sum = forgeEquipList.Count;
        while (sum > 0)
        {
            Galletro.Client.Core.Util.VarList varList = Galletro.Client.Core.Util.VarList.GetVarList();
            for (int i = 0; i < 6; i++)
            {
                if (sum - 1 < 0)
                    break;
                varList.AddString(forgeEquipList[sum - 1].uniqueId);
                sum--;
            }
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_SMELT, 1, varList);
            varList.Collect();
        }
    }
    bool IsForgeEquip(PackDataViewBaseItem itemInfo)
    {
        // The same rules as AutoForge, and the auto-forge setting must also be on. An item with
        // battle ability equal to the worn piece is smelted.
        if (!itemInfo.itemInfo.IsEquip)
            return false;
        if (!Config.GetAutoForge())
            return false;
        if (itemInfo.itemInfo.iColorLevel > Config.GetForgeQuality())
            return false;
        int position = UtilsProp.GetEquipPosition(((EquipItemInfo)itemInfo.itemInfo).strEquipType);
        PackDataViewBaseItem existedEquip = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(position);
        if (existedEquip == null || existedEquip.battleAbility < itemInfo.battleAbility)
        {
            return false;
        }

        return true;
    }
    void RefreshFastUse(PackDataViewBaseItem itemInfo)
    {
        bool show = false;
        // Without the player equipment view, equipment returns at once, which also skips the box,
        // soul and must-use checks and the panel refresh.
        if (itemInfo.itemInfo.IsEquip)
        {
            if (Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetView(((int)ViewType.VIEW_PLAYER_EQUIP).ToString()) == null)
                return;
            CheckEquipBetter(itemInfo);
            show = true;
        }
        if (itemInfo.itemInfo.strScript.Equals("BoxItem"))
        {
            Instance.Get<PackageDataView>().fastPackItems.Add(itemInfo);
            show = true;
        }
        // Soul type 0 enchants become a fast-use suggestion only for a slot that has equipment but
        // no enchant. Later items for the same slot overwrite earlier ones. show is set even when
        // nothing is stored.
        if (itemInfo.itemInfo.strScript.Equals("Soul") && ((EnchantingInfo)itemInfo.itemInfo).strSoulType == 0)
        {
            int equipIndex = UtilsProp.GetEquipPosition(((EnchantingInfo)itemInfo.itemInfo).strEquipType);
            if (string.IsNullOrEmpty(Instance.Get<RoleEquipmentInfo>().GetEnchantingIdByIndex(equipIndex)) && Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipIndex) != null)
            {
                Instance.Get<PackageDataView>().fastEnchantDic[equipIndex] = itemInfo;
            }
            show = true;
        }
        // These two item ids are always added to mustUstItems.
        if (itemInfo.itemInfo.strID.Equals("Item3050001") || itemInfo.itemInfo.strID.Equals("Item_yunying_shizhuang_1"))
        {
            Instance.Get<PackageDataView>().mustUstItems.Add(itemInfo);
            show = true;
        }

        // The panel is refreshed, or created if missing, only when showing is enabled and the item
        // matched one of the cases above.
        if (mbShowaFastUse && show)
        {
            if (UIManager.HasPanel<FastUsePanel>())
            {
                UIManager.GetPanelScript<FastUsePanel>().RefreshPackInfoDic();
            }
            else
            {
                UIManager.CreatePanel<FastUsePanel>(true);
            }
        }
    }
    void CheckEquipBetter(PackDataViewBaseItem itemInfo)
    {
        EquipItemInfo equipInfo = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(itemInfo.itemInfo.strID);
        if (equipInfo == null)
            return;
        int equipIndex = UtilsProp.GetEquipPosition(equipInfo.strEquipType);
        PackDataViewBaseItem existedEquip = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipIndex);
        // Gear above the player's level is never suggested.
        if (equipInfo.iLimitLevel > ObjectManager.mRole.mLevel)
        {
            return;
        }
        // The first candidate for a slot must beat the worn piece, or the slot must be empty.
        // Later candidates need only beat the stored one. For example, worn 500 and stored 600: a
        // new 550 is ignored, a new 700 replaces it.
        if (!Instance.Get<PackageDataView>().fastEquipDic.ContainsKey(equipIndex))
        {
            if (existedEquip == null)
            {
                Instance.Get<PackageDataView>().fastEquipDic.Add(equipIndex, itemInfo);
            }
            else if (itemInfo.battleAbility > existedEquip.battleAbility)
            {
                Instance.Get<PackageDataView>().fastEquipDic.Add(equipIndex, itemInfo);
            }
        }
        else if (itemInfo.battleAbility > Instance.Get<PackageDataView>().fastEquipDic[equipIndex].battleAbility)
        {
            Instance.Get<PackageDataView>().fastEquipDic[equipIndex] = itemInfo;
        }
    }
    bool CheckRemoveEnchant(PackDataViewBaseItem itemInfo)
    {
        // Matches by reference to the same item object. The method returns right after Remove, so
        // the dictionary is not enumerated again after it changes.
        if (itemInfo.itemInfo.strScript.Equals("Soul") && ((EnchantingInfo)itemInfo.itemInfo).strSoulType == 0)
        {
            foreach (KeyValuePair<int, PackDataViewBaseItem> keyValue in Instance.Get<PackageDataView>().fastEnchantDic)
            {
                if (keyValue.Value == itemInfo)
                {
                    Instance.Get<PackageDataView>().fastEnchantDic.Remove(keyValue.Key);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 根据包裹内物品数据获取其通过类型
    /// </summary>
    /// <param name="itemInfo"></param>
    /// <returns></returns>
    public PackItemTab GetPackItemTab(PackDataViewBaseItem itemInfo)
    {
        // Integer division by 100 picks the tab: type 150 gives 1 and type 250 gives 2. Types
        // below 100, and types of 300 or more such as 305, give Other.
        int itemType = itemInfo.itemInfo.iItemType / 100;
        if (itemType > 0 && itemType < 3)
            return (PackItemTab)itemType;
        return PackItemTab.Other;
    }

    /// <summary>
    /// 获取包裹数据
    /// </summary>
    /// <returns></returns>
    public PackageDataView GetPackageItemData()
    {
        return Instance.Get<PackageDataView>();
    }
    /// <summary>
    /// 获取包裹物品根据uid
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public PackDataViewBaseItem GetItemByUID(string uid)
    {
        // Passes through the view's lookup, so a missing uid yields null.
        PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByUID(uid);
        if (item != null)
        {
            return item;
        }
        return null;
    }
    /// <summary>
    /// 获取包裹物品根据index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public PackDataViewBaseItem GetItemByIndex(int index)
    {
        // Likewise returns null when no item occupies that slot index.
        PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(index);
        if (item != null)
        {
            return item;
        }
        return null;
    }
    /// <summary>
    /// 获取物品数量根据物品id
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetItemCountByItemId(string itemId)
    {
        return Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemId);
    }
    /// <summary>
    /// 获取包裹第一个物品uid根据物品id
    /// </summary>
    /// <param name="itemid"></param>
    /// <returns></returns>
    public string GetFirstUIDByItemId(string itemid)
    {
        // Bound items are searched before unbound ones, so a bound copy's uid is returned first.
        // Returns null when neither holds the item id.
        foreach (KeyValuePair<int, PackDataViewBaseItem> keyValue in Instance.Get<PackageDataView>().mBindPackItems)
        {
            if (keyValue.Value.itemInfo.strID.Equals(itemid))
            {
                return keyValue.Value.uniqueId;
            }
        }
        foreach (KeyValuePair<int, PackDataViewBaseItem> keyValue in Instance.Get<PackageDataView>().mUnBindPackItems)
        {
            if (keyValue.Value.itemInfo.strID.Equals(itemid))
            {
                return keyValue.Value.uniqueId;
            }
        }
        return null;
    }
    /// <summary>
    /// 获取包裹物品根据物品通过类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public DictionaryEx<string, PackDataViewBaseItem> GetCertainKindOfItems(ItemInfoType type)
    {
        // Copies the entries into a new dictionary, so callers can add or remove entries without
        // changing the view's dictionary.
        DictionaryEx<string, PackDataViewBaseItem> itemDic = new DictionaryEx<string, PackDataViewBaseItem>();
        DictionaryEx<string, PackDataViewBaseItem> items = Instance.Get<PackageDataView>().GetCertainKindOfItems(type);
        foreach (KeyValuePair<string, PackDataViewBaseItem> item in items)
        {
            itemDic.Add(item.Key, item.Value);
        }
        return itemDic;
    }
    #endregion
}
