/*
 * An asset callback that takes any arguments, plus a Resource/Bundle source enum.
 */
using UnityEngine;

//资源加载回调
public delegate void AssetCallBack(params object[] args);

public enum AssetLoadFrom 
{
    Resource = 0,
    Bundle,
}
