/*
 * Stretches this effect along its local z from a fixed start point toward a followed object, and
 * destroys the effect once that object is gone.
 */
using UnityEngine;


public class EffectFlex : MonoBehaviour
{
	
	private CGameObject moTarget ;
	
	private Vector3 mvPos = Vector3.zero;
	public void FollowTartget (CGameObject goTarget) {
		if (goTarget == null) {
			Destroy(gameObject);		
			return;
		}
		
		moTarget = goTarget;
        mvPos = transform.position;
	}
	
	void OnDestroy()
	{
		moTarget = null;
	}
	
	void Update ()
	{
		if (moTarget == null) {
			Destroy(gameObject);		
			return;
		}
		
		Vector3 vt = moTarget.Position;
		// Aims one unit above the target's position.
		vt.y ++;
		// Lerp with t = 1 returns vt, so the z scale equals the distance from the start point; a
		// target 6 units away gives scale (1,1,6).
		Vector3 toVt = Vector3.Lerp(mvPos,vt,1);
		transform.LookAt(vt);
		
		float fValue = Vector3.Distance(toVt, mvPos);
		
		Vector3 vvvv = Vector3.one;
		vvvv.z = fValue;
		transform.localScale = vvvv;
	}
}
