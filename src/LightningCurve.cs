/*
 * Drives one lightning flash. StartLighning enables the MAIN_LIGHT shader keyword, shows a child
 * effect, tweens the scene light named sunLight along a curve and plays thunder through a static
 * delegate. A named timer calls EndLightning when the duration ends. EndLightning, which OnDestroy
 * also runs, removes the timer and the tween, disables the keyword, restores the light's saved
 * intensity and hides the effect.
 */
using DG.Tweening;
using UnityEngine;

public class LightningCurve : MonoBehaviour
{
    /// <summary>
    /// One fixed timer name lets EndLightning find and destroy the pending timer before it fires.
    /// </summary>
    private const string timerName = "LightningTimer";
    private float defaultValue = 0f;
    public float startValue;
    public float endValue;
    public float singletime;
    public bool loop = false;

    public AnimationCurve curve;
    
    private Light sunLight;
    private Tween t;
    private GameObject effectIns;

    //音效控制
    public delegate bool PlayObjectAudioDelegate(GameObject oSource, string strAudioId, bool bCGAudio = false);
    public delegate bool StopObjectAudioDelegate(GameObject oSource, string strAudioId);
    /// <summary>
    /// Static hooks assigned elsewhere; when PlayerSound is null, the thunder sound is skipped.
    /// </summary>
    public static PlayObjectAudioDelegate PlayerSound;
    public static StopObjectAudioDelegate StopSound;

    float totalTime = 0f;
    void OnDestroy()
    {
        EndLightning();
    }
    /// <summary>
    /// The light is found by name on the first call and cached. GetComponent runs on the Find
    /// result with no null check, so this requires an object named sunLight in the scene.
    /// </summary>
    public void StartLighning()
    {
        Shader.EnableKeyword("MAIN_LIGHT");
        if (sunLight == null)
        {
            GameObject lgt = GameObject.Find("sunLight");
            sunLight = lgt.GetComponent<Light>();
        }

        if (effectIns == null)
        {
            effectIns = gameObject.FindChild("EScene_Lightning01");
        }

        if (effectIns != null)
        {
            effectIns.SetActive(true);
        }

        totalTime = singletime;
        // Looping flashes last a random time from singletime up to twice that, for example 0.5 to
        // 1 second when singletime is 0.5; one-shot flashes last exactly singletime.
        if (loop) { totalTime = Random.Range(singletime, 2 * singletime); }

        TimerManager.AddTimer(timerName, totalTime, EndLightning);
        SetLight();

        defaultValue = sunLight.intensity;
        
        if (PlayerSound != null)
        {
            PlayerSound(this.gameObject, "Thunder");
        }
    }

    

    /// <summary>
    /// The params signature lets TimerManager call this as a callback and lets OnDestroy call it
    /// directly. Each step is guarded, so a repeated call only disables the keyword again and
    /// restores the intensity again.
    /// </summary>
    void EndLightning(params object[] args)
    {
        if (TimerManager.IsHaveTimer(timerName))
        {
            TimerManager.Destroy(timerName);
        }
        Shader.DisableKeyword("MAIN_LIGHT");
        if (t != null) t.Kill();

        if (sunLight != null)
            sunLight.intensity = defaultValue;
        if (effectIns != null)
        {
            effectIns.SetActive(false);
        }
    }

    void SetLight()
    {
        float val = startValue;
        if (loop)
        {            
            // SetEase(curve) is applied after Ease.InCubic, so the AnimationCurve is the ease in
            // effect. SetLoops(-1) repeats the tween without end until EndLightning kills it.
            t = DOTween.To(() => val, v => val = v, endValue, singletime).SetEase(Ease.InCubic)
                .OnUpdate(() => { sunLight.intensity = val; })
                .SetEase(curve)
                .SetLoops(-1);
        }
        else
        {
            // A one-shot flash deactivates its own GameObject when the tween completes, apart from
            // the timer.
            t = DOTween.To(() => val, v => val = v, endValue, singletime).SetEase(Ease.InCubic)
                .OnUpdate(() => { sunLight.intensity = val; })
                .SetEase(curve)
                .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });
        }
    }
}
