/*
 * Shows the mission-complete effect and finishes the collection UI on the main panel.
 * PlayerTaskOverEff reuses the cached EUI_Mission_Complete02 object if it has one; otherwise it
 * loads it, and OnMissionCompleteEffectLoaded caches it under CenterElem. OnCollectComplete
 * removes the slider effect, starts loading the collect-end effect, plays the role's completion
 * action and then calls the caller's action. CollectedEndEff later places that effect at the
 * slider and hides the collect widgets.
 */
using System;
using This.Game.Shader;
using This.Game.UI;
using Galletro.CampaignData;
using Galletro.Client.Core;
using Galletro.Client.Core.Property;
using Galletro.Client.Core.Util;
using Galletro.CustomData;
using Galletro.GUI;
using Galletro.GUIPropControl;
using Galletro.Render;
using Galletro.Sound;
using Galletro.StreamSource;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主界面面板：任务部分的控制逻辑
/// </summary>
public partial class PlayerMainPanel
{
    public void PlayerTaskOverEff()
    {
        // When the center element is hidden in the hierarchy, no effect is shown or loaded and no
        // sound plays.
        if (CenterElem.gameObject.activeInHierarchy == false)
        {
            return;
        }
        if(EUI_Mission_Complete02 != null)
        {
            EUI_Mission_Complete02.SetActive(true);
            SoundControl.PlayUIAudio(117);
        }
        else
        {
            // The flag is set before the asset loads so OnMissionCompleteEffectLoaded can show the effect once it
            // arrives; the sound plays only when the effect object already exists.
            needShowEffMComplete02 = true;
            Instance.Get<EffectControl>().LoadEffectAsset("EUI_Mission_Complete02", OnMissionCompleteEffectLoaded, false);
        }
    }

    private void OnMissionCompleteEffectLoaded(params object[] args)
    {
        // Caching the object means later calls take the direct SetActive branch instead of loading
        // again.
        EUI_Mission_Complete02 = args[0] as GameObject;
        EUI_Mission_Complete02.transform.AttachTo(CenterElem, true);
        EUI_Mission_Complete02.SetActive(needShowEffMComplete02);
    }

    private void OnCollectComplete(Action taskFunc)
    {
        GameObject.Destroy(useSliderEff);
        useSliderEff = null;

        // CollectedEndEff reads collectSlider's position when the asset arrives, so the slider is
        // hidden there rather than here.
        Instance.Get<EffectControl>().LoadEffectAsset("EUI_CollectEnd", CollectedEndEff, true);
        ObjectManager.mRole.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);
        ObjectManager.mRole.DoAction(ActionName.CompleteCollection);
        ObjectManager.mRole.SetTempMountState(true);

        GameObject obj = Instance.Get<EffectControl>().GetEffectObj("EModel_TaskItem01");
        if (obj != null)
        {
            EffectControl.DestroyEffect(obj);
        }
        // The caller's action runs last, after the collection visuals and role state have been
        // reset.
        taskFunc();
    }

    public void CollectedEndEff(params object[] args)
    {
        var go = args[0] as GameObject;
        go.transform.position = collectSlider.transform.position;

        collectSlider.gameObject.SetActive(false);
        // This hides the grandparent of collectImage, not the image itself.
        collectImage.transform.parent.parent.gameObject.SetActive(false);
    }
}
