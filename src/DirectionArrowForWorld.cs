/*
 * Shows a 3D arrow above this object that turns toward a shared target and appears only within a
 * configured distance band. The target, its kind and the show flag are static, so SetTarget can be
 * called without an instance and every instance follows the same target. Init must run first: it
 * caches the Transform, reads the min and max distances from config, and starts async loads of the
 * arrow prefab and two guide effects. mbArrowPrompLoad keeps Update idle until the arrow load
 * returns. After that, Update re-aims the arrow every frame but re-checks distance only every 0.3
 * seconds.
 */
using System;
using UnityEngine;


/// <summary>
/// 世界物件箭头提示
/// </summary>
public class DirectionArrowForWorld : MonoBehaviour
{
	public static ArrowTargetType mType;
	public static Vector3 mTargetPoint;
	public static Transform mTargetTrans;
    public static ArrowDirType mDirType = ArrowDirType.WithoutY;
	
	public static bool mbArrowPrompShow;
    public bool mbArrowPrompLoad = false;    // 标记是否正在loading
    public static bool showGuidePoint = false;
	public GameObject mArrowIns;
	private GameObject mTargetEff;
	private GameObject mTargetEffEnd;
	
	private Transform mTrans;
	private float mfMinDis;
	private float mfMaxDis;

	/// <summary>
	/// Time left before the next distance check; Update resets it to mfDaley after each check.
	/// </summary>
	private float mfCurDaley;
	private float mfDaley = 0.3f;
	
	private Vector3 mTempVec3 = Vector3.zero;
	private Vector3 mTempVec32 = Vector3.zero ;
	
	void Update ()
	{
		if(!mbArrowPrompShow || mTrans == null){
			return;
		}
		
		if(mbArrowPrompLoad == false) 
		{
			if (mArrowIns == null)
            {
                return;
            }
			
			// Tracking a Transform copies its position into the shared point each frame, so the
			// distance check below needs no branch.
			if(mType == ArrowTargetType.Transform && mTargetTrans != null){
				mTargetPoint = mTargetTrans.position;
			}
			
			if(mArrowIns.activeSelf)
			{
				// The target is flattened to the owner's height so the arrow turns only around the
				// vertical axis.
				mTempVec32 = mTargetPoint;
				mTempVec32.y = mTrans.position.y;
				mTempVec3 = mTempVec32;
				// This skips LookRotation with a zero vector when the target sits directly above
				// or below.
				if(mTempVec3 != mTrans.position)
				{
					mArrowIns.transform.rotation = Quaternion.LookRotation(mTempVec3 - mTrans.position);
				}
			}
			
			if(mfCurDaley > 0){
				mfCurDaley -= Time.deltaTime;
				return;
			}
			mfCurDaley = mfDaley;
			
			float dis = Vector3.Distance(mTrans.position, mTargetPoint);
			// Outside [min, max), for example closer than 3 or at least 30 with those config
			// values, the arrow hides and the end effect shows.
			if(dis < mfMinDis || dis >= mfMaxDis){
				if(mArrowIns != null){
					mArrowIns.SetActive(false);
				}
				
				if(mTargetEff != null){
					mTargetEff.SetActive(false);
				}
				
				if(mTargetEffEnd != null){
					mTargetEffEnd.SetActive(true);
				}
			}else{
				if(mArrowIns != null){
					mArrowIns.SetActive(true);
				}
			}
		}
	}
	void OnDestroy ()
	{
        // Destroys the arrow instance and both effects; mTargetTrans is static, so clearing it
        // also clears the target for every other instance.
        UnityEngine.Object.Destroy(mArrowIns);
		mTargetTrans = null;
		mArrowIns = null;
		mTrans = null;
		EffectControl.DestroyEffect(mTargetEff);
		EffectControl.DestroyEffect(mTargetEffEnd);
		mTargetEff = null;
		mTargetEffEnd = null;
	}
	
	public enum ArrowTargetType{
		None = 0,
		Vector = 1,
		Transform,
	}
	
	public enum ArrowDirType{
		WithDirY = 0,
		WithY,
		WithoutY,
	}
	
	public void Init ()
	{
		mTrans = transform;
		mfMinDis = UtilTools.FloatParse(GameConfigManager.GetConfigDataById("MinDisArrowPrompt"), 3);
		mfMaxDis = UtilTools.FloatParse(GameConfigManager.GetConfigDataById("MaxDisArrowPrompt"), 30);
		mbArrowPrompLoad = true;
		
		// The callback may arrive many frames later; until then Update returns early regardless of
		// the show flag.
		ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.OtherPath, "DirArrow"), (args) =>{
			mbArrowPrompLoad = false;
			UnityEngine.Object prefabObj = args[0] as UnityEngine.Object;
            if (prefabObj != null)
            {
                mArrowIns = CacheObjects.Instantiate(prefabObj, Vector3.zero, Quaternion.identity) as GameObject;
                if (mArrowIns != null)
                {
                    mArrowIns.transform.parent = mTrans;
                    mArrowIns.transform.localScale = Vector3.one * 1f;
                    mArrowIns.transform.localPosition = Vector3.up * 0.3f;
					
                    // The new arrow starts hidden, and this call also clears the shared show flag,
                    // so SetTarget or SetArrowState must run again after loading to show it.
                    SetArrowState(false);
                }
			}},LoadedWeight.Low,TYPERES.ETE_PREFAB);
			
			Instance.Get<EffectControl>().LoadEffectAsset("EModel_Guide", OnMoveTargetEffect, true);
			Instance.Get<EffectControl>().LoadEffectAsset("EModel_GuideEnd", OnMoveTargetEffectEnd, true);
	}
	
	private void OnMoveTargetEffect (object[] args)
	{
		mTargetEff = args[0] as GameObject;
		// Both effects start hidden; in this class only the end effect is ever shown, by the
		// distance check.
		mTargetEff.SetActive(false);
	}
	
	private void OnMoveTargetEffectEnd (object[] args)
	{
		mTargetEffEnd = args[0] as GameObject;
		mTargetEffEnd.SetActive(false);
	}
	
	/// <summary>
	/// 设置箭头可见
	/// </summary>
	/// <param name='real'>
	/// Real.
	/// </param>
	public void SetArrowState (bool real)
	{
		mbArrowPrompShow = real;
		if (mArrowIns != null) {
			mArrowIns.SetActive(real);
		}
	}
	
	/// <summary>
	/// Sets the target.
	/// </summary>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='args'>
	/// Arguments.
	/// </param>
	public static void SetTarget(ArrowTargetType type, ArrowDirType dirType, params object[] args)
	{
		// Empty args leave the previous target, type and flag untouched.
		if(args == null || args.Length == 0){
			return;
		}
        mDirType = dirType;
		mType = type;
		switch(mType){
		case ArrowTargetType.Vector: mTargetPoint = (Vector3)args[0];
			break;
		// None or any other type only updates mType, so the arrow keeps aiming at the last point.
		case ArrowTargetType.Transform: mTargetTrans = (Transform)args[0];
			break;
		}

        // In a secret scene the target is still stored, but the show flag is not set.
        if (!GameSceneManager.IsSecretScene())
        {
            mbArrowPrompShow = true;
        }
	}
}
