/*
 * A slider-and-fill cooldown mask used by the fight slots and partner tiles. MaskInit must run
 * first; StartTimeDown then tweens the fill to empty over the given seconds, shows the role's
 * state cooldown value on each update and resets when done. While one countdown runs, later calls
 * are ignored until the reset.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class PartnerItemMask : SubPanelLogic {

    private Slider mask = null;
    private Image imageFill = null;
    private Text textTimeDown = null;
    protected GameObject effect = null;

    bool bInTimeDown = false;

    public void MaskInit(GameObject maskGo, int order, float curValue = 1) {
        mask = maskGo.GetComponent<Slider>();
        imageFill = FindChild<Image>(maskGo, "Fill Area/Fill");
        textTimeDown = FindChild<Text>(maskGo, "Fill Area/TimeDown");
        effect = FindChild(maskGo, "EUI_SkillCD01");
        effect.SetActive(false);

        // Values of 0 or less start the slider full: 0 gives 1, and 0.4 stays 0.4.
        mask.value = curValue <= 0 ? 1 : curValue;
    }
    protected override void OnOpen(params object[] args) {
        base.OnOpen(args);
        
    }
    protected override void OnClose() {
        base.OnClose();
        if (mask != null) {
            mask.value = 1;
        }
        if (imageFill != null) {
            // Killing the tween does not run its completion callback, so the reset is called
            // directly.
            imageFill.DOKill();
            ResetTimeDown();
        }
    }

    public virtual void StartTimeDown(int value) {
        if (!bInTimeDown && mask != null && value > 0) {
            mask.gameObject.SetActive(true);
            bInTimeDown = true;
            imageFill.DOFillAmount(0, value).OnComplete(()=> {
                ResetTimeDown();
            }).OnUpdate(() => {
                textTimeDown.text = ObjectManager.mRole.PartnerStateCDValue.ToString(); ;
            }).SetEase(Ease.Linear);
        }
    }


    private void ResetTimeDown() {
        mask.value = 1;
        textTimeDown.text = string.Empty;
        mask.gameObject.SetActive(false);
        bInTimeDown = false;
    }
}
