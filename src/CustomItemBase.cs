using UnityEngine;

/// <summary>
/// 通用自定义项
/// </summary>
public class CustomItemBase : MonoBehaviour
{
    /// <summary>
    /// 外部传入的 点击 回调
    /// </summary>
    private CallFunction mFun;

    /// <summary>
    /// 是否选中
    /// </summary>
    [HideInInspector]
    public bool isSelected = false;

    /// <summary>
    /// 设置信息
    /// </summary>
    public virtual void SetInfo(object value) { }

    /// <summary>
    /// 选中方法重载
    /// </summary>
    /// <param name="value"></param>
    public virtual void Selected(bool value)
    {
        isSelected = value;
    }

    /// <summary>
    /// Override to react to a click after any external callback.
    /// </summary>
    public virtual void OnItemClick()
    {

    }

    /// <summary>
    /// 点击
    /// </summary>
    void OnClick()
    {
        // The external callback runs before the item's own click handling.
        if (mFun != null)
            mFun(this);
        OnItemClick();
    }

    /// <summary>
    /// 设置点击回调
    /// </summary>
    /// <param name="fun"></param>
    public void SetClickCallBack(CallFunction fun)
    {
        mFun = fun;
    }

    /// <summary>
    /// Receives the clicked item so one handler can serve many items.
    /// </summary>
    public delegate void CallFunction(CustomItemBase item);

}
