/*
 * Holds one function button's type, button, label and timer text.
 */
using GameClient;
using System;
using UnityEngine.UI;

public class FunBtnData
{
    public PlayerMainPanel.FunBtnDefine type;
    public Button btn;
    public Text text;
    public string strTimer = String.Empty;
}
