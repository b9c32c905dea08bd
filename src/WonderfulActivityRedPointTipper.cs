/*
 * Parent badge for the activity page, with a dynamic activity child at index 0 and a snatch child
 * at index 1. Its own state is always false, and each child report forces it to refresh.
 */
using UnityEngine;
using RedPoint;

public class WonderfulActivityRedPointTipper : RPTTreeNode
{
    protected override void OnInit()
    {
        // Slots are reserved before base.OnInit runs and before the children are added.
        InitChildList(2);
        base.OnInit();

        //自己身上的红点
        DynamicWonderfulActivityRedPointTipper dynamicWonderfulActivityRedPointTipper = new DynamicWonderfulActivityRedPointTipper();
        dynamicWonderfulActivityRedPointTipper.Init(this, 0);
        AddChild(dynamicWonderfulActivityRedPointTipper, 0);

        //夺宝红点
        SnatchRedPointTipper snatchRedPointTipper = new SnatchRedPointTipper();
        snatchRedPointTipper.Init(this, 1);
        AddChild(snatchRedPointTipper, 1);
    }

    protected override void OnEffectByChild(int childIndex)
    {
        ForceRefresh();
    }

    protected override void OnEvaluate()
    {
        Update(false);
    }
}
