/*
 * Lists titles by category, shows the selected title's condition and stats, and lets the player
 * dress or undress it. Title rows are pooled "title" prefabs wrapped in TitleItem components.
 * ChangeTitleType returns the previous rows to the pool through OnClear, builds new rows from
 * TitleData for the chosen category and selects the first. The selection lives in curSelect and
 * curTitle, and RefreshTitleDetail reads both to fill the text and pick which of the dress and
 * undress buttons shows. Changes to the role's title records or its CurTitle property refresh
 * every row and the detail, and a separate overlay sums stat values over owned titles and over all
 * titles.
 */
using DG.Tweening;
using Excel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.RunTime.Client;
using static LogSystem;
using Galletro.Protocol;

public class TitlePanel : PanelLogic
{
    Button closeBtn;
    Button helpBtn;
    Button helpCloseBtn;
    Button allPropBtn;
    Button allPropCloseBtn;
    Button dressedBtn;
    Button unDressBtn;

    Toggle allTypeTg;
    Toggle activityTypeTg;
    Toggle specialTypeTg;

    Text conditionText;
    Text propText;
    Text getPropText;
    Text allPropText;
    GameObject helpPanel;
    GameObject allPropsPanel;
    GameObject titlePrefab;
    GameObject titleList;
    GameObject selecet;

    enum TitleType
    {
        /// <summary>
        /// Values match the TitleType column in the templates: Activity filters on 2 and Special on
        /// 3, while All takes every template.
        /// </summary>
        All = 1,
        Activity = 2,
        Special = 3,
    }

    /// <summary>
    /// Starts at the enum default of 0, which matches no member, so the first ChangeTitleType call
    /// with All is not skipped.
    /// </summary>
    TitleType curType;
    /// <summary>
    /// Template of the selected row, compared by reference in OnClickTitle to ignore repeat clicks.
    /// </summary>
    TitleStruct curSelect;
    TitleItem curTitle;
    TitleData titleData;
    /// <summary>
    /// Rows built for the current category; each object came from the "title" pool and goes back in
    /// OnClear.
    /// </summary>
    List<TitleItem> titleObjList;

    public TitlePanel(string name) : base("TitlePanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();

        closeBtn = gameObject.FindChild<Button>("MaskBG/Top/CloseBG/BtnClose");
        helpBtn = gameObject.FindChild<Button>("MaskBG/Top/CloseBG/Help");
        helpCloseBtn = gameObject.FindChild<Button>("Help/Bg");
        allPropBtn = gameObject.FindChild<Button>("MaskBG/Middle/Content/RBG/TitleProp/AllProps");
        allPropCloseBtn = gameObject.FindChild<Button>("AllPropsPanel/Bg");
        dressedBtn = gameObject.FindChild<Button>("MaskBG/Middle/Content/RBG/TitleProp/Dress");
        unDressBtn = gameObject.FindChild<Button>("MaskBG/Middle/Content/RBG/TitleProp/UnDress");
        allTypeTg = gameObject.FindChild<Toggle>("MaskBG/Middle/TypeTab/Type1");
        activityTypeTg = gameObject.FindChild<Toggle>("MaskBG/Middle/TypeTab/Type2");
        specialTypeTg = gameObject.FindChild<Toggle>("MaskBG/Middle/TypeTab/Type3");

        conditionText = gameObject.FindChild<Text>("MaskBG/Middle/Content/RBG/TitleDetail/ConditionText");
        propText = gameObject.FindChild<Text>("MaskBG/Middle/Content/RBG/TitleProp/Prop");
        getPropText = gameObject.FindChild<Text>("AllPropsPanel/AllPanel/Middle/Have/Viewport/Content");
        allPropText = gameObject.FindChild<Text>("AllPropsPanel/AllPanel/Middle/All/Viewport/Content");
        selecet = gameObject.FindChild("MaskBG/Middle/Content/LBG/Selected");
        helpPanel = gameObject.FindChild("Help");
        allPropsPanel = gameObject.FindChild("AllPropsPanel");
        titlePrefab = gameObject.FindChild("MaskBG/Middle/Content/LBG/TitlePrefab");
        titleList = gameObject.FindChild("MaskBG/Middle/Content/LBG/Scroll View/Viewport/Content");

        titleData = TemplateManager.GetTemplateData<TitleData>();
        titleObjList = new List<TitleItem>();

        // Registers the row template as the "title" pool source; ChangeTitleType pops from this
        // pool and OnClear pushes back to it.
        PoolManagerUtils.CreatePrefabPool("title",titlePrefab, false);

        // Both subscriptions made here are removed in OnClose.
        ObjectManager.mRole.titleRecordData.TitleRecordChange.AppendCalls(RefreshTitleCallBack);
        BindPropManager.BindProp(ObjectManager.mRole,"CurTitle",RefreshTitleState,false);

        BindAllBtns();
        RegistToggle();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // If the panel was last left on All, curType already equals All and this call returns,
        // keeping the existing rows and selection.
        ChangeTitleType(true, TitleType.All);
    }

