/*
 * Receives animation events for a model shown in the UI. Most handlers have no body, so those
 * events fire without effect. The ones with bodies play an effect under this transform, switch the
 * model's layer, or fire projectiles through a FarSkillAttack on the same object.
 * OnShootBulletByOrder depends on _fsa having been cached by an earlier OnShootBullet.
 */
using UnityEngine;

public class UIModelFrameEvent : MonoBehaviour {
    ModelBlur modelBlur;
    private FarSkillAttack _fsa;
    // Use this for initialization
    void Start () {
        // Any ModelBlur on the object is switched off at start.
        modelBlur = GetComponent<ModelBlur>();
        if (modelBlur != null)
        {
            modelBlur.enabled = false;
        }
    }

    public void OnAttackEnd(AnimationEvent evt)
    {
    }

    public void OnMoveStart(AnimationEvent evt)
    {
    }

    public void OnSkillHit(AnimationEvent evt)
    {
    }

    public void OnSkillEnd(AnimationEvent evt)
    {
    }

    public void OnCameraShake(AnimationEvent evt)
    {
    }

	public void OnCameraZoom(AnimationEvent evt){

	}
	
    public void OnPlaySound(AnimationEvent evt)
    {
    }

    public void OnRushMoveAttack(AnimationEvent evt)
    {
    }

    public void OnPlayEffect(AnimationEvent evt)
    {
        // The event carries the PlayEffectInfo as its object reference and the effect index as its
        // int parameter.
        PlayEffectInfo effectInfo = null;
        int index = 0;
        effectInfo = evt.objectReferenceParameter as PlayEffectInfo;
        index = evt.intParameter;

        Instance.Get<EffectControl>().PlayPosEffect(effectInfo.Effects[index].id, Vector3.zero, -1, new System.Action<GameObject>((gameObj) =>
        {
            // A positive value2 becomes the DestroyForTime time, with the component added if the
            // effect lacks one; zero or less leaves the effect without a timer.
            float duration = effectInfo.Effects[index].value2;
            if (duration > 0)
            {
                DestroyForTime d4t = gameObj.GetComponent<DestroyForTime>();
                if (d4t == null)
                {
                    d4t = gameObj.AddComponent<DestroyForTime>();
                }
                d4t.time = duration;
            }
        }), transform, 0f);
    }

    public void OnMarkerPlayEffect(AnimationEvent evt)
    {
    }

    public void OnSubordinatePlayEffect(AnimationEvent evt)
    {
    }

    public void OnHideAllMainUI(AnimationEvent evt)
    {

    }

    public void OnAnimSlow(AnimationEvent evt)
    {
    }

    public void OnPlayVoice(AnimationEvent evt)
    {
    }

    public void OnAnimSlowEnd(float speed)
    {
    }

    public void OnFBXBlurOpen(AnimationEvent evt)
    {
    }

    public void OnFBXBlurClose(AnimationEvent evt)
    {
    }

    public void OnFBXBlurSample()
    {
    }

    public void OnFBXInvisible(AnimationEvent evt)
    {
        // An intParameter of 1 moves the whole hierarchy to the invisible layer; any other value,
        // or no event, restores the UI model layer.
        int Vis = 0;
        if (evt != null)
            Vis = evt.intParameter;
        gameObject.SetLayerRecursively(Vis == 1 ? GameLayer.Layer_Invisible : GameLayer.Layer_UIModel, false);
    }

    public void OnPlayPosEffect(AnimationEvent evt)
    {
    }

    public void OnCloseTrailRender(AnimationEvent evt)
    {
    }

    public void OnDisableMotionBlur(AnimationEvent evt)
    {
    }

    public void OnOpenAllMainUI(AnimationEvent evt)
    {
    }

    public void OnHideSkillBlackUI()
    {

    }

    public void OnShootBullet(AnimationEvent evt)
    {
        SkillProjectileInfo sInfo = evt.objectReferenceParameter as SkillProjectileInfo;
        if (sInfo != null)
        {
            // The FarSkillAttack is cached here for later OnShootBulletByOrder events.
            _fsa = this.GetComponent<FarSkillAttack>();
            if (_fsa != null)
            {
                _fsa.ExecuteProjectile(sInfo, this.transform, null, true);
            }   
        } else
        {
            LogSystem.LogError("Shoot Bullet Not Found Data Obj");
        }
    }

    public void OnShootBulletByOrder(AnimationEvent evt)
    {
        // Nothing happens until an OnShootBullet event has found a FarSkillAttack.
        if (_fsa != null)
        {
            _fsa.ShootOrder();
        }
    }

    public void OnFullScreenBlackEnd(AnimationEvent evt)
    {

    }

    public void SetRoleAnimatorOnMount(Transform mount)
    {

    }

    public void OnQingGongCameraPlay(AnimationEvent evt)
    {

    }


    public void OnPlayUIEffect(AnimationEvent evt)
    {

    }
    public void OnPlayUIEffectEnd(AnimationEvent evt)
    {

    }

    public void OnRadialBlur(AnimationEvent evt)
    {
        
    }

}
