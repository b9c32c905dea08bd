/*
 * Drives the lifecycle of UI panels. Init picks the panel's sorting flag and whether it is
 * destroyed on hide. Open shows the panel, plays its intro tween and may push it onto PanelStack.
 * Hide or Close takes it down. Subclasses react through empty hooks (OnInit, OnOpen, OnRefresh,
 * OnHide, OnClose) that these methods call at fixed points. The isShowing flag gates the work:
 * Open on a showing panel only refreshes, and Hide or Close on a hidden one does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using JaltaVan;

public class PanelLogic : UIBase
{
    /// <summary>
    /// The field defaults to None. Any other value makes the first Open push the panel onto
    /// PanelStack, and only PushAndClosePrev hides the previous top panel.
    /// </summary>
    protected enum PanelPushTypes
    {
        None,
        Push,
        PushAndClosePrev,
        PushAndOpenPrev
    }

    #region PrivateFiled
    protected PanelPushTypes panelPushType;
    private string _panelName;
    public bool isShowing;

    public bool bDestoryOnHide;

    #endregion

    #region PublicField
    public int uiFlag = 1;
    public bool isSound = true;   

    public string panelName
    {
        get
        {
            return _panelName;
        }
    }

   
    #endregion

    #region CtcPublicMethod
    public PanelLogic(string prefabId)
    {
        _panelName = prefabId;
    }

    public int UIFlag
    {
        get
        {
            return uiFlag;
        }
        set
        {
            uiFlag = value;
            ChangeFlag();
        }
    }

    /// <summary>
    /// A Normal-layer panel is kept on hide unless it is named DownloadPanel, and panels on every
    /// other layer are destroyed on hide. A name for which UIManager.IsHideNoDestroyPanel returns
    /// true overrides both and keeps the panel.
    /// </summary>
    public void Init(string panelName)
    {
        _panelName = panelName;
        UILayer panePanelLayer = UIManager.GetPanelLayer(this);

        switch (panePanelLayer)
        {
            case UILayer.Normal:
                {
                    if (panelName == "DownloadPanel")
                    {
                        bDestoryOnHide = true;
                    }
                    else
                    {
                        bDestoryOnHide = false;
                    }
                }
                break;
            default:
                bDestoryOnHide = true;
                break;
        }

        if (UIManager.IsHideNoDestroyPanel(panelName))
        {
            bDestoryOnHide = false;
        }

        // Top panels take their order from their place in UIManager.topPanels rather than from the
        // layer value alone.
        if (panePanelLayer == UILayer.Top)
        {
            UIManager.topPanels.Add(this);
            UIManager.UpdateTopUILayer();
        }
        else
        {
            UpdateUIFlag(panePanelLayer);
        }

        if (panePanelLayer == UILayer.Normal || panePanelLayer == UILayer.Top)
        {
            CanvasScaler view = this.GetComponent<CanvasScaler>();
            if (view != null)
            {
                if (Screen.width == 2436 && Screen.height == 1125)
                {
                    view.matchWidthOrHeight = 1;
                }
                // This is integer division, so it holds only when the width is at least twice the
                // height; for example 2436 / 1125 gives 2. A matchWidthOrHeight of 1 then scales
                // the canvas by height.
                if (Screen.width / Screen.height > 1)
                {
                    view.matchWidthOrHeight = 1;
                }
            }
        }

        OnInit();
    }

    #endregion

    /// <summary>
    /// A Top layer is offset by the panel's index among the top panels, so index 2 gives the Top
    /// value plus 2. Other layers use their enum value as it is. Setting UIFlag then updates the
    /// Canvas sorting order.
    /// </summary>
    private void UpdateUIFlag(UILayer layer)
    {
        if (layer == UILayer.Top)
        {
            layer = layer + UIManager.GetTopPanelIndex(this);
        }
        this.UIFlag = (int)layer;
    }

    
    public void UpdateUIFlag()
    {
        UILayer layer = UIManager.GetPanelLayer(this);
        UpdateUIFlag(layer);
    }


    #region LifeCycle
    /// <summary>
    /// Reopening a showing panel still reactivates it, re-sorts it and replays the tween and audio.
    /// It calls OnRefresh instead of pushing and calling OnOpen.
    /// </summary>
    public virtual void Open(params object[] showParams)
    {
        UIManager.PullHideNoDestroyPanel(this);

        if(!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        UILayer panePanelLayer = UIManager.GetPanelLayer(this);
        if (panePanelLayer == UILayer.Top)
        {
            // Removing the panel first moves it to the end of topPanels, so UpdateTopUILayer sees
            // it as the most recently opened.
            if (UIManager.topPanels.Contains(this) == true)
            {
                UIManager.topPanels.Remove(this);
            }
            UIManager.topPanels.Add(this);
            UIManager.UpdateTopUILayer();
        }
        else
        {
            UpdateUIFlag(panePanelLayer);
        }

        PlayOpenAnimation();
        PlayOpenAudio();

        if (!isShowing)
        {
            // The flag is set before the try block, so a panel whose OnOpen throws still counts as
            // showing and the exception is only logged. UIManager.OnPanelOpenFunc runs either way.
            isShowing = true;

            if (panelPushType != PanelPushTypes.None)
            {
                PanelStack.PushPanel(this, panelPushType == PanelPushTypes.PushAndClosePrev, showParams);
            }

			try 
			{

                if(UIManager.IsVisibleJoy(this, true))
                {
                    VCAnalogJoystickBase joy = VCAnalogJoystickBase.GetInstance("stick");
                    if (null != joy)
                    {
                        joy.StopTouch();
                    }
                    UIManager.SetJoyStickState(false);
                }
                OnOpen(showParams);
                RedPointHelp.UpdateRedPoint(this);
            }
			catch (Exception e) {
				LogSystem.LogError(e);
			}
        }
        else
        {
            OnRefresh(showParams);
        }
        UIManager.OnPanelOpenFunc(this);
    }

    /// <summary>
    /// Unlike Close, this deactivates the GameObject and passes the panel to
    /// UIManager.PushHideNoDestroyPanel, the counterpart of the Pull call at the start of Open.
    /// </summary>
    public virtual void Hide()
    {
        if (isShowing)
        {
            isShowing = false;
            UIManager.PushHideNoDestroyPanel(this);
            if(gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
            if (UIManager.IsVisibleJoy(this, false))
            {
                UIManager.SetJoyStickState(true);
            }
            OnHide();

            //最好问题不要出现，出现了很有问题的
            //但是为了尽可能不出错
            DestoryImageMaterial();
        }
    }

    /// <summary>
    /// The GameObject stays active and the panel's red points are cleared. Anything further is left
    /// to OnClose, which receives pushSelf unchanged.
    /// </summary>
    public virtual void Close(bool pushSelf = true)
    {
        if (isShowing == true)
        {
            isShowing = false;
            if (UIManager.IsVisibleJoy(this, false))
            {
                UIManager.SetJoyStickState(true);
            }
            RedPointHelp.ClearRePoint(this);
            OnClose(pushSelf);

            //最好问题不要出现，出现了很有问题的
            //但是为了尽可能不出错
            DestoryImageMaterial();
        }
    }
    #endregion

    #region AnimationMethod

    protected virtual void PlayOpenAnimation()
    {
        GameObject root = this.gameObject.FindChild("Root", this.gameObject);

        if (root != null)
        {

            UIScale scale = UIManager.GetPanelScale(this);


            // Each side case tweens Root over 0.3 s from world position -10 or 10 on that axis
            // back to where it is now. Any unlisted value tweens from the origin on both axes.
            // Default skips the move but keeps the scale-in, and None skips both.
            switch (scale)
            {
                case UIScale.Buttom:
                    root.GetComponent<RectTransform>().DOMoveY(-10, 0.3f).From();
                    break;
                case UIScale.Left:
                    root.GetComponent<RectTransform>().DOMoveX(-10, 0.3f).From();
                    break;
                case UIScale.Right:
                    root.GetComponent<RectTransform>().DOMoveX(10, 0.3f).From();
                    break;
                case UIScale.Top:
                    root.GetComponent<RectTransform>().DOMoveY(10, 0.3f).From();
                    break;

                case UIScale.Default:
                    break;

                case UIScale.None:
                    return;

                default:
                    root.GetComponent<RectTransform>().DOMoveX(0, 0.3f).From();
                    root.GetComponent<RectTransform>().DOMoveY(0, 0.3f).From();
                    break;
            }


            // Root starts at zero scale and iTween grows it to full size over one second,
            // alongside any move tween.
            root.transform.localScale = Vector3.zero;
            iTween.ScaleTo(root, Vector3.one, 1);
        }
    }

    #endregion

    #region AudioMethod
    protected virtual void PlayOpenAudio()
    {
    }
    #endregion

    #region VertulMethod
    protected virtual void OnInit()
    {
    }

    protected virtual void OnOpen(object[] showParams)
    {
    }

    protected virtual void OnHide()
    {
    }

    protected virtual void OnClose(bool pushSelf)
    {
    }

    protected virtual void OnRefresh(object[] showParams)
    {
    }

    protected virtual void OnClick(GameObject sender, object param)
    {
    }

    protected virtual void OnClickClose()
    {
    }

    #endregion

    #region  FuncMethod
    public void HideSelf(bool backPanel)
    {
        UIManager.HidePanel(this, backPanel);
    }

    public void HideSelf()
    {
        UIManager.HidePanel(this, true);
    }

    public bool IsShow()
    {
        return isShowing;
    }

    private void ChangeFlag()
    {
        // Skips the Canvas update when the panel or its GameObject compares equal to null.
        if (this == null || gameObject == null)
        {
            return;
        }

        Canvas canvas = gameObject.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            canvas.sortingOrder = uiFlag;
        }
    }
    #endregion
}
