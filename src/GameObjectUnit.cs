/*
 * Holds one unit's scene state plus a static model-loading hook, thridPardResourManager, which
 * ResourceManagerEx.Init points at its LoadModel when Config.mbDynamicRes is on and Release resets
 * to null.
 */
using UnityEngine;

public class GameObjectUnit 
{
	/// <summary>
	/// 对playanimation的解析参数进行定义
	/// </summary>
	public struct EffAnimationArgs
	{
		public int mAnimationCountLimit;
		public WrapMode mWrapMode;
		public Quaternion mRotation;//角度摄像机比对运算,属于后处理
		public float mResetTime;

		public EffAnimationArgs(int limit, Quaternion rotation, WrapMode wrap, float resetTime)
		{
			mRotation = rotation;
			mAnimationCountLimit = limit;
			mWrapMode = wrap;
			mResetTime = resetTime;
		}
	}

	public static float glUpdateDelta = 0f;

	public static float glUpdateElapsedDelta = 0f;

	/// <summary>
	/// Takes the same parameters as ResourceManagerEx.LoadModel, so that method can be assigned to
	/// it directly.
	/// </summary>
	public delegate void ThridPardResourManager(string strModel, LoadedWeight eWeight, bool bCacheObject, string strPoolName, ModelCallBackArgs callback, params object[] args);
	// 第三方提供的接口，和其他代码模块的交互接口
	public static ThridPardResourManager thridPardResourManager = null;

	// The scene instance of this unit, and the kind CGameObject.SetDynamicUnitType gives it
	public GameObject ins;
	public DynamicUnitType dynamicUnitType;
	public bool isStatic;
	public Vector3 localScale = Vector3.one;
}
