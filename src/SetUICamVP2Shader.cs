/*
 * Publishes the camera's projection times view matrix to all shaders as the global
 * UI_CAM_MATRIX_VP. Start and every LateUpdate pass orthographicSize to Size, and the Size setter
 * rebuilds the matrix only when the size has moved by more than 0.01. Moving or rotating the
 * camera alone does not rebuild it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SetUICamVP2Shader : MonoBehaviour 
{
	float size;

	float Size
	{
		set
		{
			// size starts at 0, so the first call from Start rebuilds for any size beyond ±0.01. A
			// change from 5.000 to 5.005 is ignored, while 5.0 to 5.02 rebuilds.
			if( (size - value ) > 0.01f || (size- value) < -0.01f)
			{
				size = value;

				SetCamera();
			}
		}
	}
	// Use this for initialization
	void Start () {
		
		this.Size = this.GetComponent<Camera>().orthographicSize;

	}

	void SetCamera()
	{
		Matrix4x4 lef2rht = new Matrix4x4();
		Matrix4x4 rht2lef = new Matrix4x4();

		//因为UI的size并没有乘以aspect，所以我们在这里乘上aspect,Size是orthographicSize， 是以y轴为基准，x轴的size是y轴的aspect倍
		float realOrthSizeX = size * GetComponent<Camera>().aspect;																		
		float nearClipPlane = this.GetComponent<Camera>().nearClipPlane;
		float farClipPlane = this.GetComponent<Camera>().farClipPlane;
		//unity端

		float realOrthAspectX2AspectY = 1.0f/realOrthSizeX;
		float realOrthAspectY = 1.0f/size;																	
		float x2xScaleLef = -2.0f/( farClipPlane - nearClipPlane );
		float x2xScaleRht = -2.0f/( farClipPlane - nearClipPlane );
		float x2xMoveLef = - (farClipPlane + nearClipPlane)/ (farClipPlane - nearClipPlane);
		float x2xMoveRht = - nearClipPlane/(farClipPlane - nearClipPlane);

		//左手端转右手端

		//行 列
		lef2rht[0,0] = realOrthAspectX2AspectY;
		lef2rht[0,1] = 0.0f;
		lef2rht[0,2] = 0.0f;
		lef2rht[0,3] = 0.0f;

		lef2rht[1,0] = 0.0f;
		lef2rht[1,1] = realOrthAspectY;
		lef2rht[1,2] = 0.0f;
		lef2rht[1,3] = 0.0f;

		lef2rht[2,0] = 0.0f;
		lef2rht[2,1] = 0.0f;
		lef2rht[2,2] = x2xScaleLef;
		lef2rht[2,3] = x2xMoveLef;

		lef2rht[3,0] = 0.0f;
		lef2rht[3,1] = 0.0f;
		lef2rht[3,2] = 0.0f;
		lef2rht[3,3] = 1.0f;

		rht2lef[0,0] = realOrthAspectX2AspectY;
		rht2lef[0,1] = 0.0f;
		rht2lef[0,2] = 0.0f;
		rht2lef[0,3] = 0.0f;

		rht2lef[1,0] = 0.0f;
		rht2lef[1,1] = realOrthAspectY;
		rht2lef[1,2] = 0.0f;
		rht2lef[1,3] = 0.0f;

		rht2lef[2,0] = 0.0f;
		rht2lef[2,1] = 0.0f;
		rht2lef[2,2] = x2xScaleRht;
		rht2lef[2,3] = x2xMoveRht;

		rht2lef[3,0] = 0.0f;
		rht2lef[3,1] = 0.0f;
		rht2lef[3,2] = 0.0f;
		rht2lef[3,3] = 1.0f;

		//PROJECTION_MATRIX * VIEW_MATRIX
		Matrix4x4 m = this.GetComponent<Camera>().projectionMatrix * this.GetComponent<Camera>().worldToCameraMatrix;

		Shader.SetGlobalMatrix("UI_CAM_MATRIX_VP",m);
	}

	void LateUpdate()
	{
		this.Size = this.GetComponent<Camera>().orthographicSize;
	}

}
