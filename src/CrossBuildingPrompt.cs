/*
 * Shows a timed prompt object. Set accepts only a non-empty string, places the object at the first
 * vector's local position, activates it, and stamps the start time in point.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 跨场景摆摊
/// </summary>
public class CrossBuildingPrompt : APromptObject
{
	public CrossBuildingPrompt(GameObject _go, float _duration, float _appear)
        : base(_go, _duration)
    {
    }

    public override void Set(object strObj,
        Vector3 v1, Vector3 v2,
        int flag = 0)
    {
        if (strObj == null) return;
        var sText = strObj as string;
        if (string.IsNullOrEmpty(sText)) return;

        if (go != null)
        {
			go.transform.localPosition = v1;
			go.SetActive(true);
        }
        
		// Real time since startup is used, so the stamp is not affected by Time.timeScale.
		point = Time.realtimeSinceStartup;
    }

    protected override void RemoveBefore()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

}
