/*
 * Shows a completed-task item or effect for the key in showParams[0], with its name and a
 * multi-line description that fades in line by line. If EffectsData has the key, the effect asset
 * is loaded and then attached in OnEffectedLoaded; otherwise a sprite from the task item path is
 * shown. In both cases an 8-second timer closes the panel. A full-screen button first completes
 * any pending fades and closes on the next press. VisibleCG is switched on in OnOpen and off in
 * OnClose.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TaskCompleteEffPanel : PanelLogic
{
    private Image sprite;

    private UIDepth eff;
    private Text mName;
    private Text mDesc;
    private GameObject mDescRoot;
    private Button btnClosed;
    private List<Text> texts;
    /// <summary>
    /// Number of description lines whose fade has finished; count is the total number of lines.
    /// </summary>
    private int max;
    private int count;
    private GameObject effect;

    public TaskCompleteEffPanel() : base("TaskCompleteEffPanel")
	{
	}
    protected override void OnInit()
    {
    }

    protected override void OnOpen(object[] showParams)
    {
        texts = new List<Text>();
        btnClosed = gameObject.FindChild<Button>("AllPanel");
        max = 0;
        count = 0;
        UIManager.VisibleCG(true, false, false);
        this.eff = this.gameObject.FindChild<UIDepth>("Eff");
        string key = (string)showParams[0];
        this.sprite = this.gameObject.FindChild<Image>("Sprite");
        EffectInfo effectInfo = null;
        if (TemplateManager.GetTemplateData<EffectsData>().HasTemplate(key))
        {
            effectInfo = TemplateManager.GetTemplateData<EffectsData>().GetTemplate(key);
        }
        if (effectInfo == null)
        {
            this.sprite.gameObject.SetActive(true);
            base.BindImage(this.sprite, UtilTools.StringBuilder(ResourceDefine.TaskItemPath, key), null);
            // With no effect, the close countdown starts right away.
            TimerManager.AddDelayTimer("TaskCompleteEffPanelDelayClose", 8, delegate (object[] args)
            {
                this.HideSelf();
            });
        }
        else
        {
            this.sprite.gameObject.SetActive(false);
            Instance.Get<EffectControl>().LoadEffectAsset(key, new AssetCallBack(this.OnEffectedLoaded), true);
        }
        BindImage("ItemTitleImage", UtilTools.StringBuilder(ResourceDefine.TaskItemPath, "sh_100"));
        mName = gameObject.FindChild<Text>("Name");
        mDesc = gameObject.FindChild<Text>("ItemDesc");
        mDescRoot = gameObject.FindChild("DescRoot");
        if(mName != null)
        {
            mName.text = TextManager.GetNameString(key);
        }
        // A result equal to the lookup key itself is treated as no description, which leaves count
        // at 0 so the first click closes.
        string desc = TextManager.GetString(UtilTools.StringBuilder(key, "_Desc"));
        if(desc.Equals(UtilTools.StringBuilder(key, "_Desc")) == false)
        {
            // Lines are split on '#', and each gets its own copy of the ItemDesc template.
            string[] lineStrs = desc.Split('#');
            count = lineStrs.Length;
            for(int i = 0; i < lineStrs.Length; ++i)
            {
                GameObject _desc = GameObject.Instantiate<GameObject>(mDesc.gameObject);
                _desc.gameObject.SetActive(true);
                _desc.GetComponent<Text>().text = lineStrs[i];
                texts.Add(_desc.GetComponent<Text>());
                // Line i starts fading to opaque white at i + 0.5 s over 1 s, so with three lines
                // the fades end at 1.5, 2.5 and 3.5 s.
                TimerManager.AddDelayTimer("DelayDOColor_" + i, i * 1f + 0.5f,
                    args => 
                    {
                        _desc.GetComponent<Text>().DOColor(new Color(1, 1, 1, 1), 1.0f).OnComplete(() => {
                            max++;
                        });
                    }, null);
                _desc.transform.AttachTo(mDescRoot.transform, true);
                // Each new line goes first under DescRoot, so sibling order is the reverse of the
                // text order.
                _desc.transform.SetAsFirstSibling();
            }
        }
        this.BindButton(btnClosed, delegate () {
            // Once all fades are done, a click closes. Otherwise it snaps every line to full
            // opacity, marks all as done and cancels the pending start timers, so the next click
            // closes.
            if(max >= count)
            {
                HideSelf();
            }
            else
            {
                foreach (var obj in texts)
                {
                    obj.DOKill(false);
                    obj.color = new Color(1, 1, 1, 1);
                    max = count;
                }
                TimerManager.ClearTimerWithPrefix("DelayDOColor_");
            }
        });
    }
    
    private void OnEffectedLoaded(params object[] args)
    {
        this.effect = (args[0] as GameObject);
        this.effect.transform.AttachTo(base.transform, true);
        UIDepth componentInChildren = this.effect.GetComponentInChildren<UIDepth>();
        // Puts the loaded effect's UIDepth order one above that of the Eff object before calling
        // Reset.
        componentInChildren.order = this.eff.order + 1;
        componentInChildren.Reset();
        // The close timer starts only once the effect has loaded, so load time adds to the 8
        // seconds.
        TimerManager.AddDelayTimer("TaskCompleteEffPanelDelayClose", 8, delegate (object[] args2)
        {
            this.HideSelf();
        });
    }
    
    protected override void OnClose(bool pushSelf)
    {
        UIManager.VisibleCG(false, false, false);
        EffectControl.DestroyEffect(this.effect);
        // Removes the close timer in case the panel closed before it fired.
        TimerManager.Destroy("TaskCompleteEffPanelDelayClose");
    }
}
