/*
 * Extends Text with an optional string lookup. When bTransferred is set, assigned text and the
 * m_UIString default are passed as keys to the static moQuery, and Format fills the looked-up
 * m_UIString with arguments. Enabling applies the default text and reports the component to
 * registCallBack; disabling reports it to unRegistCallBack. PlayerInfoData separately keeps static
 * shop items, shop configuration and the current server, with helpers to find that server's area
 * entry and drop unlisted products.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/UIText")]
public class UIText : Text
{

    [SerializeField]
    public bool bTransferred;

    [TextArea(3,10)]
    [SerializeField]
    public string m_UIString = string.Empty;

    public override string text
    {
        get
        {

            return m_Text;
        }
        set
        {
            // Dropping stored Format arguments makes a plain assignment override an earlier Format
            // call.
            varTexts = null;
            if (string.IsNullOrEmpty(value))
            {
                // Skips the redraw when both old and new text are empty.
                if (String.IsNullOrEmpty(m_Text))
                    return;
                m_Text = "";
                SetVerticesDirty();
            }
            else if (m_Text != value)
            {
                // With bTransferred, value is a key and m_Text is its lookup result, so the
                // comparison above is against looked-up text and assigning the same key again
                // looks it up again.
                SetText(value);
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
    }

    /// <summary>
    /// UIString专用
    /// </summary>
    /// <param name="vars"></param>
    public void Format(params object[] vars)
    {
        // Example: if moQuery(m_UIString) returns "Level {0}", Format(5) shows "Level 5". Without
        // bTransferred, m_UIString is shown as is and the arguments are ignored.
        varTexts = vars;
        SetText(m_UIString);
        SetVerticesDirty();
        SetLayoutDirty();
    }

    public static OnQueryString moQuery = null;

    private object[] varTexts;

    public static OnRegistCallBack registCallBack;
    public static OnUnRegistCallBack unRegistCallBack;


    /// <summary>
    /// query 被调用取得ID对应的字串
    /// </summary>
    /// <param name="strText">需被转换的string</param>
    public delegate String OnQueryString(string strText);
    public delegate void OnRegistCallBack(UIText text);
    public delegate void OnUnRegistCallBack(UIText text);
    /// <summary>
    /// 把搜寻对象转换成ID
    /// </summary>
    /// <param name="value"></param>
    private void SetText(string value)
    {
        if (!bTransferred)
        {
            m_Text = value;
            return;
        }
        if (moQuery == null)
            return;
        if (varTexts != null)
        {
            // Formats the looked-up m_UIString, not value, whenever arguments are stored.
            m_Text = String.Format(moQuery(m_UIString), varTexts);
        }
        else
            m_Text = moQuery(value);
    }
    private void SetDefaultText()
    {
        if (bTransferred)
        {
            if (!string.IsNullOrEmpty(m_UIString.Trim()) && !m_UIString.Equals("/n"))
            {
                SetText(m_UIString);
            }
            // Covers any non-empty m_UIString, including whitespace or "/n", so those also reach
            // SetText.
            if (!string.IsNullOrEmpty(m_UIString))
            {
                SetText(m_UIString);
            }
        }
    }

    protected override void OnEnable()
    {
        // Default text is applied before registration and before base.OnEnable.
        SetDefaultText();
        if (registCallBack != null)
        {
            registCallBack(this);
        }
        base.OnEnable();  
    }

    protected override void OnDisable()
    {
        if (unRegistCallBack != null)
        {
            unRegistCallBack(this);
        }
        base.OnDisable();   
    }
}

public class PlayerInfoData
{
    public static string mXAuth;

    public class PayItem
    {
        public long itemId;
        public string itemNumber;
        public long itemNum;
        public long itemPrice;
        public long firstReturn;
        public long normalReturn;
        public string icon;
        public bool bItem;
    }

    /// <summary>
    /// Replaced, not edited, by DelectInvalidProduct, so code holding the old list keeps the old
    /// items.
    /// </summary>
    public static List<PlayerInfoData.PayItem> shopsInfo = new List<PlayerInfoData.PayItem>();
    public static List<PlayerInfoData.PayItem> cardList = new List<PlayerInfoData.PayItem>();
    public static float exchangeRate = 0;

  
    public static Dictionary<String, System.Object> shopConfigInfo;
    public static ServerInfo mCurServerInfo;

    /// <summary>
    /// Returns the first areaList entry whose ip equals mCurServerInfo.IP, or null if none matches.
    /// shopConfigInfo must hold an areaList key, and mCurServerInfo must be set.
    /// </summary>
    public static Dictionary<string, System.Object> GetAreaList()
    {
        Dictionary<string, System.Object> data = null;
        List<System.Object> shopAreaList = shopConfigInfo["areaList"] as List<System.Object>;
        for (int i = 0; i < shopAreaList.Count; i++)
        {
            Dictionary<string, System.Object> itemObj = shopAreaList[i] as Dictionary<string, System.Object>;
            if (itemObj["ip"].Equals(PlayerInfoData.mCurServerInfo.IP))
            {
                data = itemObj;
                break;
            }
        }

        return data;
    }

    /// <summary>
    /// 删除无效的商品
    /// </summary>
    /// <param name="productIds"></param>
    public static void DelectInvalidProduct(List<string> productIds)
    {
        // Keeps, in order, the items whose itemNumber appears in productIds; an empty productIds
        // empties both lists.
        List<PayItem> validItems = new List<PayItem>();
        for (int i = 0; i < shopsInfo.Count; i++)
        {
            if (productIds.Contains(shopsInfo[i].itemNumber))
            {
                validItems.Add(shopsInfo[i]);
            }
        }

        shopsInfo = validItems;

        List<PayItem> validCardItems = new List<PayItem>();
        for (int i = 0; i < PlayerInfoData.cardList.Count; i++)
        {
            if (productIds.Contains(cardList[i].itemNumber))
            {
                validCardItems.Add(cardList[i]);
            }
        }

        cardList = validCardItems;
    }
}
