using UnityEngine;
using System;

/// <summary>
/// 系统提示面板类型
/// </summary>
public class PromptType : IDisposable, IObject
{
    public delegate void CallFunction(PromptType data = null);

    public enum Style
    {
        OK,  //确定面板
        CANCEL_OK, //确定-取消面板
        InputNone, // 无输入
        InputInt, // 正整数有效
        InputFloat, // 小数有效
        InputAlphanumeric, // 数字+字幕
        SUCCESS,
        FAILED,
        NONE,               //不显示，请求中
        BATTLEABILITY,		//战力提升面板
    }

    public enum LimitTimeType
    {
        Sure = 1,
        Cancel = 2
    }

    public int layer = 0;

    public string title = "";
    public string content = "";//内容

    public int countDownTime = 0;//显示时间

    public int maxValue = 0; //输入最大值
    public int minValue = 0; //输入最小值
    public int steps = 0; //输入加减步长

    public CallFunction callback_ok = null;
    public CallFunction callback_cancel = null;

    public Style style = Style.NONE;


    public object okParam;
    public object cancelParam;
    public object inputParam;

    public string sureText;
    public string cancelText;

    public bool bSpaceCancel;

    public LimitTimeType limitTimeType;             //倒计时类型
    /// <summary>
    /// Seconds are counted by TimerManager. A value of zero or less leaves the countdown off.
    /// </summary>
    public int limitTimeToClose = 0;                //倒计时到结束时间，<=0 时不调用回调（默认）
    public Action limitTimeCallBack;                //倒计时 时间到的回调

    public PromptType()
    {
        Reset();
    }

    public bool top
    {
        set
        {
            // True gives layer 5 and false gives layer 3. The setter has no getter.
            if (value)
                layer = 5;
            else
                layer = 3;
        }
    }

    public void Dispose()
    {
        // Returns this instance to the pool for reuse by ShowMsgBox. The object must not be used
        // after this call. Its fields are cleared first, so the next prompt starts fresh.
        Reset();
        PoolManagerUtils.PushObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType, this);
    }

    public void Reset()
    {
        top = true;
        title = string.Empty;
        content = string.Empty;
        style = Style.NONE;
        callback_ok = null;
        callback_cancel = null;
        okParam = null;
        cancelParam = null;
        inputParam = null;
        countDownTime = 0;
        maxValue = 0;
        minValue = 0;
        steps = 0;
        sureText = null;
        cancelText = null;
        bSpaceCancel = false;
        limitTimeType = default(LimitTimeType);
        limitTimeToClose = 0;
        limitTimeCallBack = null;
    }
}
