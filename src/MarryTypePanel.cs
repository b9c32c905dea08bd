/*
 * Lets the player pick a proposal ring type and send the proposal. OnOpen builds one pooled row
 * per MarryData entry, each holding a shared NormalItem icon for the ring, its description and a
 * hidden Select marker. Clicking a row records it in curSelect and curType; Confirm then checks
 * the selection and ring ownership before sending the proposal by type ID. Hiding resets the
 * selection and returns rows and icons to their pools, and closing also destroys the row pool.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MarryTypePanel: PanelLogic 
{
    /// <summary>
    /// Values are cast directly from MarryData IDs and back, so they must match those IDs; None (0)
    /// means nothing is selected.
    /// </summary>
    private enum MarryType
    {
        None = 0,
        Type1 = 1,
        Type2 = 2,
        Type3 = 3,
    }
    private Button                  confirmBtn;
    private Button                  cancelBtn;
    private GameObject              typeItem;
    private GameObject              content;
    private List<GameObject>        typeItemList;
    private List<NormalItem>        normalList;

    private MarryType               curType;
    private GameObject              curSelect;

    public MarryTypePanel() : base("MarryTypePanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        confirmBtn              = gameObject.FindChild<Button>("Root/Confirm");
        cancelBtn               = gameObject.FindChild<Button>("Root/Cancel");
        content                 = gameObject.FindChild("Root/TypeScroll/Viewport/Content");
        typeItem                = gameObject.FindChild("Root/TypeScroll/Viewport/RingItem");
        typeItemList            = new List<GameObject>();
        normalList              = new List<NormalItem>();

        BindButton(cancelBtn, Hide, ButtonAniType.shake);
        BindButton(confirmBtn, OnClickConfirmBtn, ButtonAniType.shake);

        PoolManagerUtils.CreatePrefabPool("TypeItem", typeItem, false);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        MarryStruct[] marrys = TemplateManager.GetTemplateData<MarryData>().GetAll();
        for (int i = 0; i < marrys.Length; i++)
        {
            // Declared inside the loop body, so each row's click lambda captures its own ID rather
            // than a shared variable.
            int type = marrys[i].ID;
            GameObject go = PoolManagerUtils.PopPrefab("TypeItem");
            if (null != go)
            {
                go.SetActive(true);
                GameObject ringItem = go.FindChild("Item");
                Text       desc     = go.FindChild<Text>("Desc");
                GameObject select   = go.FindChild("Select");
                Button     btn      = go.GetComponent<Button>();

                ItemInfo itemInfo = UtilsProp.GetItemInfo(marrys[i].RingID, 0);
                NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                // num is the ring count in the package, and bEnough is true at one or more rings;
                // e.g. two rings give num 2 and bEnough true.
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
                {
                    itemInfo = itemInfo,
                    showLink = true,
                    num = Instance.Get<PackageDataView>().GetPackItemCountByItemId(marrys[i].RingID),
                    bEnough = Instance.Get<PackageDataView>().GetPackItemCountByItemId(marrys[i].RingID) >= 1,
                };
                normalItem.Open(param);
                normalItem.transform.AttachTo(ringItem.transform);

                if (null != desc)
                {
                    desc.text = TextManager.GetItemDesc(UtilTools.StringBuilder(itemInfo.strID, "_desc"));
                }

                if (null != select)
                {
                    select.SetActive(false);
                }

                if (null != btn)
                {
                    BindButton(btn, () => { OnClickTypeItem(go, (MarryType)type); }, ButtonAniType.shake);
                }
                go.transform.AttachTo(content.transform);
                // OnClear walks both lists to recycle their contents, so each pooled object is
                // added only once.
                if (!typeItemList.Contains(go))
                {
                    typeItemList.Add(go);
                }
                if (!normalList.Contains(normalItem))
                {
                    normalList.Add(normalItem);
                }
            }
        }
    }

    /// <summary>
    /// 选择求婚戒指
    /// </summary>
    /// <param name="typeItem"></param>
    /// <param name="type"></param>
    private void OnClickTypeItem(GameObject typeItem, MarryType type)
    {
        // Only one Select marker is lit at a time: the previous row's marker is turned off before
        // the new row's is shown.
        if (null != curSelect)
        {
            GameObject lastSelect = curSelect.FindChild("Select");
            if (null != lastSelect)
            {
                lastSelect.SetActive(false);
            }
        }
        curSelect = typeItem;
        GameObject _curSelect = curSelect.FindChild("Select");
        if (null != _curSelect)
        {
            _curSelect.SetActive(true);
        }
        curType = type;
    }

    private void OnClickConfirmBtn()
    {
        if (curType != MarryType.None)
        {
            MarryStruct mStruct = TemplateManager.GetTemplateData<MarryData>().GetTemplate((int)curType);
            int ringCount             = Instance.Get<PackageDataView>().GetPackItemCountByItemId(mStruct.RingID);
            // If a type is chosen but there is no ring in the package, nothing is sent and the
            // panel stays open.
            if (ObjectManager.mRole.HaveEnoughItem(mStruct.RingID, 1))
            {
                MessageHandler.OnLogicPropose((int)curType);
                Hide();
            }
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_marry_type_not_selected"), true);
        }
    }

    /// <summary>
    /// 开启，关闭ui和pool方法
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        // Resetting here means a reopened panel starts with no selection, so Confirm shows the
        // not-selected message until a row is clicked.
        curType     = MarryType.None;
        curSelect   = null;
        OnClear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        OnClear();
        // The row pool is destroyed only after OnClear has pushed the open rows back into it.
        PoolManagerUtils.DestoryPools("TypeItem");
    }

    private void OnClear()
    {
        // Ring icons come from the shared NormalItem pool rather than the TypeItem pool, so they
        // are recycled separately, before the rows.
        foreach (var item in normalList)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        }
        normalList.Clear();

        foreach (var item in typeItemList)
        {
            PoolManagerUtils.PushPrefab("TypeItem", item);
        }
        typeItemList.Clear();
    }
}
