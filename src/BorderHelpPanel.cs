/*
 * Lists one pooled row per help template entry, and tapping a row widens it while narrowing the
 * row widened before. OnInit builds the row pool from the BorderHelpItem child, Open fills Content
 * from that pool, and OnClose returns every row and destroys the pool, so Open needs OnInit to
 * have run first. objs keeps rows in template order, which is the index SelectedHelper uses.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class BorderHelpPanel : PanelLogic
{
    private GameObject borderHelpItem;
    private GameObject content;
    /// <summary>
    /// Set while a width tween runs; SelectedHelper ignores taps until a tween's OnComplete clears
    /// it.
    /// </summary>
    private bool isPlaying;

    private List<GameObject> objs;

    /// <summary>
    /// Index into objs of the widened row, or -1 when no row is widened.
    /// </summary>
    private int lastSelected;

    public BorderHelpPanel() : base("BorderHelpPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        objs = new List<GameObject>();
        lastSelected = -1;
        isPlaying = false;

        borderHelpItem = gameObject.FindChild("BorderHelpItem");
        content = gameObject.FindChild("Content");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_BorderHelpItem, borderHelpItem);
    }

    public override void Open(params object[] showParams)
    {
        base.Open(showParams);

        SetHelpContent();
        BindButton("ClosedBtn", HideSelf, UIBase.ButtonAniType.shake);
    }

    private void SetHelpContent()
    {
        BorderHelpData _data = TemplateManager.GetTemplateData<BorderHelpData>();
        BorderHelpTpl[] datas = _data.GetAll();
        for (var i = 0; i < datas.Length; i++)
        {
            GameObject g = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_BorderHelpItem);
            g.SetActive(true);

            g.FindChild<Text>("HelpTitle").text = TextManager.GetString(datas[i].Title);
            g.FindChild<Text>("HelpText").text = TextManager.GetString(datas[i].Desc);

            // Copies the loop variable so each closure captures its own index rather than the
            // final value of i.
            int index = i;
            BindButton(g.FindChild<Button>("Select"), delegate () { SelectedHelper(index); }, UIBase.ButtonAniType.none);
            g.transform.AttachTo(content.transform);
            objs.Add(g);
        }
    }

    private void SelectedHelper(int index)
    {
        // With nothing widened, tapping row 2 widens it to 500 and stores 2; tapping 2 again
        // narrows it to 150 and resets to -1; tapping 4 instead narrows 2 and widens 4.
        if (isPlaying) return;

        if(lastSelected != -1)
        {
            isPlaying = true;
            LayoutElement ele = objs[lastSelected].GetComponent<LayoutElement>();
            float temp = ele.preferredWidth;
            // The tween animates a local copy, and OnUpdate writes each step into preferredWidth
            // so the layout re-arranges the rows.
            DOTween.To(() => temp, x => temp = x, 150, .5f).OnUpdate(() =>
            {
                ele.preferredWidth = temp;
            }).OnComplete(()=> 
            {
                isPlaying = false;
            });
        }

        if(index != lastSelected)
        {
            isPlaying = true;
            LayoutElement ele = objs[index].GetComponent<LayoutElement>();
            float temp = ele.preferredWidth;
            DOTween.To(() => temp, x => temp = x, 500, .5f).OnUpdate(() =>
            {
                ele.preferredWidth = temp;
            }).OnComplete(() =>
            {
                isPlaying = false;
            });

            lastSelected = index;
        }
        else
        {
            lastSelected = -1;
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        foreach(var g in objs)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_BorderHelpItem, g);
        }
        objs.Clear();

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_BorderHelpItem);
    }
}
