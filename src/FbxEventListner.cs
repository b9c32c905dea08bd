/*
 * Receives Unity animation events by method name; only OnPlayEffect acts, passing its event to the
 * play-effect delegate of the SequenceDelegate from Instance.Get, while the other handlers have
 * empty bodies.
 */
using UnityEngine;

public class FbxEventListner : MonoBehaviour
{
    public void OnAttackStart()
    {

    }

    public void OnAttackBetter()
    {

    }

    public void OnAttackEnd()
    {
    }

    public void OnMoveStart()
    {

    }

    public void OnAttackDown()
    {

    }

    public void OnFloatStart()
    {

    }

    public void OnFloatEnd()
    {

    }

    public void OnFadeOut()
    {
    }

    /// <summary>
    /// The evt argument carries the parameters set on the clip's event, but this body does not read
    /// them.
    /// </summary>
    public void OnSkillHit(AnimationEvent evt)
    {
    }

    public void OnSkillEnd(AnimationEvent evt)
    {
    }

    public void OnCameraRotate()
    {
    }

    public void OnCameraRotateEnd()
    {
    }

    public void OnCameraShake()
    {
    }

    public void OnCameraZoom()
    {
    }

    public void OnPlaySound()
    {
    }

    public void OnPlayVoice()
    {
    }
    public void OnRushMoveAttack()
    {
    }

    public void OnPlayEffect(AnimationEvent evt)
    {
        // Instance.Get is called once for the check and again for the call; with no delegate set,
        // the event is dropped without throwing.
        if (Instance.Get<SequenceDelegate>().mPlayEffectDelegate != null)
        {
            Instance.Get<SequenceDelegate>().mPlayEffectDelegate(evt);
        }
    }

    public void OnAnimSlow(AnimationEvent evt)
    {

    }

    /// <summary>
    /// This handler takes a float, which the animation event supplies from its float parameter.
    /// </summary>
    public void OnAnimSlowEnd(float speed)
    {

    }



    public void OnFBXBlurOpen()
    {
    }

    public void OnFBXBlurClose()
    {
    }

    public void OnFBXBlurSample()
    {
    }

    public void OnFBXInvisible()
    {
    }

    public void OnPlayPosEffect()
    {
    }

    public void OnOpenTrailRender()
    {
    }

    public void OnCloseTrailRender()
    {
    }

    public void OnEnableMotionBlur()
    {
    }

    public void OnDisableMotionBlur()
    {
    }

    public void OnHideAllMainUI()
    {

    }

    public void OnOpenAllMainUI()
    {

    }

    public void OnHideSkillBlackUI()
    {
    }

    public void OnShootBullet()
    {
    }

    public void OnShootBulletByOrder()
    {
    }
    public void OnFullScreenBlackStart()
    {

    }

    public void OnFullScreenBlackEnd()
    {

    }

    public void OnRoleRideEnd()
    {
    }

    public void OnSubordinateSkillHit()
    {
    }

    public void OnMarkerSkillHit()
    {
    }

    public void OnMarkerPlayEffect()
    {

    }

    /// <summary>
    /// Unity matches animation events to these methods by name, so renaming one stops its events
    /// reaching it.
    /// </summary>
    public void OnSubordinatePlayEffect()
    {

    }
}