    void BindAllBtns()
    {
        // Each binding is skipped when its button field is null.
        if (closeBtn != null)
        {
            BindButton(closeBtn,HideSelf);
        }
        if (helpBtn != null)
        {
            BindButton(helpBtn, () => {
                helpPanel.gameObject.SetActive(true);
            });
        }
        if (helpCloseBtn != null)
        {
            BindButton(helpCloseBtn, () => {
                helpPanel.gameObject.SetActive(false);
            });
        }
        if (allPropBtn != null)
        {
            BindButton(allPropBtn, ShowAllPropsPanel);
        }
        if (allPropCloseBtn != null)
        {
            BindButton(allPropCloseBtn, ()=> {
                allPropsPanel.gameObject.SetActive(false);
            });
        }
        if (dressedBtn != null)
        {
            BindButton(dressedBtn, OnClickDressBtn);
        }
        if (unDressBtn != null)
        {
            BindButton(unDressBtn, OnClickUnDressBtn);
        }
    }

    void RegistToggle()
    {
        if (allTypeTg != null)
        {
            // Toggles fire when switched on and when switched off. ChangeTitleType ignores the off
            // events, so only the newly selected tab rebuilds the list.
            allTypeTg.onValueChanged.AddListener((bool isOn) =>
            {
                ChangeTitleType(isOn, TitleType.All);
            });
        }
        if (activityTypeTg != null)
        {
            activityTypeTg.onValueChanged.AddListener((bool isOn) =>
            {
                ChangeTitleType(isOn, TitleType.Activity);
            });
        }
        if (specialTypeTg != null)
        {
            specialTypeTg.onValueChanged.AddListener((bool isOn) =>
            {
                ChangeTitleType(isOn, TitleType.Special);
            });
        }
    }

    void ChangeTitleType(bool isOn, TitleType type)
    {
        // Skips off events and repeats of the current category.
        if (!isOn || curType == type)
            return;

        curType = type;
        // Clears the selection and returns old rows to the pool before the new list is built.
        OnClear();

        TitleStruct[] list;
        switch (type)
        {
            case TitleType.All:
                list = titleData.GetAll();
                break;
            case TitleType.Activity:
                list = titleData.QueryAll((TitleStruct a) => a.TitleType == 2);
                break;
            case TitleType.Special:
                list = titleData.QueryAll((TitleStruct a) => a.TitleType == 3);
                break;
            default:
                list = titleData.GetAll();
                break;
        }

        foreach (TitleStruct title in list)
        {
            var obj = PoolManagerUtils.PopPrefab("title");
            // A pooled object may already carry a TitleItem, so it is fetched or added. It is then
            // reinitialised and given this panel as its owner before Open receives the template.
            TitleItem item = obj.GetOrAddComponent<TitleItem>();
            if (item != null)
            {
                item.Init();
                item.tp = this;
                item.Open(new object[] { title });
                item.transform.AttachTo(titleList.transform, true);
                titleObjList.Add(item);
            }
        }

        // Selects the first row. An empty category leaves nothing selected, and the detail text is
        // not refreshed.
        if (titleObjList.Count > 0)
            OnClickTitle(titleObjList[0]);
    }

