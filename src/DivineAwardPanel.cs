/*
 * Shows the result of a divine-weapon draw. The caller passes a purchase-reward string, a list of
 * "item,count" award strings, a repeat callback and the draw type, and OnOpen builds pooled item
 * views for both reward sets. Award views start at the centre of the scroll content with zero
 * scale. A single award is tweened to the centre point, while several awards fly one after another
 * to the numbered item points. The again button calls the stored callback with the same draw type
 * and hides the panel, and hiding or closing returns all views to the pool.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class DivineAwardPanel : PanelLogic
{

    #region Constant Define Region

    /// <summary>
    /// Duration in seconds of each item's move, scale and rotation tween; with ten awards the
    /// chained sequence takes 10 × 0.15 = 1.5 seconds.
    /// </summary>
    private const float tweenTime = 0.15f;

    #endregion // Constant Define End

    #region Field Define Region

    private Button againBtn;
    private Button confirmBtn;
    private Transform awardPointParent;
    private Transform buyItemPoint;
    private Text againText;
    private ScrollRect awardParent;
    private Action<DivineWeaponPanel.DrawType> againFunc;
    private DivineWeaponPanel.DrawType type;
    /// <summary>
    /// Purchase rewards parsed from the first open parameter, keyed by item with the count as
    /// value; they are shown at buyItemPoint.
    /// </summary>
    private Dictionary<ItemInfo, int> buyAwardList = null;
    /// <summary>
    /// Raw award entries in "item,count" form, taken from the second open parameter.
    /// </summary>
    private List<string> awardList = null;
    /// <summary>
    /// Views for the purchase rewards, held so OnClear can return them to the pool.
    /// </summary>
    private List<NormalItem> buyNormalList = null;
    private List<NormalItem> normalList = null;
    /// <summary>
    /// Target slots ItemPoint_1 to ItemPoint_20; the list index matches the award index in
    /// TweenTenItem, so at most 20 awards are moved into place.
    /// </summary>
    private List<RectTransform> itemPoints = null;
    private RectTransform itemPointCenter = null;


    #endregion // Field Define End

    #region Constructor Method
    public DivineAwardPanel(string name)
        : base("DivineAwardPanel")
    {

    }
    #endregion // Constructor Method

    #region Override Methods

    protected override void OnInit()
    {
        base.OnInit();
        againBtn = gameObject.FindChild<Button>("Root/Bottom/Again");
        confirmBtn = gameObject.FindChild<Button>("Root/Bottom/Confirm");
        awardParent = gameObject.FindChild<ScrollRect>("Root/Middle/Scroll View");
        itemPointCenter = gameObject.FindChild<RectTransform>("Root/Middle/Scroll View/Viewport/Content/ItemPointCenter");
        buyItemPoint = gameObject.FindChild<Transform>("Root/Middle/BuyItem/ItemPoint");
        againText = gameObject.FindChild<Text>("Root/Bottom/Again/Text");
        itemPoints = new List<RectTransform>();
        for (int i = 1; i <= 20; i++)
        {
            itemPoints.Add(gameObject.FindChild<RectTransform>(string.Format("Root/Middle/Scroll View/Viewport/Content/ItemPoint_{0}", i)));
        }

        // Confirm only hides the panel; the again button is bound in OnOpen because it needs the
        // callback and draw type passed there.
        BindButton(confirmBtn, HideSelf, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // With fewer than four parameters the panel opens without parsed data and without an again
        // binding.
        if (showParams.Length < 4)
        {
            return;
        }
        buyAwardList = new Dictionary<ItemInfo, int>();
        // The helper fills buyAwardList, which is passed by reference.
        UtilsProp.GetItemInfoByStr((string)showParams[0], ref buyAwardList);
        awardList = (List<string>)showParams[1];
        againFunc = (Action<DivineWeaponPanel.DrawType>)showParams[2];
        // The fourth parameter also selects the again button label in GetAgainText.
        type = (DivineWeaponPanel.DrawType)(int)showParams[3];

        ShowAward();
        BindButton(againBtn, () =>
        {
            againFunc(type);
            HideSelf();
        }, UIBase.ButtonAniType.shake);

        BindText(againText, GetAgainText());
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        OnClear();
    }

    protected override void OnHide()
    {
        base.OnHide();
        OnClear();
    }

    /// <summary>
    /// Runs on both hide and close. Award views have the position and scale tweens on their
    /// transform killed before recycling; purchase-reward views are never tweened, so they are
    /// recycled directly.
    /// </summary>
    private void OnClear()
    {
        if (normalList != null)
        {
            foreach (var temp in normalList)
            {
                temp.transform.DOKill();
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, temp.gameObject);
            }
            normalList.Clear();
        }

        if (buyNormalList != null)
        {
            foreach (var temp in buyNormalList)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, temp.gameObject);
            }
            buyNormalList.Clear();
        }
    }
    #endregion // Override Methods End

    #region Public Methods

    #endregion // Public Method End

    #region Private Methods

    private void ShowAward()
    {
        if (awardList == null)
        {
            return;
        }

        if (normalList == null)
        {
            normalList = new List<NormalItem>();
        }
        normalList.Clear();

        if (buyNormalList == null)
        {
            buyNormalList = new List<NormalItem>();
        }
        buyNormalList.Clear();

        // Purchase rewards attach straight to buyItemPoint with no animation.
        foreach (var temp in buyAwardList)
        {
            NormalItem tempView = UIManager.CreateNormalItem(temp.Key, temp.Value);
            tempView.transform.AttachTo(buyItemPoint);
            buyNormalList.Add(tempView);
        }

        foreach (var temp in awardList)
        {
            // An entry must split into exactly two parts; "1001,5" gives key "1001" and count 5,
            // while "1001" or "1001,5,x" is skipped, and a non-numeric count makes int.Parse
            // throw.
            string[] itemInfo = temp.Split(new char[] { ',' });
            if (itemInfo.Length != 2)
            {
                continue;
            }
            ItemInfo item = UtilsProp.GetItemInfo(itemInfo[0]);
            int count = int.Parse(itemInfo[1]);
            NormalItem tempView = UIManager.CreateNormalItem(item, count);
            tempView.transform.AttachTo(awardParent.content.transform);
            RectTransform rect = tempView.GetComponent<RectTransform>();
            if (rect != null)
            {
                // Centred anchors, a zero position and zero scale make each award appear to grow
                // out of the content centre when its tween starts.
                rect.anchorMax = rect.anchorMin = Vector2.one * 0.5f;
                rect.anchoredPosition = Vector3.zero;
            }
            tempView.transform.localScale = Vector3.zero;
            normalList.Add(tempView);
        }

        // The branch uses awardList.Count, not the number of views created, so if skipping leaves
        // one view from two entries, TweenTenItem(0) still moves it to ItemPoint_1.
        if (awardList.Count == 1)
        {
            TweenOneItem();
        }
        else if (awardList.Count > 1)
        {
            TweenTenItem(0);
        }
    }

    /// <summary>
    /// Moves the single award to ItemPointCenter. Anchors are copied first so the target
    /// anchoredPosition is read in the same anchor frame, then position, scale to 1 and rotation
    /// run in parallel over tweenTime.
    /// </summary>
    private void TweenOneItem()
    {
        if (itemPoints == null || normalList.Count < 1)
        {
            return;
        }

        float tempValue = (-90);
        RectTransform tempTran = normalList[0].GetComponent<RectTransform>();
        tempTran.anchorMax = itemPointCenter.anchorMax;
        tempTran.anchorMin = itemPointCenter.anchorMin;
        tempTran.DOAnchorPos(itemPointCenter.anchoredPosition, tweenTime);
        tempTran.transform.DOScale(Vector3.one, tweenTime);
        // Rotation runs as a float tween from -90 to 0 whose update writes the z Euler angle, so
        // the item turns a quarter turn while arriving.
        DOTween.To(() => { return tempValue; }, (x) => { tempValue = x; }, 0, tweenTime).OnUpdate(() =>
        {
            tempTran.transform.localEulerAngles = new Vector3(0, 0, tempValue);
        });
    }

    /// <summary>
    /// Animates award index into itemPoints[index], and when its position tween completes it calls
    /// itself with index + 1. The chain stops once index reaches the number of views or slots. For
    /// example, with 3 awards the calls run for 0, 1 and 2, and the call with 3 returns
    /// immediately.
    /// </summary>
    private void TweenTenItem(int index)
    {
        if (itemPoints == null || index >= itemPoints.Count || index >= normalList.Count)
        {
            return;
        }

        float tempValue = (-90);
        RectTransform tempTran = normalList[index].GetComponent<RectTransform>();
        tempTran.anchorMax = itemPoints[index].anchorMax;
        tempTran.anchorMin = itemPoints[index].anchorMin;
        tempTran.DOAnchorPos(itemPoints[index].anchoredPosition, tweenTime)
            .OnComplete(() => 
                {
                    index++;
                    TweenTenItem(index);
                });
        tempTran.transform.DOScale(Vector3.one, tweenTime);
        DOTween.To(() => { return tempValue; }, (x) => { tempValue = x; }, 0, tweenTime).OnUpdate(() =>
        {
            tempTran.transform.localEulerAngles = new Vector3(0, 0, tempValue);
        });
    }

    /// <summary>
    /// Maps the draw type to the again button's localized label; any other value falls back to the
    /// single-draw label.
    /// </summary>
    private string GetAgainText()
    {
        switch (type)
        {
            case DivineWeaponPanel.DrawType.One:
                return TextManager.GetUIString("DivineAwardPanel_agianBtn_oneText");
            case DivineWeaponPanel.DrawType.Ten:
                return TextManager.GetUIString("DivineAwardPanel_agianBtn_tenText");
            case DivineWeaponPanel.DrawType.Fifty:
                return TextManager.GetUIString("DivineAwardPanel_agianBtn_tweText");
            default:
                return TextManager.GetUIString("DivineAwardPanel_agianBtn_oneText");
        }
    }
    #endregion // Private Methods End
}
