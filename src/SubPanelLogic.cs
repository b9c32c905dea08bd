/*
 * Base for sub-panels: each public lifecycle call wraps a protected virtual hook that derived
 * panels override. Open and Show activate the game object before their hook, and Hide deactivates
 * it before OnHide. Close only runs OnClose without touching the object, and Init just forwards to
 * OnInit.
 */
using UnityEngine;


/// <summary>
/// 子面版的基础逻辑类
/// </summary>
public class SubPanelLogic : UIBase
{
    //打开标记
    protected bool isOpened = false;

    public SubPanelLogic() { }

    public bool IsOpened
    {
        get { return isOpened; }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Init()
    {
        OnInit();
    }

    protected virtual void OnInit()
    {

    }

    /// <summary>
    /// 打开
    /// </summary>
    public virtual void Open(params object[] args)
    {
        gameObject.SetActive(true);
        OnOpen(args);

        // The flag is set after OnOpen, so IsOpened still reads false inside that hook; nothing in
        // this class sets it back.
        isOpened = true;
    }

    protected virtual void OnOpen(params object[] args)
    {

    }

    /// <summary>
    /// 刷新
    /// </summary>
    public virtual void Refresh(params object[] args)
    {
        OnRefresh(args);
    }

    protected virtual void OnRefresh(params object[] args)
    {
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public virtual void Hide()
    {
        gameObject.SetActive(false);
        OnHide();
    }

    protected virtual void OnHide()
    {

    }

    /// <summary>
    /// 显示
    /// </summary>
    public virtual void Show()
    {
        gameObject.SetActive(true);
        OnShow();
    }

    protected virtual void OnShow()
    { 
    
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public virtual void Close()
    {
        OnClose();
    }

    protected virtual void OnClose()
    {
    }

}
