/*
 * Modal number input. ShowIntInput creates the panel if needed and passes eight arguments through
 * CallShow to Init. Init sets the texts, the content type, the character limit and the field
 * width, and binds sure and cancel. Both buttons hide the panel and then give their callback the
 * field's text parsed as an int. When a minimum or maximum is given, the field starts at the
 * minimum and each end of editing clamps the value into range.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class SystemInputPrompt : PanelLogic
{
    public Action<string> Call1 = null;         //默认

    Text txtTitle;
    Text txtContent;

    Button btnSure;
    Button btnCancel;

    InputField input;

    /// <summary>
    /// Range used by onInputEndInt. It is only set when Init receives a bound other than the int
    /// extremes.
    /// </summary>
    int min = int.MinValue;
    int max = int.MaxValue;
    public SystemInputPrompt()
        : base("SystemInputPrompt")
    {
    }

    protected override void OnInit()
    {
        txtTitle = GetText("title");
        txtContent = GetText("content");

        btnSure = GetButton("sure");
        btnCancel = GetButton("cancel");

        input = gameObject.FindChild<InputField>("Root/Input");
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }

    protected override void OnOpen(object[] showParams)
    {
    }

    /// <summary>
    /// 显示int输入界面，支持间值判断
    /// </summary>
    /// <param name="LimiteNum">最大输入字符数</param>
    /// <param name="minNum">限制最小数</param>
    /// <param name="maxNum">限制最大数</param>
    public static void ShowIntInput(string title, string content, int LimiteNum = 9, Action<int> okCallback = null, Action<int> cancelCallback = null, int minNum = int.MinValue, int maxNum = int.MaxValue)
    {
        if (!UIManager.HasPanel<SystemInputPrompt>())
        {
            UIManager.CreatePanel<SystemInputPrompt>(true);
        }

        // The argument order must match Init's parameters, because CallShow casts them by
        // position.
        UIManager.CallPanelFunc<SystemInputPrompt>(CallShow, title, content, InputField.ContentType.IntegerNumber, LimiteNum, okCallback, cancelCallback, minNum, maxNum);

    }

    static void CallShow(PanelLogic view, params object[] args)
    {
        // Any other argument count is ignored without a message.
        if (args.Length != 8)
        {
            return;
        }

        SystemInputPrompt inputer = view as SystemInputPrompt;
        
        inputer.Init((string)args[0],
            (string)args[1],
            (InputField.ContentType)((int)args[2]),
            (int)args[3],
            (Action<int>)args[4],
            (Action<int>)args[5],
            (int)args[6],
            (int)args[7]);
    }

    public void Init(string title, string content, InputField.ContentType inputType, int LimiteNum, Action<int> okCallback, Action<int> cancelCallback, int minNum, int maxNum)
    {
        txtTitle.text = title;
        txtContent.text = content;

        input.contentType = inputType;
        input.characterLimit = LimiteNum;

        input.onEndEdit.RemoveAllListeners();
        RectTransform recTrans = input.GetComponent<RectTransform>();
        // Width grows by 20 units per allowed character. For example, a limit of 9 gives 180.
        recTrans.sizeDelta = new Vector2(LimiteNum * 20, recTrans.sizeDelta.y);

        //是否有限制最大最小值 .
        input.onEndEdit.RemoveAllListeners();
        // Either bound alone turns on checking while the other keeps its int extreme. For example,
        // only maxNum 99 allows int.MinValue to 99, and the field starts at int.MinValue.
        if (minNum != int.MinValue || maxNum != int.MaxValue)//设置取值范围
        {
            min = minNum;
            max = maxNum;
            input.text = min.ToString();
            input.onEndEdit.AddListener(onInputEndInt);
        }


        // The panel is hidden before the callback runs. The value passed is whatever the field
        // holds, parsed as an int.
        BindButton(btnSure, delegate{
            UIManager.HidePanel(this);
            if (okCallback != null)
            {
               
                    okCallback(UtilTools.IntParse(input.text));
            }
        }, UIBase.ButtonAniType.shake);

        BindButton(btnCancel, delegate
        {
            UIManager.HidePanel(this);
            if (cancelCallback != null)
            {
                    cancelCallback(UtilTools.IntParse(input.text));
            }
        }, UIBase.ButtonAniType.shake);
    }

    void onInputEndInt(string str)
    {
        // Values outside the range are replaced by the nearest bound and a failure tip is shown.
        // For example, with a range of 1 to 10, an input of 25 becomes 10.
        int temp = UtilTools.IntParse(str, min);
        if (temp < min)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("SystemInputPrompt_OutLimite"), PromptType.Style.FAILED);
            temp = min;
        }
        else if (temp > max)
        {
            temp = max;
            SystemText.ShowMsgTips(TextManager.GetUIString("SystemInputPrompt_OutLimite"), PromptType.Style.FAILED);
        }
        input.text = temp.ToString();
    }
}
