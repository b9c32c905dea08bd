/*
 * Shows a press-and-drag selector of chat options and reports the chosen one when the pointer is
 * released. OnOpen splits a comma-separated list of UI string keys into text items placed on a
 * circle around centerPos. Pointer-down animates the items outward, lifts the panel out of its
 * container and shows the half-circle highlight. Each drag turns the highlight toward the left or
 * right half and records the matching index in curSelectIndex. Pointer-up hides everything,
 * restores the parent and passes that index to the callback; OnInit must run before OnOpen because
 * it creates the lists and finds the template child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// GCF聊天按钮，在界面上完成 放开后发送对应的讯息
/// </summary>
public class GCFChatButtons : SubPanelLogic, IPointerDownHandler,  IPointerUpHandler, IDragHandler {
    /// <summary>
    /// Angle360's sector loop runs COUNT - 1 times, so with 2 it tests only the left half and falls
    /// back to index 0 for the right.
    /// </summary>
    private const int COUNT = 2;
    private Vector2 DownPivot = new Vector2(0.5f, 0);
    private float radius = 100f;
    /// <summary>
    /// Index of the option the current drag points at, or -1 for none.
    /// </summary>
    private int curSelectIndex = -1;
    private Vector3 tempVec3 = Vector3.zero;
    /// <summary> 整体body中心位置 </summary>
    private Vector2 centerPos;
    /// <summary> 提示项 </summary>
    private GameObject textGo;
    private GameObject imageBg;
    private List<RectTransform> listTexts;
    private List<Vector2> listTextsPos;
    /// <summary> 被选中 </summary>
    private RectTransform selectedGo;
    private Vector2 startPos;
    private Transform rootParent;
    /// <summary> 发送指令回调 </summary>
    private Action<int> mCallBack;

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        ShowText();
        // A fill of 0.5 shows half of the highlight image, which OnDrag rotates to cover the
        // chosen half.
        selectedGo.GetComponent<Image>().fillAmount = 0.5f;
        selectedGo.gameObject.SetActive(true);
        imageBg.gameObject.SetActive(true);
        startPos = eventData.position;
        // Cleared on every press so a tap with no drag event sends nothing, since SendMessage
        // ignores -1.
        curSelectIndex = -1;
        //提高层级 脱离容器
        transform.SetParent(rootParent.parent);
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
        HideText();
        SendMessage();
        selectedGo.gameObject.SetActive(false);
        imageBg.gameObject.SetActive(false);
        // Puts the panel back into the container it was lifted out of on pointer-down.
        transform.SetParent(rootParent);
    }

    void IDragHandler.OnDrag(PointerEventData eventData) {
        // Drag offset from the press point in screen pixels, with z left at 0.
        tempVec3 = new Vector2(eventData.position.x, eventData.position.y) - startPos;
        // Angle360 returns 90 for the right half or 270 for the left and writes the matching index
        // into curSelectIndex.
        selectedGo.rotation = Quaternion.Euler(new Vector3(0, 0, Angle360(tempVec3, transform.right, ref curSelectIndex)));
    }

    protected override void OnInit() {
        base.OnInit();
        textGo = gameObject.FindChild("Text");
        selectedGo = gameObject.FindChild<RectTransform>("selectedGo");
        imageBg = gameObject.FindChild("BG");
        if (listTexts == null) {
            listTexts = new List<RectTransform>();
        }
        if (listTextsPos == null) {
            listTextsPos = new List<Vector2>();
        }
    }

    protected override void OnOpen(params object[] args) {
        base.OnOpen(args);
        // Only the first open sets up, so a repeat open does not generate a second set of items.
        if (isOpened) {
            return;
        }
        // Expects the comma-separated option keys, the container Transform restored on pointer-up,
        // and the callback that receives the chosen index.
        if (args.Length != 3) {
            LogSystem.Log("GCFChatButtons OpenParam Error");
            Hide();
        }

        rootParent = (Transform)args[1];
        mCallBack = (Action<int>)args[2];

        // centerPos must be computed before GenerateText, which places the items around it.
        CalculateCenterPos();
        GenerateText(args[0].ToString());
    }

    protected override void OnClose() {
        base.OnClose();
    }

    /// <summary>
    /// 创建文本
    /// </summary>
    private void GenerateText(string content) {
        // Item i sits at 180 * i degrees from the +x axis: with radius 100 and centerPos (0, 70),
        // item 0 lands at (100, 70) on the right and item 1 at (-100, 70) on the left, matching
        // the indexes Angle360 gives for each half.
        float initAngle = 180f;
        string[] strs = content.Split(',');
        GameObject go = null;
        for (int i = 0, len = strs.Length; i < len; ++i) {
            // An empty entry, such as one after a trailing comma, adds no item but still uses up
            // its angle.
            if (!string.IsNullOrEmpty(strs[i])) {
                // Each item is a copy of the template child found in OnInit, and its target
                // position is stored at the same list index.
                go = GameObject.Instantiate<GameObject>(textGo);
                //求出x y
                float x = centerPos.x + radius * Mathf.Cos(initAngle * i * Mathf.Deg2Rad);
                float y = centerPos.y + radius * Mathf.Sin(initAngle * i * Mathf.Deg2Rad);
                listTextsPos.Add(new Vector2(x, y));
                go.transform.AttachTo(transform);
                BindText(go.GetComponent<Text>(), TextManager.GetUIString(strs[i]));
                listTexts.Add(go.GetComponent<RectTransform>());
            }
        }
    }
    /// <summary>
    /// 发送命令
    /// </summary>
    private void SendMessage() {
        // Rejects -1 and any index with no text item, such as 1 when only one option was created.
        if (curSelectIndex > -1 && curSelectIndex < listTexts.Count) {
            mCallBack(curSelectIndex);
        }
    }

    /// <summary>
    /// 显示文字选项
    /// </summary>
    private void ShowText() {
        if (listTexts.Count <= 0 || listTexts == null || listTextsPos == null) {
            return;
        }

        // GenerateText adds items and positions together, so a count mismatch means the lists are
        // out of step and nothing is shown.
        if (listTexts.Count != listTextsPos.Count) {
            return;
        }

        for (int i = 0; i < listTexts.Count; ++i) {
            listTexts[i].gameObject.SetActive(true);
            // Each item tweens over 0.3 seconds from where HideText left it toward its slot on the
            // circle.
            listTexts[i].DOAnchorPos(listTextsPos[i], 0.3f);
        }
    }

    /// <summary>
    /// 隐藏文字选项
    /// </summary>
    private void HideText() {
        if (listTexts.Count <= 0 || listTexts == null) {
            return;
        }

        for (int i = 0; i < listTexts.Count; ++i) {
            // Stops any running tween first so it cannot move the item away from centerPos after
            // the reset below.
            listTexts[i].DOKill();
            listTexts[i].gameObject.SetActive(false);
            listTexts[i].anchoredPosition = centerPos;
        }
    }

    /// <summary>
    /// 计算整体中心位置
    /// </summary>
    private void CalculateCenterPos() {
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        // Only a bottom-centre pivot is handled: anchoredPosition (0, 20) with height 100 gives
        // centerPos (0, 70), the middle of the rect; any other pivot leaves centerPos unchanged.
        if (rect.pivot == DownPivot) {
            centerPos = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + rect.sizeDelta.y / 2);
        }
    }
    /// <summary>
    /// 计算角度  from to
    /// </summary>
    private float Angle360(Vector3 from, Vector3 to, ref int index) {
        float fStart = 0;
        // For a drag in the screen plane against an unrotated right axis, z is negative when the
        // drag points upward, so fStart becomes the counterclockwise angle from the right axis, 0
        // to 360.
        Vector3 cross_pro = Vector3.Cross(from, to);
        if (cross_pro.z < 0) {
            fStart = Vector3.Angle(from, to);
        }else {
            fStart = 360 - Vector3.Angle(from, to);
        }
        //归为90
        float angle = 90f;
        int i = 0;
        // With COUNT 2 this checks only i = 0, the sector above 90 up to 270: a drag straight left
        // gives 180, index 1 and a return of 270; a drag straight up gives 90, which falls
        // outside, so index 0 and 90.
        for (; i < COUNT - 1; ++i) {
            if (fStart > angle * (1 + 2 * i) && fStart <= angle * (3 + 2 * i)) {
                fStart = angle * 2 * (i + 1);
                index = i + 1;
                break;
            }
        }
        // Reached only when no sector matched, because a break leaves i below COUNT - 1.
        if(i == COUNT - 1) {
            fStart = 0;
            index = 0;
        }
        return fStart + angle;
    }
}
