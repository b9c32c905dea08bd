/*
 * Shows a red point on one acupoint slot of a meridian. It lights only when four things hold: the
 * role has reached the meridian unlock level, the slot's prerequisite passive skill is learned to
 * the required level, nothing is placed in the slot yet, and the bag holds a bian stone whose
 * template lists this slot's position. OnInit resolves the meridian entry, the acupoint template
 * and the prerequisite skill record. The listeners only force a re-evaluation when bian stones are
 * added, the bag changes or a passive skill unlocks.
 */
using RedPoint;
using System.Collections.Generic;
using Logic;

public class AcupointRedPointTipper : RPTTreeNode
{
    /// <summary>
    /// Meridian type of this slot. The parent must assign it before Init, because OnInit reads it
    /// for both the lookup and pos.
    /// </summary>
    public int type;
    public Meridian info;
    public AcupointTemplate acuPoint;
    public PassiveSkillInfo skillInfo;
    public int pos;

    #region tip

    protected override void OnInit()
    {
        base.OnInit();

        // Acupoint nodes sit at child indices 13–18 of their meridian node, so subtracting 13
        // gives a zero-based slot from 0 to 5.
        info = ObjectManager.mRole.GetAcupointInfo(type, this.Index - 13);
        if(info != null)
            acuPoint = TemplateManager.GetTemplateData<AcupointData>().GetAcupointInfoById(info.ID);
        if (acuPoint != null)
            skillInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(acuPoint.prevSkillId);
        // One-based global slot number, with six slots per meridian type. For example, Index 13 of
        // type 0 gives 1, and Index 18 of type 1 gives 18-12+6 = 12.
        pos = Index - 12 + type * 6;
    }

    protected override void SetListeners()
    {
        Instance.Get<MeridianDataView>().RegistmeridianItemAdd(BianStoneAddCallBack);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
        ObjectManager.mRole.passiveSkillRecordData.RegistPassiveSkillUnLockCallBack(PassiveSkillUnlockCallBack);
    }

    #region  传入 事件 回调
    private void BianStoneAddCallBack(params object[] args)
    {
        this.ForceRefresh();
    }
    private void PassiveSkillUnlockCallBack(params object[] args)
    {
        this.ForceRefresh();
    }
    #endregion

    #region 传出 事件 回调

    public void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        // Bag changes without an index are ignored. Otherwise the node refreshes only when the
        // changed bag slot holds a bian stone.
        if (string.IsNullOrEmpty(obj_index)) return;
        PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex((int.Parse(obj_index)));
        if (item != null && item.itemInfo.IsBianStone)
        {
            this.ForceRefresh();
        }
    }
    #endregion

    protected override void UnsetListeners()
    {
        Instance.Get<MeridianDataView>().UnRegistmeridianItemAdd(BianStoneAddCallBack);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
        ObjectManager.mRole.passiveSkillRecordData.UnRegistPassiveSkillUnLockCallBack(PassiveSkillUnlockCallBack);
    }

    #endregion
    protected override void OnEvaluate()
    {
        // Below the configured meridian level the point stays off, and the skill and slot checks
        // are skipped.
        if (ObjectManager.mRole != null && ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("MeridianLevel"))
        {

            this.Update(false);
            return;
        }
        base.OnEvaluate();
        if (this.acuPoint != null)
            this.skillInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(this.acuPoint.prevSkillId);
        if (skillInfo == null)
            this.Update(false);
        else if (skillInfo.level < acuPoint.prevSkillLv)
            this.Update(false);
        else
        {
            MeridianItem item;
            // A stone already recorded at this global position means the slot is filled, so there
            // is nothing to place.
            if (Instance.Get<MeridianDataView>().meridianPosItemDic.TryGetValue(pos, out item))
            {
                this.Update(false);
            }
            else
            {
                List<PackDataViewBaseItem> items = new List<PackDataViewBaseItem>();
                foreach (var key in Instance.Get<PackageDataView>().GetCertainKindOfItems(ItemInfoType.BianStone))
                {
                    // The bian stone table is keyed by the item's string ID followed by its colour
                    // level.
                    string tableID = UtilTools.StringBuilder(key.Value.itemInfo.strID, key.Value.itemInfo.iColorLevel);
                    TplBianStoneMain tpl = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(tableID);
                    // Stone position lists are matched against the global slot pos, which
                    // already includes the type offset.
                    if (tpl.posList.Contains(this.pos))
                    {
                        items.Add(key.Value);
                    }
                }
                // Any single fitting stone in the bag is enough to light the slot.
                if (items.Count > 0)
				Update(true);
                else 
				Update(false);
            }
        }
    }
}
