/*
 * Holds the partner panel's current selection and relays partner events from the role and the
 * skill view to listeners registered on this object. The constructor first creates every
 * UserDelegate, then subscribes the private handlers to the role's property, record, bond, help,
 * array, gift and add notifications and to PartnerSkillDataView. It does this only if
 * ObjectManager.mRole exists at that moment. Several handlers drop events that do not concern
 * CurSelectPartnerData and read its id on each event, so the selection should be set before those
 * events arrive. Clear empties and nulls every delegate, then unsubscribes from the role.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartnerPublicData
{
    private PartnerPanel partnerPanel;
    private PartnerItem curSelectPartnerItem;
    private PartnerRecordItem curSelectPartnerData;
    public bool isClicked = false;
    /// <summary>
    /// Each private UserDelegate here is a listener list for one kind of event. Outside code fills
    /// it through a Regist method, and it is fired only from within this class by the matching
    /// handler.
    /// </summary>
    private UserDelegate OnPartnerVoChange;
    private UserDelegate OnPartnerVoAdd;
    private UserDelegate OnPartnerRecordModi;
    private UserDelegate OnPartnerBondRecordModi;
    private UserDelegate OnPartnerHelpRecordModi;
    private UserDelegate OnPartnerArrayRecordModi;
    private UserDelegate OnPartnerSkillViewModi;
    private UserDelegate OnPartnerGiftRecordAdd;
    private UserDelegate OnPartnerGiftRecordRemove;
    private UserDelegate OnPartnerGiftRecordChange;
    /// <summary>
    /// Unlike the private delegates, this one is public and nothing in this class fires it; the
    /// class only creates it, lets callers add or remove calls, and clears it.
    /// </summary>
    public UserDelegate OnChoosePartner;

    /// <summary>
    /// The delegates must exist before RegistCallBack hooks up the handlers that invoke them, hence
    /// this order.
    /// </summary>
    public PartnerPublicData(PartnerPanel p)
    {
        partnerPanel = p;
        InitUserDelegate();
        RegistCallBack();
    }

    public void Clear()
    {
        // Delegates are emptied before the role subscriptions are removed. Each handler
        // null-checks its delegate, so an event landing between the two steps is dropped rather
        // than fired.
        ClearUserDelegate();
        UnRegistCallBack();
    }

    /// <summary>
    /// 当前PanelDate
    /// </summary>
    public PartnerPanel PartnerPanel
    {
        get { return partnerPanel; }
        set { partnerPanel = value; }
    }

    /// <summary>
    /// 选择的武将Item
    /// </summary>
    public PartnerItem CurSelectPartnerItem
    {
        get { return curSelectPartnerItem; }
        set { curSelectPartnerItem = value; }
    }

    /// <summary>
    /// 选择的武将信息
    /// </summary>
    public PartnerRecordItem CurSelectPartnerData
    {
        get { return curSelectPartnerData; }
        set { curSelectPartnerData = value; }
    }

    private void InitUserDelegate()
    {
        OnPartnerVoChange = new UserDelegate();
        OnPartnerVoAdd = new UserDelegate();
        OnPartnerRecordModi = new UserDelegate();
        OnPartnerBondRecordModi = new UserDelegate();
        OnPartnerHelpRecordModi = new UserDelegate();
        OnPartnerArrayRecordModi = new UserDelegate();
        OnChoosePartner = new UserDelegate();
        OnPartnerSkillViewModi = new UserDelegate();
        OnPartnerGiftRecordAdd = new UserDelegate();
        OnPartnerGiftRecordRemove = new UserDelegate();
        OnPartnerGiftRecordChange = new UserDelegate();
    }

    /// <summary>
    /// ClearCalls runs on the instance before the field is nulled. This also reaches any other
    /// reference to that same instance, which matters for the public OnChoosePartner.
    /// </summary>
    private void ClearUserDelegate()
    {
        if (OnPartnerVoChange != null)
        {
            OnPartnerVoChange.ClearCalls();
        }

        OnPartnerVoChange = null;

        if (OnPartnerVoAdd != null)
        {
            OnPartnerVoAdd.ClearCalls();
        }

        OnPartnerVoAdd = null;

        if (OnPartnerRecordModi != null)
        {
            OnPartnerRecordModi.ClearCalls();
        }

        OnPartnerRecordModi = null;

        if (OnPartnerBondRecordModi != null)
        {
            OnPartnerBondRecordModi.ClearCalls();
        }

        OnPartnerBondRecordModi = null;

        if (OnPartnerHelpRecordModi != null)
        {
            OnPartnerHelpRecordModi.ClearCalls();
        }

        OnPartnerHelpRecordModi = null;

        if (OnPartnerArrayRecordModi != null)
        {
            OnPartnerArrayRecordModi.ClearCalls();
        }

        OnPartnerArrayRecordModi = null;

        if (OnChoosePartner != null)
        {
            OnChoosePartner.ClearCalls();
        }

        OnChoosePartner = null;

        if (OnPartnerSkillViewModi != null)
        {
            OnPartnerSkillViewModi.ClearCalls();
        }

        OnPartnerSkillViewModi = null;

        if (OnPartnerGiftRecordAdd != null)
        {
            OnPartnerGiftRecordAdd.ClearCalls();
        }

        OnPartnerGiftRecordAdd = null;

        if (OnPartnerGiftRecordRemove != null)
        {
            OnPartnerGiftRecordRemove.ClearCalls();
        }

        OnPartnerGiftRecordRemove = null;

        if (OnPartnerGiftRecordChange != null)
        {
            OnPartnerGiftRecordChange.ClearCalls();
        }

        OnPartnerGiftRecordChange = null;
    }

    /// <summary>
    /// 注册选择武将的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RegistChoosePartnerCallBack(UserDelegate.OnCallBack callback)
    {
        // A null callback is skipped. The delegate itself is not null-checked here or in the pairs
        // down to the skill-view ones, unlike the gift record methods further down.
        if (callback != null)
        {
            OnChoosePartner.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 移出执行选择武将的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RemoveChoosePartnerCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnChoosePartner.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册娶武将时的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RegistPartnerViewAddCallBack(UserDelegate.OnCallBack callback)
    {
        // Listeners receive the currently selected record, not the added item; see
        // OnPartnerViewAdd.
        if (callback != null)
        {
            OnPartnerVoAdd.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 移出娶武将时的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RemovePartnerViewAddCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnPartnerVoAdd.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册武将属性改变时的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RegistPartnerVoChangeCallBack(UserDelegate.OnCallBack callback)
    {
        // Listeners receive two strings, the stat key and the partner id, for the selected partner
        // or for the Work and WorkCD keys of any partner.
        if (callback != null)
        {
            OnPartnerVoChange.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 移出武将属性改变的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RemovePartnerVoChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnPartnerVoChange.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册武将数据项修改的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RegistPartnerRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        // Listeners receive the updated PartnerRecordItem, and only for an UPDATE of the selected
        // partner.
        if (callback != null)
        {
            OnPartnerRecordModi.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 移出武将数据项修改的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RemovePartnerRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnPartnerRecordModi.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册武将缘分数据项修改的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RegistPartnerBondRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        // Listeners receive the bond item only when the role reports the selected partner is part
        // of that bond.
        if (callback != null)
        {
            OnPartnerBondRecordModi.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 移出武将缘分数据项修改的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RemovePartnerBondRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnPartnerBondRecordModi.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册武将助阵数据项修改的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RegistPartnerHelpRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        // Listeners receive help items for any partner, because this event is not filtered by
        // selection.
        if (callback != null)
        {
            OnPartnerHelpRecordModi.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 移出武将助阵数据项修改的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RemovePartnerHelpRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnPartnerHelpRecordModi.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册阵型数据项变化的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RegistPartnerArrayRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        // Listeners receive the item and then its RecordMode.
        if (callback != null)
        {
            OnPartnerArrayRecordModi.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 移出阵型数据项变化的回调函数
    /// </summary>
    /// <param name="callback"></param>
    public void RemovePartnerArrayRecordChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnPartnerArrayRecordModi.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册武将技能修改的回调函数
    /// </summary>
    public void RegistPartnerSkillViewChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            // Listeners receive the two skill-view arguments exactly as PartnerSkillDataView
            // passed them.
            OnPartnerSkillViewModi.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 注销武将技能修改的回调函数
    /// </summary>
    public void RemovePartnerSkillViewChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (callback != null)
        {
            OnPartnerSkillViewModi.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册下阵宠伪变化的回调函数
    /// </summary>
    public void RegistPartnerGiftRecordAdd(UserDelegate.OnCallBack callback)
    {
        // The gift record methods test the delegate rather than the callback. After Clear they do
        // nothing, while a null callback is passed on to AppendCalls.
        if (OnPartnerGiftRecordAdd != null)
        {
            OnPartnerGiftRecordAdd.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 注销下阵宠伪变化的回调函数
    /// </summary>
    public void UnRegistPartnerGiftRecordAdd(UserDelegate.OnCallBack callback)
    {
        if (OnPartnerGiftRecordAdd != null)
        {
            OnPartnerGiftRecordAdd.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册下阵宠伪变化的回调函数
    /// </summary>
    public void RegistPartnerGiftRecordRemove(UserDelegate.OnCallBack callback)
    {
        // Same delegate-only check as the gift add pair.
        if (OnPartnerGiftRecordRemove != null)
        {
            OnPartnerGiftRecordRemove.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 注销下阵宠伪变化的回调函数
    /// </summary>
    public void UnRegistPartnerGiftRecordRemove(UserDelegate.OnCallBack callback)
    {
        if (OnPartnerGiftRecordRemove != null)
        {
            OnPartnerGiftRecordRemove.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册下阵宠伪变化的回调函数
    /// </summary>
    public void RegistPartnerGiftRecordChange(UserDelegate.OnCallBack callback)
    {
        // Listeners get the raw two-element args whose first entry is the selected partner's id.
        if (OnPartnerGiftRecordChange != null)
        {
            OnPartnerGiftRecordChange.AppendCalls(callback);
        }
    }

    /// <summary>
    /// 注销下阵宠伪变化的回调函数
    /// </summary>
    public void UnRegistPartnerGiftRecordChange(UserDelegate.OnCallBack callback)
    {
        if (OnPartnerGiftRecordChange != null)
        {
            OnPartnerGiftRecordChange.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// 注册武将属性变化的相关回调
    /// </summary>
    private void RegistCallBack()
    {
        // Nothing retries this later, so an instance built while mRole is null never receives role
        // or skill events.
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(OnPartnerViewChange);
            ObjectManager.mRole.partnerRecordDate.RegistCallback(OnPartnerRecordChange);
            ObjectManager.mRole.partnerBondRecordData.RegistCallback(OnPartnerBondRecordChange);
            ObjectManager.mRole.partnerHelpRecordData.RegistCallback(OnPartnerHelpRecordChange);
            ObjectManager.mRole.partnerArrayRecordData.RegistCallback(OnPartnerArrayRecordChange);
            // The skill view is reached through Instance.Get rather than the role, yet it is still
            // subscribed only inside the role check.
            Instance.Get<PartnerSkillDataView>().RegistOnSkillInfoChangedCallBack(UpdateSkillInfo);
            ObjectManager.mRole.RegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
            ObjectManager.mRole.RegistOnPartnerViewAddCallBack(OnPartnerViewAdd);
        }
    }

    //注销武将属性变化的相关回调
    private void UnRegistCallBack()
    {
        // Like RegistCallBack, this does nothing when the role is absent at the time of the call.
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.UnRegistOnPartnerPropChangeCallBack(OnPartnerViewChange);
            ObjectManager.mRole.partnerRecordDate.UnRegistCallback(OnPartnerRecordChange);
            ObjectManager.mRole.partnerBondRecordData.UnRegistCallback(OnPartnerBondRecordChange);
            ObjectManager.mRole.partnerHelpRecordData.UnRegistCallback(OnPartnerHelpRecordChange);
            ObjectManager.mRole.partnerArrayRecordData.UnRegistCallback(OnPartnerArrayRecordChange);
            Instance.Get<PartnerSkillDataView>().UnRegistOnSkillInfoChangedCallBack(UpdateSkillInfo);
            ObjectManager.mRole.UnRegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
            ObjectManager.mRole.UnRegistOnViewAddCallBack(OnPartnerViewAdd);
        }
    }

    /// <summary>
    /// 执行添加下阵武将的回调
    /// </summary>
    private void OnPartnerGiftsRecordAdd(params object[] args)
    {
        // Expects exactly two arguments with the partner id first. Other counts or other partners
        // are dropped, and a matching array is forwarded unchanged.
        if (args.Length != 2)
        {
            return;
        }

        string id = args[0].ToString();
        if (id != curSelectPartnerData.id)
        {
            return;
        }

        if (OnPartnerGiftRecordAdd != null)
        {
            OnPartnerGiftRecordAdd.ExecuteCalls(args);
        }
    }

    /// <summary>
    /// 执行移除下阵武将的回调
    /// </summary>
    private void OnPartnerGiftsRemoveRemove(params object[] args)
    {
        // Applies the same two-argument, selected-id filter as the add handler before firing the
        // remove listeners.
        if (args.Length != 2)
        {
            return;
        }

        string id = args[0].ToString();
        if (id != curSelectPartnerData.id)
        {
            return;
        }

        if (OnPartnerGiftRecordRemove != null)
        {
            OnPartnerGiftRecordRemove.ExecuteCalls(args);
        }
    }

    /// <summary>
    /// 执行下阵武将的属性变化的回调
    /// </summary>
    private void OnPartnerGiftsRecordChange(params object[] args)
    {
        // Hooked to the role's gift record change notification. An event is forwarded only if its
        // first argument's text equals the selected partner's id.
        if (args.Length != 2)
        {
            return;
        }

        string id = args[0].ToString();
        if (id != curSelectPartnerData.id)
        {
            return;
        }

        if (OnPartnerGiftRecordChange != null)
        {
            OnPartnerGiftRecordChange.ExecuteCalls(args);
        }
    }

    /// <summary>
    /// 更新技能信息
    /// </summary>
    /// <param name="args"></param>
    private void UpdateSkillInfo(params object[] args)
    {
        // Unlike the gift handlers, this also drops a null array. It applies no selection filter.
        if (args == null || args.Length != 2)
        {
            return;
        }

        if (OnPartnerSkillViewModi != null)
        {
            OnPartnerSkillViewModi.ExecuteCalls(args);
        }
    }

    /// <summary>
    /// 执行武将属性变化的回调
    /// </summary>
    private void OnPartnerViewChange(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }

        // Arguments arrive as (key, id). With key "Work" and a different partner's id, the event
        // still fires because Work and WorkCD pass for any partner. With key "PetScore", it fires
        // only when id equals the selected id.
        string key = args[0].ToString();
        string id = args[1].ToString();
        if (curSelectPartnerData.id == id || key == PartnerStatEnum.Work.ToString() || key == PartnerStatEnum.WorkCD.ToString())
        {
            if (OnPartnerVoChange != null)
            {
                // The key and id are forwarded as strings, not as the original argument objects.
                OnPartnerVoChange.ExecuteCalls(key, id);
            }
        }
    }

    /// <summary>
    /// 执行武将添加的回调
    /// </summary>
    private void OnPartnerViewAdd(params object[] args)
    {
        if (args == null || args.Length != 1)
        {
            return;
        }

        // Only the added entry's partnerID is compared with the selection. Listeners then get the
        // selected record rather than this view item.
        PartnerDataViewObjectItem item = args[0] as PartnerDataViewObjectItem;
        if (curSelectPartnerData.id == item.partnerID)
        {
            if (OnPartnerVoAdd != null)
            {
                OnPartnerVoAdd.ExecuteCalls(curSelectPartnerData);
            }
        }
    }

    /// <summary>
    /// 执行武将数据项变化的回调
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="key"></param>
    /// <param name="item"></param>
    private void OnPartnerRecordChange(RecordMode mode, string key, PartnerRecordItem item)
    {
        // ADD and REMOVE records are ignored, as are updates to partners other than the selected
        // one.
        if (mode == RecordMode.UPDATE && item.id == curSelectPartnerData.id)
        {
            if (OnPartnerRecordModi != null)
            {
                OnPartnerRecordModi.ExecuteCalls(item);
            }
        }
    }

    /// <summary>
    /// 执行武将缘分数据项变化的回调
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="key"></param>
    /// <param name="item"></param>
    private void OnPartnerBondRecordChange(RecordMode mode, string key, PartnerBondDataRecordItem item)
    {
        switch (mode)
        {
            case RecordMode.ADD:
            case RecordMode.UPDATE:
                // Membership is decided by the role from the selected id and the bond's BondID.
                // REMOVE falls through the switch and is ignored.
                if (ObjectManager.mRole.CheckCurPartnerInBond(curSelectPartnerData.id, item.BondID))
                {
                    if (OnPartnerBondRecordModi != null)
                    {
                        OnPartnerBondRecordModi.ExecuteCalls(item);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 执行武将助阵数据项变化的回调
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="key"></param>
    /// <param name="item"></param>
    private void OnPartnerHelpRecordChange(RecordMode mode, int key, PartnerHelpRecordItem item)
    {
        // There is no selection filter, and REMOVE is ignored. The key is an int here, unlike the
        // string keys of the other record tables.
        switch (mode)
        {
            case RecordMode.ADD:
            case RecordMode.UPDATE:
                if (OnPartnerHelpRecordModi != null)
                {
                    OnPartnerHelpRecordModi.ExecuteCalls(item);
                }
                break;
        }
    }

    /// <summary>
    /// 执行阵型数据项变化的回调
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="key"></param>
    /// <param name="item"></param>
    private void OnPartnerArrayRecordChange(RecordMode mode, string key, PartnerBaseRecordItem item)
    {
        // All three modes pass. The mode goes out after the item, so listeners can tell a removal
        // from an add or update.
        switch (mode)
        {
            case RecordMode.ADD:
            case RecordMode.REMOVE:
            case RecordMode.UPDATE:
                if (OnPartnerArrayRecordModi != null)
                {
                    OnPartnerArrayRecordModi.ExecuteCalls(item, mode);
                }
                break;
        }
    }
}
