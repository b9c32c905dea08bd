/*
 * Shows an on-screen debug panel for tuning camera smoothing and speed values at runtime. Awake
 * reads the seven settings as strings from the CameraConfigData templates. OnGUI draws a label and
 * a 25-character text field for each one, and sends all seven current strings to
 * FirstPersonCameraControl.DebugSetCamera on every GUI pass.
 */
using UnityEngine;


public class CameraDebug : MonoBehaviour {

	private string ScaleDampening;
	private string RotateDampening;
	private string TiltDampening;
	private string ScaleSpeed;
	private string TiltSpeed;
	private string RotateSpeed;
	private string TiltScaleSpeed;

    private FirstPersonCameraControl component;	
	
	private void Awake()
	{
		component = Instance.Get<FirstPersonCameraControl>();

        var nCameraConfig = TemplateManager.GetTemplateData<CameraConfigData>();
        // When the config is missing, the strings stay null and nothing is read from the
        // templates.
        if(nCameraConfig != null)
        {
			ScaleDampening = nCameraConfig.GetTemplate("ScaleDampening").Value;
			RotateDampening = nCameraConfig.GetTemplate("RotateDampening").Value;
			TiltDampening = nCameraConfig.GetTemplate("TiltDampening").Value;
			ScaleSpeed = nCameraConfig.GetTemplate("ScaleSpeed").Value;
			TiltSpeed = nCameraConfig.GetTemplate("TiltSpeed").Value;
			RotateSpeed = nCameraConfig.GetTemplate("RotateSpeed").Value;
			TiltScaleSpeed = nCameraConfig.GetTemplate("TiltScaleSpeed").Value;
		}

	}
	
	private void OnGUI()
	{
		// Rows sit 60 pixels apart with the fields at x = 200. Each TextField returns the edited
		// text, which replaces the stored string.
		GUI.Label(new Rect(10, 10, 200, 50), "ScaleDampening(缩放平滑)");
		ScaleDampening = GUI.TextField(new Rect(200, 10, 60, 20), ScaleDampening, 25);
		
		GUI.Label(new Rect(10, 70, 200, 50), "RotateDampening(旋转平滑)");
		RotateDampening = GUI.TextField(new Rect(200, 70, 60, 20), RotateDampening, 25);

		GUI.Label(new Rect(10, 130, 200, 50), "TiltDampening(倾斜平滑)");
		TiltDampening = GUI.TextField(new Rect(200, 130, 60, 20), TiltDampening, 25);

		GUI.Label(new Rect(10, 190, 200, 50), "ScaleSpeed(缩放速度)");
		ScaleSpeed = GUI.TextField(new Rect(200, 190, 60, 20), ScaleSpeed, 25);	

		GUI.Label(new Rect(10, 250, 200, 50), "TiltSpeed(倾斜速度)");
		TiltSpeed = GUI.TextField(new Rect(200, 250, 60, 20), TiltSpeed, 25);

		GUI.Label(new Rect(10, 310, 200, 50), "RotateSpeed(旋转速度)");
		RotateSpeed = GUI.TextField(new Rect(200, 310, 60, 20), RotateSpeed, 25);

		GUI.Label(new Rect(10, 370, 200, 50), "TiltScaleSpeed(触底缩放速度)");
		TiltScaleSpeed = GUI.TextField(new Rect(200, 370, 60, 20), TiltScaleSpeed, 25);
		

		// OnGUI can run several times per frame, so the values are pushed on each pass, even when
		// unchanged.
		if(component != null)
		{
			component.DebugSetCamera(ScaleDampening,RotateDampening,TiltDampening,ScaleSpeed,TiltSpeed,RotateSpeed,TiltScaleSpeed);
			
		}
		
	}
	
	private void Start () {

	}
	
	private void Update () {
	}

}
