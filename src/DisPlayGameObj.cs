/*
 * Waits a configured number of seconds, then activates mTarget if it is inactive and removes
 * itself; Start replaces the serialized 5 second default.
 */
using UnityEngine;


public class DisPlayGameObj : MonoBehaviour
{
	
	public GameObject mTarget;
	public float  mfTime = 5;
	void Start ()
	{
		this.mfTime = UtilTools.FloatParse(GameConfigManager.GetConfigDataById("MaxDisPlayGameObjTime"), 0);
	}
	
	void Update ()
	{
		if(mfTime <= 0){
			if(mTarget != null && !mTarget.activeSelf) {
				mTarget.SetActive(true);
			}
			Destroy(this);
		}else{
			mfTime -= Time.deltaTime;
		}
	}
}
