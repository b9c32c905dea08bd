/*
 * Builds a panel of continuous-charge reward rows from the SevenContinuousChargeData template.
 * Each row shows a title, pooled reward item icons and one of three button states. The state comes
 * from two bit-flag integers on ObjectManager.mRole: the count of set bits in
 * sevenConChargeProFalg is compared with the row's Day, and bit ChargeLevel-1 of
 * sevenConChargeGetFalg marks the reward as claimed. Opening clears old rows, rebuilds them and
 * binds change callbacks for both flags; those callbacks restyle the rows in place and refresh the
 * red point and tips. Hiding unbinds the callbacks and returns every pooled object.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Tmp;
using Galletro.Client.Util.Common;
using Galletro.Framework.Client;
using Galletro.Framework.Client.Assets;
using Galletro.GameConfig.Core;
using Galletro.Protocol.Private.Core;
using Galletro.Protocol.Private.S2C;
using UnityEngine;
using UnityEngine.UI;

public class SevenDayConPanel : SubPanelLogic
{
    private GameObject conItem;
    private GameObject continuousItemGroup;
    private Text process;
    private Text tips;

    private List<NormalItem> normalItems;
    private List<GameObject> continuousChargeItems;
    
    private int curSelectDay = -1;

    public SevenDayAwardPanel sevenDayAwardPanel;

    private SevenContinuousChargeData sccData;

    protected override void OnInit()
    {
        base.OnInit();
        conItem = gameObject.FindChild("PoolPrefab/ConItem");
        continuousItemGroup = gameObject.FindChild("Middle/ContinuousCharge/ContinuousItemGroup");

        process = gameObject.FindChild<Text>("Bottom/process");
        tips = gameObject.FindChild<Text>("Bottom/Tips");

        sccData = TemplateManager.GetTemplateData<SevenContinuousChargeData>();
        
        // Registers the hidden template row as the "ConItem" pool, so that PopPrefab("ConItem") in
        // OpenContinuousCharge can hand out copies of it.
        PoolManagerUtils.CreatePrefabPool("ConItem", conItem);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Clearing first unbinds the callbacks and recycles rows from any earlier open, so
        // reopening does not duplicate rows or callback bindings.
        OnClear();
        OpenContinuousCharge();
        BindPropManager.BindProp(ObjectManager.mRole, "SevenConChargeProFalg",
            OnConPropChangeCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "SevenConChargeGetFalg",
            OnConPropChangeCallBack);
    }

    private void OpenContinuousCharge()
    {
        // Remaining days are 7 minus the server start days plus 1; for example, 3 start days shows
        // 5.
        process.text = string.Format(TextManager.GetUIString("SevenDayCon_process_text"),(7-UtilTools.GetServerStartDays()+1));
        UpdateTips();
        
        foreach (var info in sccData.GetAll())
        {
            var ammo = PoolManagerUtils.PopPrefab("ConItem");
            if (ammo != null)
            {
                var btnType = GetConBtnState(info.ChargeLevel);
                Button btn = null;
                ConItemSetInfo(ammo, info.Title, info.Award, btnType, ref btn);
                if (btn != null)
                {
                    // The level is copied into a local so that each row's click handler requests
                    // the level of its own row.
                    var tempChargeLv = info.ChargeLevel;
                    BindButton(btn, () => { OnClickContinuousChargeBtn(tempChargeLv); });
                }
                ammo.transform.AttachTo(continuousItemGroup.transform);
                // The list is created lazily when the first row is added.
                continuousChargeItems ??= new List<GameObject>();
                continuousChargeItems.Add(ammo);
            }
        }
    }
    
    protected override void OnClose()
    {
        base.OnClose();
        Hide();
    }

    protected override void OnHide()
    {
        base.OnHide();
        isOpened = false;

        OnClear();
    }

    private void OnClear()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "SevenConChargeProFalg",
            OnConPropChangeCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SevenConChargeGetFalg",
            OnConPropChangeCallBack);

        // Reward icons from all rows go back to the shared NormalItem pool. The list is then
        // emptied so a later clear cannot recycle them twice.
        if (normalItems != null && normalItems.Count > 0)
        {
            for (int i = 0; i < normalItems.Count; i++)
            {
                if (normalItems[i] != null)
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                        normalItems[i].gameObject);
                }
            }

            normalItems.Clear();
        }

        if (continuousChargeItems != null)
        {
            foreach (var t in continuousChargeItems)
            {
                // Rows go back to the "ConItem" pool after their child reward icons have already
                // been recycled above.
                PoolManagerUtils.PushPrefab("ConItem",t);   
            }
            
            continuousChargeItems.Clear();
        }
    }

    private void UpdateDailyGiftItem()
    {
    }

    void OnActivityList()
    {
        MessageHandler.OnLogicRequestWelfareState(1);
    }

    private enum BtnType : int
    {
        UnComplete,
        Get,
        Completed
    }

    /// <summary>
    /// Fills one row. If Desc or the item group is missing, or the award string fails to parse, it
    /// returns before setting the button state, leaving btn null so the caller binds no click.
    /// </summary>
    private void ConItemSetInfo(GameObject go, string title, string awardId, BtnType btnType, ref Button btn)
    {
        go.SetActive(true);

        var text = go.FindChild<Text>("Desc");
        var itemGroup = go.FindChild("root/Items/Group");

        if (text == null || itemGroup == null)
        {
            return;
        }

        text.text = TextManager.GetUIString(title);
        
        // The award string is parsed into an item-to-count map, and one pooled NormalItem is
        // loaded per entry.
        var dic = new Dictionary<ItemInfo, int>();
        if (!UtilsProp.GetItemInfoByStr(awardId, ref dic))
        {
            return;
        }

        foreach (var kv in dic)
        {
            var item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            var itemParam = new NormalItem.NormalItemParam()
            {
                itemInfo = kv.Key,
                num = kv.Value,
                showTip = true
            };

            if (item != null)
            {
                item.Open(new object[] {itemParam});
                item.transform.AttachTo(itemGroup.transform);

                normalItems ??= new List<NormalItem>();
                normalItems.Add(item);
            }
        }

        SetBtnState(go,btnType);
        

        // btn is handed back whenever GetBtn exists, whatever the state, so hidden buttons are
        // bound as well and become clickable once state changes show them.
        var getBtn = go.FindChild<Button>("root/Btns/GetBtn");
        if (getBtn != null)
        {
            btn = getBtn;
        }
    }

    /// <summary>
    /// Exactly one of the three button children is made active. If any child is missing, nothing
    /// changes.
    /// </summary>
    private void SetBtnState(GameObject go,BtnType btnType)
    {
        var unComplete = go.FindChild("root/Btns/UnComplete");
        var getBtn = go.FindChild<Button>("root/Btns/GetBtn");
        var completed = go.FindChild("root/Btns/Completed");
        
        if(unComplete==null || getBtn==null || completed==null)
            return;

        switch (btnType)
        {
            case BtnType.UnComplete:
                unComplete.SetActive(true);
                getBtn.gameObject.SetActive(false);
                completed.SetActive(false);
                break;
            case BtnType.Get:
                unComplete.SetActive(false);
                getBtn.gameObject.SetActive(true);
                completed.SetActive(false);
                break;
            case BtnType.Completed:
                unComplete.SetActive(false);
                getBtn.gameObject.SetActive(false);
                completed.SetActive(true);
                break;
        }
    }

    private void SetCountText(GameObject go, SevenDailyGiftStruct award)
    {
        if (go == null)
            return;
        
        var txt = go.FindChild<Text>("root/Text/Count");

        if (txt == null)
            return;

        // Shows the role's gift count for this charge level against the award's Count.
        txt.text = string.Format(TextManager.GetUIString("SevenDayCharge_gift_count"), ObjectManager.mRole.sevenGiftRecordData.GetGiftCountByLv(award.ChargeLevel), award.Count);
    }

    private void OnClickContinuousChargeBtn(int chargeLv)
    {
        MessageHandler.OnLogicGetConCharge(chargeLv);
    }

    private void OnConPropChangeCallBack(IGameSceneObject sceneObj)
    {
        // Row i is restyled from template entry i. This relies on the rows having been appended in
        // GetAll order.
        for (int i = 0; i < continuousChargeItems.Count; ++i)
        {
            var btnType = GetConBtnState(sccData.GetAll()[i].ChargeLevel);
            SetBtnState(continuousChargeItems[i],btnType);
        }

        RedPointHelp.UpdateRedPoint<SevenDayAwardPanel>(sevenDayAwardPanel);
        UpdateTips();
    }

    private void UpdateTips()
    {
        BindText(tips,string.Format(TextManager.GetUIString("SevenDayConPanel_Tips"),GetConDays(ObjectManager.mRole.sevenConChargeProFalg)));
    }
    
    /// <summary>
    /// Example: chargeLv 3 with Day 2 and sevenConChargeProFalg 0b101 gives 2 days, which meets the
    /// requirement. Bit 2 of sevenConChargeGetFalg then chooses Get if it is clear and Completed if
    /// it is set. A level missing from the template is UnComplete.
    /// </summary>
    private SevenDayConPanel.BtnType GetConBtnState(int chargeLv)
    {
        // Charge levels start at 1, so level n maps to bit n-1 of the claim flags.
        var index = chargeLv - 1;
        var info = sccData.Query(a => a.ChargeLevel == chargeLv);
        
        if (info == null)
            return BtnType.UnComplete;
        var downDays = info.Day;
        
        if (GetConDays(ObjectManager.mRole.sevenConChargeProFalg)>=downDays)
        {
            if (((ObjectManager.mRole.sevenConChargeGetFalg >> index) & 1) == 0)
            {
                return BtnType.Get;   
            }
            else
            {
                return BtnType.Completed;
            }
        }
        else
        {
            return BtnType.UnComplete;
        }
    }

    /// <summary>
    /// Returns false below the configured opening level. Otherwise it returns true as soon as any
    /// level has enough counted days and its claim bit is clear.
    /// </summary>
    public static bool IsShowSevenDayConRedPoint(params object[] vars)
    {
        if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("SevenChargeOpenLevel"))
            return false;
        
        var cInfos = TemplateManager.GetTemplateData<SevenContinuousChargeData>().GetAll();
        for (int i = 0, count = cInfos.Length; i < count; ++i)
        {
            var index = cInfos[i].ChargeLevel;
            // In C#, subtraction binds tighter than the shift operator, so this shifts by index-1,
            // matching the bit mapping in GetConBtnState.
            if (GetConDays(ObjectManager.mRole.sevenConChargeProFalg)>=cInfos[i].Day && ((ObjectManager.mRole.sevenConChargeGetFalg >> index - 1) & 1) == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the set bits among the lowest maxDay bits, where maxDay is the Day of the last
    /// template entry. For example, flag 0b1011 with maxDay 7 gives 3, and bits at maxDay or above
    /// are ignored. Null or empty template data gives 0.
    /// </summary>
    public static int GetConDays(int senvenConFalg)
    {
        var infos = TemplateManager.GetTemplateData<SevenContinuousChargeData>().GetAll();
        if (infos != null && infos.Length > 0)
        {
            var maxDay = infos[infos.Length - 1].Day;

            var count = 0;
            for (int i = 0; i < maxDay; ++i)
            {
                if (((senvenConFalg >> i) & 1) == 1)
                {
                    count ++;
                }
            }

            return count;
        }
        else
        {
            return 0;
        }
    }
}
