/*
 * Lights the VIP reward entry when any level reward from 1 up to the current VIP level is
 * unpicked, or when the daily VIP item flag is set. Changes to the picked flag, VIP level and
 * picked item properties each force a re-evaluation.
 */
using EnumDef;
using Galletro.Client.Core;

public class VipItemRedPointTipper : RedPoint.RPTTreeNode
{
   
    #region RPTTreeNode

    protected override void OnInit()
    {
        base.OnInit();
    }

    #region RPTTreeNode

    protected override void SetListeners()
    {
        base.SetListeners();
        BindPropManager.BindProp(ObjectManager.mRole, "VipPickedFlag", BoughtVipItemChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "VipLevel", VipLevelChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "PickedVipItem", PickedVipItemChanged);
    }

    private void VipLevelChanged(IGameSceneObject sceneObj)
    {
        this.ForceRefresh();
    }

    private void PickedVipItemChanged(IGameSceneObject sceneObj)
    {
        this.ForceRefresh();
    }
    
    private void BoughtVipItemChanged(IGameSceneObject sceneObj)
    {
        this.ForceRefresh();   
    }

    protected override void UnsetListeners()
    {
        base.UnsetListeners();
        BindPropManager.UnBindProp(ObjectManager.mRole, "VipPickedFlag", BoughtVipItemChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "VipLevel", VipLevelChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "PickedVipItem", PickedVipItemChanged);
    }
    #endregion

    protected override void OnEvaluate()
    {
        base.OnEvaluate();
        bool haveNotPicked = false;
        // Level rewards start at 1. With VipLevel 0 the loop never runs.
        for (int i = 1; i <= ObjectManager.mRole.VipLevel; i++)
        {
            // Bit i of vipPickItem marks level i as picked. For example, at VipLevel 3 a mask of
            // 0b1010 has bit 2 clear, so level 2 is unpicked.
            int typeFlag = (int)ObjectManager.mRole.vipPickItem & (1 << i);
            if (typeFlag == 0)
            {
                haveNotPicked = true;
            }
        }
        // The daily flag alone is enough to light the point.
        bool flag = haveNotPicked || ObjectManager.mRole.vipDayPickItem;
        Update(flag);
    #endregion
    }
}
