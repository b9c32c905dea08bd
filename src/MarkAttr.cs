/*
 * Fills one attribute row from either an Attri (OnRefresh, with the added amount shown only when
 * positive) or a BasePackInfo (RefreshProp, where the added amount is always hidden).
 */
using UnityEngine;
using UnityEngine.UI;

public class MarkAttr : SubPanelLogic {
    Text attrName;
    Text attrAdd;
    Attri attr;
    Text attrValue;

    //初始化
    protected override void OnInit()
    {
        attrName = base.gameObject.FindChild<Text>("attrName");
        attrAdd = base.gameObject.FindChild<Text>("attrAdd");
        attrValue = base.gameObject.FindChild<Text>("attrValue");
    }

    //被打开时调用, 可选
    protected override void OnOpen(params object[] args)
    {
        if(args == null)
        {
            return;
        }
        Refresh(args);
    }

    //刷新函数 可选
    protected override void OnRefresh(params object[] args)
    {
        attr = args[0] as Attri;
        // The name is shown as stored, while RefreshProp looks its name up through TextManager.
        attrName.text = UtilTools.StringBuilder(attr.propName);
        attrValue.text = UtilTools.StringBuilder("+", attr.haveValue);
        attrAdd.text = "+" + attr.value;
        attrAdd.gameObject.SetActive(attr.value>0);
    }

    public void RefreshProp(object o)
    {
        BasePackInfo propInfo = o as BasePackInfo;
        attrName.text = UtilTools.StringBuilder( TextManager.GetUIString(propInfo.ValueName));
        // Names containing "Rate" get a percent sign; for these, ValueNum must parse as an int, or
        // int.Parse throws.
        if (propInfo.ValueName.Contains("Rate"))
        {
            attrValue.text = UtilTools.StringBuilder("+", int.Parse(propInfo.ValueNum), "%");
        }
        else
        {
            attrValue.text = UtilTools.StringBuilder("+", propInfo.ValueNum);
        }
        attrAdd.gameObject.SetActive(false);
    }
}
