/*
 * Displays one refinable attribute of the role's active mark as a progress row, and briefly shows
 * the gain from a refine result. OnInit resolves the marker panel, the mark template and the child
 * widgets. OnRefresh stores the attribute and draws it. InitAttrList then supplies the result
 * list, and UpdateAddProp looks up the stored attribute in it by type and shows the gain, which
 * Update hides after about one second. Because the gain lookup reads the stored attribute's type,
 * a refresh has to come before InitAttrList.
 */
using Galletro.Resource;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConcisePrefabInfo : SubPanelLogic
{

    UIText propName; //属性名
    Text propNum;      //属性数量
    Slider slider; //进度条
    Mark tplMark;
    MarkerPanel panel;

    Text addProp;

    /// <summary>
    /// Set by OnRefresh; UpdateAddProp and getConciseProp read it.
    /// </summary>
    Attri attr;

    /// <summary>
    /// isChange and time drive the timed display of the gain label in Update.
    /// </summary>
    bool isChange=false;

    float time = 0;

    List<Attri> attrList=new List<Attri>();

    GameObject nextProp;

    public bool isMax = false;
    //初始化
    protected override void OnInit()
    {
        attrList = new List<Attri>();
        base.OnInit();
        panel = UIManager.GetPanelScript<MarkerPanel>();
        tplMark = TemplateManager.GetTemplateData<MarkData>().GetTemplate(ObjectManager.mRole.activeMarkID);
        propName = base.gameObject.FindChild<UIText>("propName");
        propNum = base.gameObject.FindChild<Text>("propNum");
        slider = base.gameObject.FindChild<Slider>("Slider");
        addProp = base.gameObject.FindChild<Text>("addProp");
        nextProp = base.gameObject.FindChild("Image");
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
        propName.text = TextManager.GetUIString(attr.propName);
        // Both sides add haveValue: value 30, haveValue 20 and conciseMax 50 give "50/70" and a
        // slider of about 0.71.
        propNum.text = (attr.value+ attr.haveValue) + "/" + (attr.conciseMax+attr.haveValue);
        slider.value = ((float)(attr.value+attr.haveValue) / (attr.conciseMax+attr.haveValue));

        // At the cap the row shows the plain total and a preview of the next level instead of a
        // ratio.
        isMax = attr.value >= attr.conciseMax;

        nextProp.gameObject.SetActive(false);

        if (isMax)
        {
            float nextVal = TemplateManager.GetTemplateData<MarkPropGrowData>().GetNextLvHaveValueByIDAndPropType(tplMark, attr.propName);
            propNum.text = (attr.value + attr.haveValue).ToString();
            nextProp.gameObject.SetActive(true);
            // The next level's base minus this level's base, plus the current total: next 40,
            // current 30 and total 80 give 90. The preview stays hidden when this is not positive
            // or is below the current total, which happens when the next base is lower than the
            // current one.
            float enhanceValue = nextVal - TemplateManager.GetTemplateData<MarkPropGrowData>().GetHaveValueByIDAndPropType(tplMark, attr.propName) + attr.value + attr.haveValue;
            if (enhanceValue <= 0) nextProp.gameObject.SetActive(false);
            nextProp.gameObject.FindChild<Text>("nextProp").text = enhanceValue.ToString();
            if(enhanceValue < attr.value + attr.haveValue)
            {
                nextProp.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateAddProp()
    {
        isChange = true;
        time = 0;
        int gain = (int)getConciseProp(attr);
        if(gain > 0)
        {
            addProp.gameObject.SetActive(true);
            // A critical above 1 multiplies the shown gain and shows it enlarged in yellow: gain 5
            // with critical 2 shows "+10".
            if (panel.critical > 1)
            {
                addProp.transform.localScale = Vector3.one * 1.2f;
                addProp.text = "+" + gain * panel.critical;
                addProp.text = LabelTool.YellowString(addProp.text);
            }
            else
            {
                addProp.transform.localScale = Vector3.one;
                addProp.text = "+" + gain;
                addProp.text = LabelTool.GreenString(addProp.text);
            }
        }
        else
        {
            addProp.gameObject.SetActive(false);
        }
        
    }

    public void Update()
    {
        if (isChange)
        {
            time += Time.deltaTime;
            // The label stays up for just over one second after the latest UpdateAddProp, which
            // restarts the count.
            if(time > 1)
            {
                isChange = false;
                time = 0;
                addProp.gameObject.SetActive(false);
            }
        }
    }

    public void InitAttrList(List<Attri> attrList)
    {
        this.attrList = attrList;

        UpdateAddProp();
    }

    /// <summary>
    /// Returns the value of the first list entry with the same type, or 0 when none matches; the
    /// caller's int cast drops any fraction.
    /// </summary>
    float getConciseProp(Attri att)
    {
        foreach(Attri a in attrList)
        {
            if (att.type == a.type)
                return a.value;
        }
        return 0;
    }

    
}
