/*
 * Sworn-row widget with two states. A true args[0] in OnOpen shows the active part, with its
 * head-icon and find-helper buttons; false shows the empty slot, whose click opens
 * RequestSwornPanel. OnInit binds the buttons once and sets the slot's tip text.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic;
/// <summary>
/// 结义item脚本
/// </summary>
public class SwornItem : SubPanelLogic
{
    private GameObject activeGo;
    private GameObject unActiveGo;
    private Text textTips;//提示文本框
    private Button btnHelper;//寻求帮助
    private Button btnHead;//头像按钮
    protected override void OnInit()
    {
        base.OnInit();

        activeGo = this.FindChild(gameObject, "ActiveGo");
        unActiveGo = this.FindChild(gameObject, "UnActiveGo");
        textTips = this.FindChild<Text>(unActiveGo, "Desc/Text");

        btnHead = this.FindChild<Button>(activeGo, "HeadIcon");
        btnHelper = this.FindChild<Button>(activeGo, "FindHelper");

        BindButton(btnHead, OnClickHeadIcon);
        BindButton(btnHelper, OnClickHelperBtn);
        BindText(textTips, TextManager.GetUIString("FriendPanel_SelectFriendSworn"));
        BindButton(unActiveGo.GetComponent<Button>(), OnClickBgBtn, UIBase.ButtonAniType.none);
    }
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // args[0] must be a boxed bool, or the cast throws.
        var isActive = (bool)args[0];
        if (isActive)
        {
            activeGo.gameObject.SetActive(true);
            unActiveGo.gameObject.SetActive(false);
        }
        else
        {
            activeGo.gameObject.SetActive(false);
            unActiveGo.gameObject.SetActive(true);
        }
    }

    private void OnClickHelperBtn()
    {
        SystemPrompt.ShowMsgBox(string.Empty, string.Empty);
    }

    private void OnClickHeadIcon()
    {
        // The head icon shows the sworn help title and content.
        SystemPrompt.ShowMsgBox(TextManager.GetString("SwornPanel_Helper"), TextManager.GetString("SwornPanel_HelperContent"));
    }
    private void OnClickBgBtn()
    {
        UIManager.CreatePanel<RequestSwornPanel>(true, new object[0]);
    }
}
