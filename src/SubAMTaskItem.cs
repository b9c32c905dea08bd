/*
 * Shows one mentorship task row: the item it needs with the owned count, and the awards read from
 * its template string. Pressing the button checks the item, asks for confirmation, sends the task
 * request and hides the parent panel. Reward icons come from a shared NormalItem pool and are
 * recycled before each redraw. A bag-change listener attached in OnInit and removed in OnClose
 * redraws the row when the needed item's count changes.
 */
using Galletro.Client.Core.Util;
using com.game.data;
using com.game.Public.Message;
using com.game.vo;
using com.u3d.bases.display;
using com.u3d.bases.pool;
using System;
using com.game.client;
using UnityEngine;
using UnityEngine.UI;

public class SubAMTaskItem : SubPanelLogic
{
    private Transform itemParent;
    private Transform awardItemParent;
    private Text textTaskDesc;
    private Text textItemCount;

    private MasterarptcTaskTpl data;

    /// <summary>
    /// Set by the creating panel before Open. The confirm handler hides it.
    /// </summary>
    public SubAMTaskPanel subAMTaskPanel;

    protected override void OnInit()
    {
        base.OnInit();
        itemParent = base.gameObject.FindChild<Transform>("Item");
        awardItemParent = base.gameObject.FindChild<Transform>("Awards");
        textTaskDesc = base.gameObject.FindChild<Text>("Desc");
        textItemCount = base.gameObject.FindChild<Text>("Value");

        BindButton(base.gameObject.FindChild<Button>("BtnOperate"), new UnityEngine.Events.UnityAction(OnClickOperateBtn), UIBase.ButtonAniType.shake, true, 0f, 118);

        // Paired with the removal in OnClose. Re-opening after a close without a new init leaves
        // the row without this listener.
        ObjectManager.mRole.AddPackDataUpdataCallBack(this.OnPackDataChange);
    }

    /// <summary>
    /// Expects one argument, the task template. A non-template argument becomes null through the
    /// `as` cast.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (args.Length != 1)
        {
            LogSystem.Log(new object[]
            {
                "SubAMTaskItem OpenParam Error"
            });
            Hide();
            return;
        }
        this.data = (args[0] as MasterarptcTaskTpl);
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        this.ClearNormalItems();
        ObjectManager.mRole.RemovePackDataUpdataCallBack(this.OnPackDataChange);
    }

    /// <summary>
    /// Recycles earlier icons first so repeated refreshes do not stack them. The owned count is
    /// shown against a need of 1. The needed item is marked enough when at least one is held.
    /// </summary>
    private void RefreshUI()
    {
        this.ClearNormalItems();
        BindText(this.textTaskDesc, TextManager.GetUIString("AMTaskDesc" + data.AcceptTaskID));
        int packItemCountByItemId = Instance.Get<PackageDataView>().GetPackItemCountByItemId(data.NeedItemID);
        BindText(this.textItemCount, UtilTools.BuildConsumeString(packItemCountByItemId, 1L));

        NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
        NormalItem.NormalItemParam p = new NormalItem.NormalItemParam
        {
            itemInfo = UtilsProp.GetItemInfo(this.data.NeedItemID, 0),
            showLink = true,
            bEnough = (packItemCountByItemId > 0)
        };
        normalItem.Open(new object[] { p });
        normalItem.transform.AttachTo(this.itemParent, true);
        normalItem.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
        // ApprenticeAward holds comma-separated id:count pairs. Example: "A:2,B:5" gives two award
        // icons, A×2 and B×5. A count that does not parse becomes 0.
        string[] awards = data.ApprenticeAward.Split(new char[]
        {
            ','
        });
        for (int i = 0; i < awards.Length; i++)
        {
            string[] awardParts = awards[i].Split(new char[]
            {
                ':'
            });
            normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            p = new NormalItem.NormalItemParam
            {
                itemInfo = UtilsProp.GetItemInfo(awardParts[0], 0),
                num = UtilTools.IntParse(awardParts[1], 0),
                showTip = true
            };
            normalItem.Open(new object[]
            {
                p
            });
            normalItem.transform.AttachTo(this.awardItemParent, true);
            normalItem.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
        }
    }

    /// <summary>
    /// Walks each parent from the last child down, so the remaining indices stay valid when a
    /// recycled child leaves its parent.
    /// </summary>
    private void ClearNormalItems()
    {
        if (this.itemParent != null && this.itemParent.childCount > 0)
        {
            int childCount = this.itemParent.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, this.itemParent.GetChild(i).gameObject);
            }
        }
        if (this.awardItemParent == null || this.awardItemParent.childCount <= 0)
        {
            return;
        }
        int awardCount = this.awardItemParent.childCount;
        for (int j = awardCount - 1; j >= 0; j--)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, this.awardItemParent.GetChild(j).gameObject);
        }
    }

    /// <summary>
    /// The confirmation opens directly when HaveEnoughItem returns true. The delegate passed to it
    /// also leads to the same confirmation.
    /// </summary>
    private void OnClickOperateBtn()
    {
        if (this.data != null && ObjectManager.mRole.HaveEnoughItem(this.data.NeedItemID, 1, true, delegate
        {
            this.OnFinalClickOperateBtn();
        }))
        {
            this.OnFinalClickOperateBtn();
        }
    }

    /// <summary>
    /// On confirm, sends AcceptTaskID parsed as an int, 0 if unparsable, and hides the whole task
    /// panel.
    /// </summary>
    private void OnFinalClickOperateBtn()
    {
        SystemPrompt.ShowMsgBox(TextManager.GetUIString("FriendPanel_MyShiMen1"), string.Format(TextManager.GetUIString("FriendPanel_MyShiMenAMTips"), TextManager.GetNameString(data.NeedItemID)), PromptType.Style.CANCEL_OK, delegate (PromptType args)
        {
            MessageHandler.OnLogicMAApplyTask(UtilTools.IntParse(data.AcceptTaskID, 0));
            subAMTaskPanel.Hide();
        }, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
    }

    /// <summary>
    /// obj_index is the changed bag slot. The row redraws only when that slot now holds this task's
    /// needed item.
    /// </summary>
    private void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        PackDataViewBaseItem packItemByIndex = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index, 0));
        if (packItemByIndex != null && packItemByIndex.itemInfo.strID.Equals(this.data.NeedItemID))
        {
            this.RefreshUI();
        }
    }
}
