/*
 * A base MonoBehaviour for UI panels that wires child widgets to behaviour. It looks up children
 * by name or path, binds buttons with a click sound, a scale pulse and an optional cooldown,
 * switches sets of tabs, loads materials into images and frame movies, and tweens sliders. The
 * name-based Bind and Get helpers search from this panel's GameObject and then hand the component
 * to the overload that takes the component itself. Images that get a loaded material are recorded
 * in materialMap so DestoryImageMaterial can release those materials later. The slider tween keeps
 * its state in fields shared by iTween callbacks, so a second TweenSlider call overwrites the
 * state of one still running.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine;
using DG.Tweening;




/// <summary>
/// 提供UI界面常用功能
/// </summary>
public class UIBase : MonoBehaviour,IPointerUpHandler,
IPointerDownHandler, IPointerExitHandler, IPointerClickHandler,IDeselectHandler
{
    /// <summary>The child at path under parent (or under this panel when parent is null).</summary>
    public GameObject FindChild(string path, GameObject parent = null)
    {
        return gameObject.FindChild(path, parent);
    }

    /// <summary>
    /// Same lookup as the non-generic overload, returning the result typed as T, which must be a
    /// reference type.
    /// </summary>
    public T FindChild<T>(string path, GameObject parent = null) where T : class
    {
        return gameObject.FindChild<T>(path, parent);
    }

    /// <summary>The child at path under parent.</summary>
    public GameObject FindChild(GameObject parent, string path)
    {
        return parent.FindChild(path);
    }

    public T FindChild<T>(GameObject parent, string path) where T : class
    {
        return parent.FindChild<T>(path);
    }

    /// <summary>The child at path under parent (or under go when parent is null).</summary>
    public GameObject FindChild(GameObject go, string path, GameObject parent)
    {
        return go.FindChild(path, parent);
    }

    public T FindChild<T>(GameObject go, string path, GameObject parent) where T : class
    {
        return go.FindChild<T>(path, parent);
    }

    /// <summary>The child at path under this panel, else the first descendant named name.</summary>
    public GameObject GetChild(string name)
    {
        return gameObject.FindRecursively(name, true);
    }

    /// <summary>
    /// Chooses the click feedback in ScaleButton: shake pulses the button to 1.1 scale and back,
    /// none leaves the scale alone.
    /// </summary>
    public enum ButtonAniType
    {
        none,
        shake,
    }
    /// <summary>
    /// Images whose material was set by OnImageLoaded. The list is created on first use, holds no
    /// duplicates, and is reset to null by DestoryImageMaterial.
    /// </summary>
    protected List<Image> materialMap;
    /// <summary>
    /// A null button returns without binding. Listeners are added in this order: the action, the
    /// sound, the scale pulse, then the cooldown, so the action runs before the button is disabled.
    /// </summary>
    public void BindButton(Button btn_component, UnityAction action,ButtonAniType type = ButtonAniType.shake,
        bool isClear = true,float coolTime = 0f,int soundIndex = 118, bool isSound = true, bool isInner = true, bool bResetScale = false)
    {
        if (btn_component == null)
        {
            return;
        }
        // bResetScale puts a button that is rebound while its click pulse runs back to full size.
        // isInner is accepted for the callers that pass it; nothing here depends on it.
        if (bResetScale)
        {
            btn_component.transform.localScale = Vector3.one;
        }
        // RemoveAllListeners drops only listeners added at runtime, so listeners set in the
        // Inspector stay. With isClear false, each repeat call adds another full set, and the
        // action and sound then fire once per binding on every click.
        if (isClear)
        {
            btn_component.onClick.RemoveAllListeners();
        }
        btn_component.onClick.AddListener(action);
        if (isSound)
        {
            btn_component.onClick.AddListener(delegate
            {
                SoundControl.PlayUIAudio(soundIndex);
            });
        }
        btn_component.onClick.AddListener(delegate {
            ScaleButton(btn_component, type);
        });

        // Each click disables the button and starts a timer that re-enables it after coolTime. The
        // timer key uses the static buttonIndex, so every cooldown binding gets its own key; for
        // example, the third one bound gets "CoolButton_3". tempIndex copies the counter so the
        // closure keeps this binding's number rather than the later value of the static.
        if (coolTime > 0)
        {
            buttonIndex++;
            int tempIndex = buttonIndex;
            btn_component.onClick.AddListener(delegate {
                btn_component.interactable = false;
                TimerManager.AddDelayTimer("CoolButton_" + tempIndex, coolTime, CoolButtonHandlerArgs, new object[] { btn_component });
            });
        }      
    }

    /// <summary>
    /// Shared by every UIBase instance and only ever increased, which keeps the cooldown timer keys
    /// distinct across panels.
    /// </summary>
    protected static int buttonIndex = 0;
    /// <summary>
    /// Timer callback for the cooldown. It does nothing unless it gets exactly one argument, the
    /// button. The null test also covers a button that Unity destroyed while the timer ran.
    /// </summary>
    void CoolButtonHandlerArgs(params object[] args)
    {
        if(args.Length!=1)
        {
            return;
        }

        Button btn_component = (Button)args[0];
        if(btn_component!=null)
        {
            btn_component.interactable = true;
        }
    }

    /// <summary>
    /// isPath selects how FindRecursively reads name. This overload defaults isClear to false and
    /// never sets a cooldown. A child without a Button is only logged; the null component then
    /// reaches the other overload, which returns.
    /// </summary>
    public void BindButton(string name, UnityEngine.Events.UnityAction action, 
        ButtonAniType aniType = ButtonAniType.shake, bool isPath = false,bool isClear = false, int soundIndex = 118, bool isSound = true, bool isInner = true)
    {
        GameObject buttonObj = gameObject.FindRecursively(name,isPath);
        if (buttonObj == null)
        {
            LogSystem.LogErrorFormat("cannot find child {0} in window {1}", name, gameObject.name);
            return;
        }
        Button btn_component = buttonObj.GetComponent<Button>();
        if (btn_component == null)
        {
            LogSystem.LogFormat("cannot find Button component for child {0}", name);
        }
        BindButton(btn_component,action, aniType,isClear,0,soundIndex, isSound, isInner);
    }

    /// <summary>
    /// The shake pulse tweens the RectTransform to an absolute scale of 1.1 over 0.1 s, then back
    /// to 1 over another 0.1 s. The null check in the completion callback covers a button destroyed
    /// during the first half.
    /// </summary>
    public static void ScaleButton(Button btn, ButtonAniType type)
    {
        if(btn == null)
        {
            return;
        }
        switch (type)
        {
            case ButtonAniType.none:
                break;
            case ButtonAniType.shake:
                btn.gameObject.GetComponent<RectTransform>().DOScale(1.1f, 0.1f).OnComplete(delegate {
                    if (btn != null)
                    {
                        btn.gameObject.GetComponent<RectTransform>().DOScale(1f, 0.1f);
                    }
                });
                break;
        }
    }

    /// <summary>
    /// 绑定标签行为
    /// </summary>
    /// <param name="tabs"></param>
    public List<Action> BindTab(ToggleTab[] tabs,Image activeImg,Text activeText)
    {
        List<Action> result = new List<Action>();
        for (int i = 0; i < tabs.Length; i++)
        {
            ToggleTab tempTab = tabs[i];
            Action action = delegate {
                TabAction(tabs, tempTab, activeImg, activeText);
            };
            result.Add(action);
            BindButton(tempTab.m_TabBtn, delegate
            {
                action();
            },ButtonAniType.shake,false,tempTab.m_ProtectTime,120);
        }
        return result;
    }

    /// <summary>
    /// 绑定标签行为
    /// </summary>
    /// <param name="tabs"></param>
    public List<Action> BindTab(ToggleTab[] tabs)
    {
        List<Action> result = new List<Action>();
        for (int i = 0; i < tabs.Length; i++)
        {
            ToggleTab tempTab = tabs[i];
            Action action = delegate {
                TabAction(tabs, tempTab);
            };
            result.Add(action);
            int index = i;
            BindButton(tempTab.m_TabBtn, delegate
            {
                UIManager.SetTabSelect(name, index);
                action();
            }, ButtonAniType.shake, true, tempTab.m_ProtectTime, 120);
        }
        return result;
    }

    /// <summary>
    /// m_ToggleEnableAction can veto the switch: if it returns false, nothing changes and
    /// m_ToggleAction does not run. Otherwise the chosen tab's panel and active marker are shown,
    /// its inactive marker hidden, every other tab gets the reverse, and m_ToggleAction runs last,
    /// once visibility is set.
    /// </summary>
    private void TabAction(ToggleTab[] tabs, ToggleTab tab)
    {
        if (tab.m_ToggleEnableAction != null)
        {
            if (!tab.m_ToggleEnableAction())
            {
                return;
            }
        }
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tabs[i] == tab)
            {
                if (tabs[i].m_TabPanel != null)
                {
                    tabs[i].m_TabPanel.SetActive(true);
                }
                if (tabs[i].m_ActiveObj != null)
                {
                    tabs[i].m_ActiveObj.SetActive(true);
                }
                if (tabs[i].m_NoActiveObj != null)
                {
                    tabs[i].m_NoActiveObj.SetActive(false);
                }
            }
            else
            {
                if (tabs[i].m_TabPanel != null)
                {
                    tabs[i].m_TabPanel.SetActive(false);
                }
                if (tabs[i].m_ActiveObj != null)
                {
                    tabs[i].m_ActiveObj.SetActive(false);
                }
                if (tabs[i].m_NoActiveObj != null)
                {
                    tabs[i].m_NoActiveObj.SetActive(true);
                }
            }
        }
        if (tab.m_ToggleAction != null)
        {
            tab.m_ToggleAction();
        }
    }

    /// <summary>
    /// Uses one shared highlight Image and Text moved onto the chosen tab's button instead of
    /// per-tab markers; m_ActiveObj and m_NoActiveObj are not touched here. Other tabs get their
    /// own label shown again, because an earlier selection may have hidden it.
    /// </summary>
    private void TabAction(ToggleTab[] tabs, ToggleTab tab,Image activeImg,Text activeText)
    {
        if (tab.m_ToggleEnableAction != null)
        {
            if (!tab.m_ToggleEnableAction())
            {
                return;
            }
        }
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tabs[i] == tab)
            {
                if (tabs[i].m_TabPanel != null)
                {
                    tabs[i].m_TabPanel.SetActive(true);
                }
            }
            else
            {
                if (tabs[i].m_TabPanel != null)
                {
                    tabs[i].m_TabPanel.SetActive(false);
                }
                if (tabs[i].m_TabText != null)
                {
                    tabs[i].m_TabText.gameObject.SetActive(true);
                }               
            }
        }
        if(activeImg != null)
        {
            activeImg.gameObject.SetActive(true);
            activeImg.transform.AttachTo(tab.m_TabBtn.transform, true);
            // Unity draws later siblings on top, so the highlight image goes first to sit behind
            // the button's content.
            activeImg.transform.SetAsFirstSibling();
        }
        if(activeText != null)
        {
            // Copies the chosen tab's label into the shared text and hides the tab's own label so
            // it is not drawn twice. This needs tab.m_TabText whenever activeText is given.
            activeText.text = tab.m_TabText.text;
            tab.m_TabText.gameObject.SetActive(false);
            activeText.gameObject.SetActive(true);
            activeText.transform.AttachTo(tab.m_TabBtn.transform, true);
            // Last sibling so the shared label draws above the highlight and the button graphics.
            activeText.transform.SetAsLastSibling();
        }
        if (tab.m_ToggleAction != null)
        {
            tab.m_ToggleAction();
        }
    }

    /// <summary>
    /// Starts frameCount loads named rootPath/0 through rootPath/(frameCount-1); for example
    /// "fx/fire" with 3 loads fx/fire/0, fx/fire/1 and fx/fire/2. Each callback writes its own slot
    /// (index is a per-iteration copy) and then checks the whole array. With frameCount 0 nothing
    /// is loaded and the movie is never activated.
    /// </summary>
    public void BindFrameMovie(FrameMovie component, string rootPath, int frameCount)
    {
        if (component == null)
        {
            LogSystem.LogError("cannot bind image for null component");
            return;
        }
        UnityEngine.Object[] materials = new UnityEngine.Object[frameCount];
        for (int i = 0; i < frameCount; i++)
        {
            int index = i;
            string assetPath = string.Format("{0}/{1}", rootPath,index);
            ResourceManagerEx.LoadRes(assetPath, param =>
            {
                materials[index] = (UnityEngine.Object)param[0];
                OnFrameLoaded(materials,component);
            }, LoadedWeight.Low, TYPERES.ETE_MAT);
        }
    }
    /// <summary>
    /// Does nothing until every slot is filled, so only the callback that fills the last empty slot
    /// gets through. That call rebuilds m_materials in frame order, drops entries that are not
    /// Materials, and activates the movie object.
    /// </summary>
    void OnFrameLoaded(UnityEngine.Object[] t,FrameMovie component)
    {
        if(component == null)
        {
            return;
        }
        bool success = true;
        for (int i = 0; i < t.Length; i++)
        {
            if (t[i] == null)
            {
                success = false;
                break;
            }
        }
        if (success)
        {
            component.m_materials = new List<Material>();
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i] is Material)
                {
                    component.m_materials.Add(t[i] as Material);
                }
            }
            component.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A child without an Image is only logged; the null then reaches the component overload, which
    /// logs an error and returns.
    /// </summary>
    public void BindImage(string name, string assetPath, bool isPath = false, Action _onLoad = null)
    {
        GameObject imageObj = gameObject.FindRecursively(name,isPath);
        if (imageObj == null)
        {
            LogSystem.LogErrorFormat("cannot find child {0} in window {1}", name, gameObject.name);
            return;
        }
        Image img_component = imageObj.GetComponent<Image>();
        if (img_component == null)
        {
            LogSystem.LogFormat("cannot find image component for child {0}", name);
        }
        BindImage(img_component,assetPath,_onLoad);
    }
    public void BindImage(Image component, string assetPath, Action _onLoad = null)
    {
        if (component == null)
        {
            LogSystem.LogError("cannot bind image for null component");
            return;
        }
        // The image stays black until the load returns and turns white when it does, whether or
        // not the asset is a Material. The null check covers an image destroyed before its load
        // finished.
        component.color = Color.black;
        ResourceManagerEx.LoadRes(assetPath, param =>
        {
            if(component == null)
            {
                return;
            }
            component.color = Color.white;
            OnImageLoaded((UnityEngine.Object)param[0], component,_onLoad);
        }, LoadedWeight.Low, TYPERES.ETE_MAT);
    }

    /// <summary>
    /// A Material is assigned and recorded for later release. Anything else, including null, clears
    /// both sprite and material. _onLoad runs in both cases, but not when the component is already
    /// gone.
    /// </summary>
    public void OnImageLoaded(UnityEngine.Object t, Image component,Action _onLoad = null)
    {
        if (component == null)
        {
            return;
        }
        if (t is Material)
        {
            component.material = t as Material;
            if(materialMap == null)
            {
                materialMap = new List<Image>();
            }
            if (!materialMap.Contains(component))
            {
                materialMap.Add(component);
            }           
        }
        else
        {
            component.sprite = null;
            component.material = null;
        }

        if (_onLoad != null)
        {
            _onLoad();
        }
    }

    /// <summary>
    /// Destroys the material currently on each recorded image that still exists, detaches it, then
    /// forgets the whole list, so a second call does nothing.
    /// </summary>
    protected void DestoryImageMaterial()
    {
        if (materialMap != null)
        {
            foreach (Image img in materialMap)
            {
                if (img != null)
                {
                    DestroyUtils.AssetDestroy(img.material);
                    img.material = null;
                }
            }
        }
        materialMap = null;
    }

    /// <summary>
    /// Works only on an image that already has a non-default material; otherwise nothing loads and
    /// _onLoad never runs. The current material is copied before its mainTexture is replaced with
    /// the loaded mask's texture, so other users of the old material keep their texture. A load
    /// that is not a Material skips _onLoad.
    /// </summary>
    public void BindMaskIcon(Image image, string assetPath, Action _onLoad = null)
    {
        if (image.material != image.defaultMaterial)
        {
            ResourceManagerEx.LoadRes(assetPath, param =>
            {
                Material mask = param[0] as Material;
                if (mask != null)
                {
                    Material newMat = new Material(image.material);
                    image.material = newMat;
                    image.material.mainTexture = mask.mainTexture;
                    if (_onLoad != null)
                    {
                        _onLoad();
                    }
                }
            }, LoadedWeight.Low, TYPERES.ETE_MAT);
        }
    }

    public void BindItemBox(string name,uint itemGrade,[Optional,DefaultParameterValue(false)]bool isPath,[Optional,DefaultParameterValue(Image.Type.Sliced)]Image.Type imageType)
    {
    }

    public void BindItemBox(Image component, uint itemGrade, [Optional, DefaultParameterValue(Image.Type.Sliced)]Image.Type imageType)
    {
    }


    /// <summary>
    /// The text is passed through TextManager.GetUIString, and its result is what the label shows.
    /// </summary>
    public void BindText(UnityEngine.UI.Text txt_component, string text)
    {
        txt_component.text = TextManager.GetUIString(text);
    }
    /// <summary>
    /// Finds the child the same way as BindButton, then fills its Text through the overload above.
    /// </summary>
    public void BindText(string name, string text, bool isPath = false)
    {
        GameObject txtObj = gameObject.FindRecursively(name,isPath);
        if (txtObj == null)
        {
            LogSystem.LogError(string.Format("cannot find child {0} in window {1}", name, gameObject.name));
            return;
        }
        UnityEngine.UI.Text txt_component = txtObj.GetComponent<UnityEngine.UI.Text>();
        BindText(txt_component, text);
    }
    /// <summary>
    /// Finds the child with FindChild rather than FindRecursively, so name is read as FindChild
    /// reads it. Setting Slider.value clamps to the slider's range and fires onValueChanged.
    /// </summary>
    public void BindSlider(string name, float val)
    {
        GameObject comObj = gameObject.FindChild(name);
        if (comObj == null)
        {
            LogSystem.LogError(string.Format("cannot find child {0} in window {1}", name, gameObject.name));
            return;
        }
        Slider slider = comObj.GetComponent<Slider>();
        if (slider != null)
        {
            BindSlider(slider,val);
        }
        else
        {
            LogSystem.LogError("Not Found Slider Component!");
        }      
    }

    public void BindSlider(Slider component, float val)
    {
        component.value = val;
    }

    /// <summary>
    /// Adds the listener without clearing, so repeated calls stack and each one fires on every
    /// change.
    /// </summary>
    public void BindSlider(string name, UnityEngine.Events.UnityAction<float> action)
    {
        GameObject sliderObj = gameObject.FindChild(name);
        if (sliderObj == null)
        {
            LogSystem.LogError(string.Format("cannot find child {0} in window {1}", name, gameObject.name));
            return;
        }
        Slider slider_component = sliderObj.GetComponent<Slider>();
        if (slider_component == null)
        {
            LogSystem.Log(string.Format("cannot find Slider component for child {0}", name));
            return;
        }
        slider_component.onValueChanged.AddListener(action);
    }

    public void BindSlider(Slider slider, UnityEngine.Events.UnityAction<float> action)
    {
        if (slider == null)
        {
            LogSystem.LogError(string.Format("cannot bind slider for null component in window {0}", gameObject.name));
            return;
        }
        slider.onValueChanged.AddListener(action);
    }

    /// <summary>
    /// isClear works as in BindButton: true drops earlier runtime listeners first.
    /// </summary>
    public void BindToggle(Toggle component, UnityAction<bool> action,bool isClear = true)
    {
        if (isClear)
        {
            component.onValueChanged.RemoveAllListeners();
        }
        component.onValueChanged.AddListener(action);
    }

    /// <summary>
    /// Never clears, so listeners from repeated calls accumulate.
    /// </summary>
    public void BindToggle(string name, UnityEngine.Events.UnityAction<bool> action)
    {
        GameObject sliderObj = gameObject.FindChild(name);
        if (sliderObj == null)
        {
            LogSystem.LogError(string.Format("cannot find child {0} in window {1}", name, gameObject.name));
            return;
        }
        Toggle toggle_component = sliderObj.GetComponent<Toggle>();
        if (toggle_component == null)
        {
            LogSystem.Log(string.Format("cannot find Toggle component for child {0}", name));
            return;
        }
        toggle_component.onValueChanged.AddListener(action);
    }

    /// <summary>
    /// Returns null either when the child is missing (logged as an error) or when it has no Button
    /// (plain log).
    /// </summary>
    public Button GetButton(string name)
    {
        GameObject buttonObj = gameObject.FindChild(name);
        if (buttonObj == null)
        {
            LogSystem.LogError(string.Format("cannot find child {0} in window {1}", name, gameObject.name));
            return null;
        }
        Button toggle_component = buttonObj.GetComponent<Button>();
        if (toggle_component == null)
        {
            LogSystem.Log(string.Format("cannot find Toggle component for child {0}", name));
        }
        return toggle_component;
    }

    /// <summary>
    /// Same lookup as GetButton but for Text, with the same two ways of returning null.
    /// </summary>
    public Text GetText(string name)
    {
        GameObject buttonObj = gameObject.FindChild(name);
        if (buttonObj == null)
        {
            LogSystem.LogError(string.Format("cannot find child {0} in window {1}", name, gameObject.name));
            return null;
        }
        Text txt_component = buttonObj.GetComponent<Text>();
        if (txt_component == null)
        {
            LogSystem.Log(string.Format("cannot find Toggle component for child {0}", name));
        }
        return txt_component;
    }

    /// <summary>
    /// The two lookups run separately, so either field can be null while the other is set.
    /// </summary>
    public ButtonGroup GetButtonGroup(string btnname, string textname)
    {
        return new ButtonGroup
        {
            button = GetButton(btnname),
            text = GetText(textname)
        };
    }

    #region tween
    /// <summary>
    /// Tween state read by the iTween callbacks, which iTween invokes by method name on this
    /// GameObject and which therefore cannot take these values as parameters.
    /// </summary>
    private float mEndValue;
    private Slider mSlider;
    private float mDeltaNum;
    private Text mlblVaue;
    /// <summary>
    /// Plays deltaNum full passes ending at 1, then a last pass to toValue, each lasting 1 s, with
    /// the label hidden until the end; lblValue must not be null. For example, from 0.4 to 0.7 with
    /// deltaNum 2: 0.4→1 (counter 1), 0→1 (counter 0), 0→0.7, then OnOverTween shows the label.
    /// </summary>
    public void TweenSlider(Slider component,float fromValue,float toValue,int deltaNum,Text lblValue)
    {
        mlblVaue = lblValue;
        mSlider = component;
        mEndValue = toValue;
        mDeltaNum = deltaNum;
        mlblVaue.gameObject.SetActive(false);
        if(deltaNum > 0)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", fromValue, "to", 1, "time", 1, "onupdate", "OnUpdateTween", "oncompletetarget", gameObject, "oncomplete", "OnNextTween"));
            mDeltaNum -= 1;
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", fromValue, "to", mEndValue, "time", 1, "onupdate", "OnUpdateTween", "oncompletetarget", gameObject, "oncomplete", "OnOverTween"));
        }
    }

    /// <summary>
    /// Chained from each full pass: while passes remain, it starts another 0→1 pass and counts
    /// down; once none remain, it starts the last 0→mEndValue pass, which ends in OnOverTween.
    /// </summary>
    void OnNextTween()
    {
        if(mDeltaNum > 0)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1, "onupdate", "OnUpdateTween", "oncompletetarget", gameObject, "oncomplete", "OnNextTween"));
            mDeltaNum -= 1;
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", mEndValue, "time", 1, "onupdate", "OnUpdateTween", "oncompletetarget", gameObject, "oncomplete", "OnOverTween"));
        }
    }

    void OnOverTween()
    {
        mlblVaue.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called on every tween step with the current value, which is written straight to the slider.
    /// </summary>
    void OnUpdateTween(float value)
    {
        mSlider.value = value;
    }


    #endregion

    #region vitual function
    /// <summary>
    /// Empty pointer and selection hooks required by the interfaces listed on the class, for
    /// subclasses to override.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData eventData)
    {

    }
    public virtual void OnPointerUp(PointerEventData eventData)
    {

    }
    public virtual void OnPointerClick(PointerEventData eventData)
    {

    }
    public virtual void OnPointerExit(PointerEventData evtData)
    {

    }
    /// <summary>
    /// UIBase does not list ICancelHandler, so this runs only from a subclass that does or from a
    /// direct call.
    /// </summary>
    public virtual void OnCancel(BaseEventData eventData)
    {

    }
    public virtual void OnDeselect(BaseEventData eventData)
    {

    }


    #endregion
}
