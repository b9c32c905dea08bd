/*
 * Loads an effect asset through EffectControl, named either by the first open parameter or by
 * PlayerEff, then parents the loaded object under this panel and scales it to the panel's size;
 * HideEffect destroys the most recently loaded object.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.Types;
using static LogSystem;
using Galletro.CommonValueType;

public class SkillUIEffectPanel : PanelLogic
{
    GameObject effect;
    public SkillUIEffectPanel()
        : base("SkillUIEffectPanel")
    {
    }
    protected override void OnInit()
    {
    }
    protected override void OnClose(bool pushSelf)
    {

    }
    protected override void OnOpen(object[] showParams)
    {
        string eff = (string)showParams[0];
        Instance.Get<EffectControl>().LoadEffectAsset(eff, OnEffectedLoaded, true);
    }
    public void PlayerEff(string effectID)
    {
        Instance.Get<EffectControl>().LoadEffectAsset(effectID, OnEffectedLoaded, true);
    }
    public void HideEffect()
    { 
        EffectControl.DestroyEffect(effect);
    }

    void OnEffectedLoaded(object[] args)
    { 
        effect =  args[0] as GameObject;
        effect.transform.AttachTo(base.gameObject.transform);
        // Scale is the panel rect divided by a 1136 by 640 reference, so a 1920 by 1080 panel
        // gives about 1.69 on both axes.
        float height =  (base.gameObject.transform as RectTransform).rect.height;
        height = height / 640;
        float weight =  (base.gameObject.transform as RectTransform).rect.width;
        weight = weight / 1136;
        effect.transform.localScale = new Vector3(weight, height, 1);
    }
}
