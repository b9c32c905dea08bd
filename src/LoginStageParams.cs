/*
 * Inspector data for the login scene: model and camera placement for each entry, plus bloom,
 * lighting and camera-shake settings. The class only holds these values and reads none of them
 * itself.
 */
using UnityEngine;

/// <summary>
/// Serializable, so an array of these entries can be edited inside the LoginStageParams component.
/// </summary>
[System.Serializable]
public class LoginStageParam
{
    public Vector3 ModelPosition = Vector3.zero;
    public Vector3 ModelRotation = Vector3.zero;
    public Vector3 CameraPosition = Vector3.zero;
    public Vector3 CameraRoation = Vector3.zero;
}

public class LoginStageParams : MonoBehaviour 
{
    public LoginStageParam[] InfoParams;
    	
    public Color MobileBloomColorMix = Color.white;

    public float MobileBloomColorMixBlend = 0.0f;

    public float MobileBloomAgonyTint = 0.0f;

    public float MobileBloomIntensity = 0.5f;

    public float LightingAmbientIntensity = 0.0f;

    public Color LightingColor = Color.white;

	public int numberOfShakes = 2;
	public Vector3 shakeAmount = Vector3.one;
	public Vector3 rotationAmount = Vector3.one;
	public float distance = 0.1f;
	public float speed = 50.0f;
	public float decay = 0.2f;

    public float guiShakeModifier = 1f;

    public bool multiplyByTimeScale = true;
}
