/*
 * Links UI buttons to a virtual key controller, and provides a tip dialog with confirm, cancel and
 * month card purchase options. CustomKeyBinding finds the controller in Awake, announces itself to
 * it in Start and forwards clicks as key presses through SendMessage. CardsTipPanel is opened by
 * ShowMsgBox with seven values. Its confirm and cancel buttons call the supplied callbacks with
 * their arguments before hiding, the buy button opens the month card panel, and a silver listener
 * keeps the owned amount label current.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
[AddComponentMenu("NGUI/Interaction/Key Binding")]
public class CustomKeyBinding : MonoBehaviour
{
    public enum Action
    {
        PressAndClick,
        Select,
    }

    public Action action = Action.PressAndClick;
    public CustomKeyCode keyCode = CustomKeyCode.None;
    /// <summary>
    /// Looked up by the type name string "VirtualKeyControl" on the object named "GameControl"; it
    /// stays null when either is missing, and both messages below are then skipped.
    /// </summary>
    private Component VirtualKeycontrol;

    void Awake()
    {
        GameObject control = GameObject.Find("GameControl");
        if (control != null)
        {
            VirtualKeycontrol = control.GetComponent("VirtualKeyControl");
        }
    }

    /// <summary>
    /// Awake has already run by now, so the controller lookup is done; the controller receives this
    /// binding through an OnKeyBinding message.
    /// </summary>
    void Start()
    {
        if (VirtualKeycontrol != null)
        {
            VirtualKeycontrol.gameObject.SendMessage("OnKeyBinding", this);
        }
    }

    /// <summary>
    /// Only PressAndClick forwards the click, as an OnKeyDown message carrying keyCode; Select is
    /// not acted on here.
    /// </summary>
    void OnClick()
    {
        if (action == Action.PressAndClick && VirtualKeycontrol != null)
            VirtualKeycontrol.gameObject.SendMessage("OnKeyDown", keyCode);
    }
}
public class CardsTipPanel : PanelLogic
{
    private UnityEngine.UI.Text lblCostMoney;
    private UnityEngine.UI.Button btnClosed;
    private UnityEngine.UI.Button btnCancel;
    private UnityEngine.UI.Button btnSure;
    private UnityEngine.UI.Button btnBuy;
    private UnityEngine.UI.Text lblOwnMoney;
    private UnityEngine.UI.Text lblTip;
    private UnityEngine.UI.Text llbTitle;

    public CardsTipPanel() 
        : base("CardsTipPanel")
	{}

    protected override void OnInit()
    {
        lblCostMoney = gameObject.FindChild<UnityEngine.UI.Text>("AllPanel/Content/BG/labMoney");
        btnClosed = gameObject.FindChild<UnityEngine.UI.Button>("MaskImg");
        btnCancel = gameObject.FindChild<UnityEngine.UI.Button>("AllPanel/BtnClose");
        btnSure = gameObject.FindChild<UnityEngine.UI.Button>("BtnSweep");
        btnBuy = gameObject.FindChild<UnityEngine.UI.Button>("BtnBuy");
        lblOwnMoney = gameObject.FindChild<UnityEngine.UI.Text>("AllPanel/Content/BG/OwnMoney/Own");
        lblTip = gameObject.FindChild<UnityEngine.UI.Text>("AllPanel/Content/BG/Tip");
        llbTitle = gameObject.FindChild<UnityEngine.UI.Text>("AllPanel/Title");

        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnSilverCallback, true);
        // Tapping the mask closes the dialog without running either callback.
        BindButton(btnClosed, HideSelf, UIBase.ButtonAniType.shake, true);
        BindPropManager.BindProp(ObjectManager.mRole, "ForeverCardState", OnForeverCallBack, true);
    }

    protected override void OnOpen(params object[] showParams)
    {
        // The full ShowMsgBox layout is required: title, cost text, tip, ok callback, ok argument,
        // cancel callback, cancel argument. A shorter array closes the dialog straight away.
        if (showParams.Length < 7)
        {
            HideSelf();
            return;
        }
        llbTitle.text = (string)showParams[0];
        lblCostMoney.text = (string)showParams[1];
        lblTip.text  = (string)showParams[2];

        BindButton(btnSure, () =>
        {
            // A non-null callback must be an Action<object>: for any other type the as cast yields
            // null and the call then throws.
            if (showParams[3] != null)
                (showParams[3] as System.Action<object>)(showParams[4]);
            HideSelf();
        });

        BindButton(btnBuy, new UnityEngine.Events.UnityAction(delegate()
        {
            UIManager.CreatePanel<MonthCardPanel>();
            
            HideSelf();
        }));

        BindButton(btnCancel, () =>
        {
            if (showParams[5] != null)
                (showParams[5] as System.Action<object>)(showParams[6]);
            HideSelf();
        });
    }

    protected override void OnClose(bool pushSelf)
    {
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnSilverCallback);
        BindPropManager.UnBindProp(ObjectManager.mRole, "ForeverCardState", OnForeverCallBack);
    }

    private void OnSilverCallback(long value)
    {
        lblOwnMoney.text = value.ToString();
    }

    private void OnForeverCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        int nCardState = 0;
        bool bCardState = sceneObj.QueryPropInt("ForeverCardState", ref nCardState) && nCardState > 0;
    }

    /// <summary>
    /// Packs the arguments in the order OnOpen reads them by index, so the two must change
    /// together.
    /// </summary>
    public static void ShowMsgBox(string strTitle, string strContent1,string strContent2,System.Action<object> funOk = null, object argsOk = null, System.Action<object> funCancel = null, object argsCancel = null)
    {
        System.Object[] objectsStr = new System.Object[] { strTitle, strContent1,strContent2, funOk, argsOk, funCancel, argsCancel };
        UIManager.CreatePanel<CardsTipPanel>(true, objectsStr);
    }
} 
