/*
 * Receives animation events from the role creation scene and forwards them to LoginStageLoader
 * when it is registered, or changes the global time scale for slow-motion moments.
 */
using UnityEngine;

public class CreateRoleFrameEvent : MonoBehaviour
{
    public int career;
    public LoginStageParams loginStageParams;

    public void ShowUI()
    {

    }

    public void HideUI()
    {
        
    }

    public void ChangeCareer()
    { 
        
    }

    public void AddMouseSpin()
    {
        if (Instance.Contains<LoginStageLoader>())
        {
            Instance.Get<LoginStageLoader>().AddSpinMouse();
        }
    }

    public void ToGreen()
    {
        if (Instance.Contains<LoginStageLoader>())
        {
            Instance.Get<LoginStageLoader>().ToGreen();
        }
    }
    /// <summary>
    /// Time.timeScale is global, so a value of 0.2 slows every scaled timer to a fifth until
    /// SlowRevert sets it back to 1.
    /// </summary>
    public void SlowDown(AnimationEvent evt)
    {
        Time.timeScale = evt.floatParameter;
    }

    public void SlowRevert(AnimationEvent evt)
    {
        Time.timeScale = 1;
    }
    public void ShakeCamera(AnimationEvent evt)
    {
        if (Instance.Contains<LoginStageLoader>())
        {
            Instance.Get<LoginStageLoader>().ShakeMainCamera();
        }
    }
}
