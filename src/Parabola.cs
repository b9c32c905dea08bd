/*
 * Moves the object from sunrise to sunset along a three-point iTween path and, when the tween
 * ends, passes mObj to OnComplete.
 */
using System;
using UnityEngine;

public class Parabola : MonoBehaviour
{
	public Action<object> OnComplete;
	public object mObj;
	public float mfOffsetY = 2;
	public float mfTime = 1;
	public iTween.EaseType mEaseType = iTween.EaseType.easeInSine;

	public Vector3 sunrise;
	public Vector3 sunset;

	bool inited = false;
	Transform mTrans;

	void Start()
	{
		mTrans = this.transform;
		mTrans.position = sunrise;

		Vector3[] path = new Vector3[3];
		path[0] = sunrise;
		path[2] = sunset;

		// The middle point takes the horizontal midpoint and sunrise's height plus mfOffsetY:
		// sunrise (0,0,0), sunset (4,0,2) and offset 2 give (2,2,1).
		Vector3 mid = (sunrise + sunset) * 0.5f;
		Vector3 offset = Vector3.zero;
		offset.x = mid.x;
		offset.y = sunrise.y + mfOffsetY;
		offset.z = mid.z;

		path[1] = offset;

		iTween.MoveTo(this.gameObject, iTween.Hash(
			"path", path,
			"movetopath",true,
			"time", mfTime,
			"easetype", mEaseType,
			"oncomplete", "ITweenOnComplete"
			));

		inited = true;
	}

	void ITweenOnComplete()
	{
		if (OnComplete != null)
		{
			OnComplete(mObj);
		}
	}

	public void Reset()
	{
		if(inited)
			Start();
	}
}