    public void OnClickTitle(TitleItem titleItem)
    {
        // Templates are compared by reference, so clicking the selected row again does nothing.
        if (curSelect == titleItem.titleInfo)
            return;

        curSelect = titleItem.titleInfo;
        curTitle = titleItem;
        if (selecet != null)
        {
            selecet.SetActive(true);
            // The highlight is reparented under the clicked row and centred on it by setting
            // anchors and pivot to the middle and local position to zero.
            selecet.transform.AttachTo(curTitle.transform, true);
            var rect = selecet.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.anchorMin = Vector2.one * 0.5f;
                rect.anchorMax = Vector2.one * 0.5f;
                rect.pivot = Vector2.one * 0.5f;
                rect.localPosition = Vector3.zero;
            }
        }
        RefreshTitleDetail();
    }

    /// <summary>
    /// This does nothing unless curSelect and curTitle are set. Package must parse as an integer, otherwise
    /// int.Parse throws.
    /// </summary>
    void RefreshTitleDetail()
    {
        if (curSelect == null || curTitle == null)
            return;
        if (conditionText != null)
        {
            conditionText.text = TextManager.GetPropsString(curSelect.ConditionText);
        }
        var titlePack = PropManager.GetTitleBasePack(int.Parse(curSelect.Package));
        if (titlePack != null && propText != null)
        {
            propText.text = GetTitlePropDisplay(titlePack.GetPropsList(), true);
        }

        // Dressed shows only Undress, UnLock shows only Dress, and any other state hides both.
        if(curTitle.state == TitleItem.TitleState.Dressed)
        {
            dressedBtn.gameObject.SetActive(false);
            unDressBtn.gameObject.SetActive(true);
        }
        else if(curTitle.state == TitleItem.TitleState.UnLock)
        {
            dressedBtn.gameObject.SetActive(true);
            unDressBtn.gameObject.SetActive(false);
        }
        else
        {
            dressedBtn.gameObject.SetActive(false);
            unDressBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adapter for the record-change event, which passes object arguments; it forwards the role's
    /// data object to RefreshTitleState.
    /// </summary>
    void RefreshTitleCallBack(params object[] vars)
    {
        RefreshTitleState(ObjectManager.mRole.mDataObject);
    }

    void RefreshTitleState(IGameSceneObject sceneObj)
    {
        // Each row re-reads its own template to update its state before the detail is refreshed,
        // because the detail depends on curTitle.state.
        foreach (var item  in titleObjList)
        {
            item.SetInfo(item.titleInfo);
        }
        RefreshTitleDetail();
    }

    void OnClickDressBtn()
    {
        if (curSelect == null)
            return;

        // The request is sent only when the selected row is unlocked; in any other state the click
        // does nothing.
        if (curTitle.state == TitleItem.TitleState.UnLock)
        {
            MessageHandler.OnLogicDressTitle(curSelect.ID);
        }
    }

    void OnClickUnDressBtn()
    {
        if (curSelect == null)
            return;

        // The undress request is sent only when the selected row is the dressed one.
        if (curTitle.state == TitleItem.TitleState.Dressed)
        {
            MessageHandler.OnLogicUnDressTitle(curSelect.ID);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Undoes the two subscriptions made in OnInit.
        ObjectManager.mRole.titleRecordData.TitleRecordChange.RemoveCalls(RefreshTitleCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "CurTitle", RefreshTitleState);
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    void OnClear()
    {
        curSelect = null;
        curTitle = null;

        if (selecet != null)
        {
            selecet.SetActive(false);
            // The highlight is moved back under the list's parent container so returning rows to
            // the pool does not carry it along.
            selecet.transform.AttachTo(gameObject.FindChild("MaskBG/Middle/Content/LBG").transform, true);
        }

        foreach (var item in titleObjList)
        {
            PoolManagerUtils.PushPrefab("title", item.gameObject);
        }

        titleObjList.Clear();
    }

    void ShowAllPropsPanel()
    {
        // Sums each stat over the titles the role holds records for whose id has a template. For
        // example, two owned titles each giving Attack 10 show Attack+20.
        Dictionary<string, float> getPropList = new Dictionary<string, float>();
        foreach (var itemRecord in  ObjectManager.mRole.titleRecordData.GetAllData())
        {
            var titleItem = titleData;
            if (titleItem != null && titleData.HasTemplate(itemRecord.Key))
            {
                var titleInfo = titleData.GetTemplate(itemRecord.Key);
                var titlePack = PropManager.GetTitleBasePack(int.Parse(titleInfo.Package));
                if(titlePack == null)
                    continue;

                foreach (var propItem in titlePack.GetPropsList())
                {
                    if (getPropList.ContainsKey(propItem.Key))
                    {
                        getPropList[propItem.Key] +=  propItem.Value;
                    }
                    else
                    {
                        getPropList.Add(propItem.Key, propItem.Value);
                    }
                }
            }
        }
        if (getPropText != null)
        {
            getPropText.text = GetTitlePropDisplay(getPropList);
        }

        // Same sum over every template, whether owned or not.
        Dictionary<string, float> allPropList = new Dictionary<string, float>();
        var allItem = titleData;
        if (allItem != null)
        {
            foreach (var allItemTitle in titleData.GetAll())
            {
                var titlePack = PropManager.GetTitleBasePack(int.Parse(allItemTitle.Package));
                if (titlePack == null)
                    continue;
                foreach (var propItem in titlePack.GetPropsList())
                {
                    if (allPropList.ContainsKey(propItem.Key))
                    {
                        allPropList[propItem.Key] += propItem.Value;
                    }
                    else
                    {
                        allPropList.Add(propItem.Key, propItem.Value);
                    }
                }
            }
        }
        if (allPropText != null)
        {
            allPropText.text = GetTitlePropDisplay(allPropList);
        }

        allPropsPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// With isSingle, two stats go on each line: odd positions end with a tab and even ones with a
    /// newline, so A, B, C gives "A+x\tB+y\nC+z\t". Otherwise each stat sits on its own line with
    /// no trailing newline. Names come from TextManager.GetString, and values are truncated to int,
    /// so 12.7 shows as 12.
    /// </summary>
    string GetTitlePropDisplay( Dictionary<string, float> propList,bool isSingle = false)
    {
        string content = string.Empty;
        if (isSingle)
        {
            int showLines = 2;
            int index = 1;
            foreach (var propItem in propList)
            {
                if (index % showLines == 0)
                {
                    content += TextManager.GetString(propItem.Key) + "+" + (int)propItem.Value + "\n";
                }
                else
                {
                    content += TextManager.GetString(propItem.Key) + "+" + (int)propItem.Value + "\t";
                }
                index++;
            }
        }
        else
        {
            foreach (var propItem in propList)
            {
                if (content == string.Empty)
                {
                    content += TextManager.GetString(propItem.Key) + "+" + (int)propItem.Value;
                }
                else
                {
                    content += "\n" + TextManager.GetString(propItem.Key) + "+" + (int)propItem.Value;
                }
            }
        }
       
        return content;
    }
}
