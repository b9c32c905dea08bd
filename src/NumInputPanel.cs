/*
 * UIManager opens the panel with the min, max, callback and live flag as show parameters. OnOpen
 * and OnRefresh both hand these to Setup, so showing the panel again while it is open starts a
 * fresh entry. The digit and delete keys edit curNum and then go through Changed, which redraws
 * the number and may report it. Ok raises the number to min, hides the panel and then calls back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Number keypad for quantities. <see cref="ShowInputPanel"/> opens it with the allowed range
/// (max below 0 = no upper limit) and the callback that receives the number: on every key when
/// live, otherwise only on confirm. Typed values above max are held at max; on confirm the value
/// is raised to min.
/// </summary>
public class NumInputPanel : PanelLogic
{
    private Text numText;

    private int minNum;
    private int maxNum;
    private Action<int> onInput;
    private bool liveUpdate;
    /// <summary>
    /// Long, so that curNum * 10 + digit cannot overflow before the int.MaxValue cap: with no max,
    /// 999999999 followed by 9 gives 9999999999, which is held at 2147483647.
    /// </summary>
    private long curNum;
    /// <summary>
    /// While true, the next digit replaces the shown value instead of being appended: with min 1
    /// shown, pressing 5 gives 5, not 15.
    /// </summary>
    private bool fresh;

    public NumInputPanel() : base("NumInputPanel")
    {
    }

    public static void ShowInputPanel(int min, int max, Action<int> callback, bool live = true)
    {
        UIManager.CreatePanel<NumInputPanel>(true, min, max, callback, live);
    }

    protected override void OnInit()
    {
        base.OnInit();
        numText = gameObject.FindChild<Text>("BG/Num");
        for (int i = 0; i <= 9; i++)
        {
            // Copied because every lambda shares the same for variable; without the copy, every
            // key would send 10.
            int digit = i;
            BindButton(gameObject.FindChild<Button>("BG/Key" + i), () => OnClickDigit(digit), ButtonAniType.none);
        }
        BindButton(gameObject.FindChild<Button>("BG/KeyDel"), OnClickDelete, ButtonAniType.none);
        BindButton(gameObject.FindChild<Button>("BG/KeyOk"), OnClickOk);
        BindButton(gameObject.FindChild<Button>("CloseBtn"), HideSelf);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        Setup(showParams);
    }

    protected override void OnRefresh(object[] showParams)
    {
        base.OnRefresh(showParams);
        Setup(showParams);
    }

    private void Setup(object[] showParams)
    {
        minNum = showParams.Length > 0 ? (int)showParams[0] : 0;
        maxNum = showParams.Length > 1 ? (int)showParams[1] : -1;
        onInput = showParams.Length > 2 ? showParams[2] as Action<int> : null;
        liveUpdate = showParams.Length <= 3 || (bool)showParams[3];
        curNum = minNum;
        fresh = true;
        ShowNum();
    }

    private void OnClickDigit(int digit)
    {
        curNum = fresh ? digit : curNum * 10 + digit;
        fresh = false;
        // Example with max 50: pressing 4 then 7 gives 47, then 3 gives 473, which is held at 50.
        if (maxNum >= 0 && curNum > maxNum)
            curNum = maxNum;
        if (curNum > int.MaxValue)
            curNum = int.MaxValue;
        Changed();
    }

    private void OnClickDelete()
    {
        curNum /= 10;
        fresh = false;
        Changed();
    }

    private void OnClickOk()
    {
        if (curNum < minNum)
            curNum = minNum;
        ShowNum();
        Action<int> callback = onInput;
        HideSelf();
        if (callback != null)
            callback((int)curNum);
    }

    private void Changed()
    {
        ShowNum();
        // Values below min are not reported live; after Ok they are raised to min before the
        // callback runs.
        if (liveUpdate && onInput != null && curNum >= minNum)
            onInput((int)curNum);
    }

    private void ShowNum()
    {
        if (numText != null)
            numText.text = curNum.ToString();
    }
}
