/*
 * Shows a title and two glory aura entries side by side, each with name, description and icon.
 * OnOpen takes two GloryAuraConfigTpl values; any other count is only logged, so the labels keep
 * what they showed before.
 */
using UnityEngine;
using UnityEngine.UI;

public class GloryAuraInfoItem : SubPanelLogic
{
    private Text textTitle;

    private Text textName1;
    private Text textContent1;
    private Image imageIcon1;

    private Text textName2;
    private Text textContent2;
    private Image imageIcon2;

    #region 系统函数

    protected override void OnInit()
    {
        base.OnInit();

        textTitle = gameObject.FindChild<Text>("Title");
        textName1 = gameObject.FindChild<Text>("GloryAuraItem1/Name");
        textContent1 = gameObject.FindChild<Text>("GloryAuraItem1/Content");
        imageIcon1 = gameObject.FindChild<Image>("GloryAuraItem1/Icon");

        textName2 = gameObject.FindChild<Text>("GloryAuraItem2/Name");
        textContent2 = gameObject.FindChild<Text>("GloryAuraItem2/Content");
        imageIcon2 = gameObject.FindChild<Image>("GloryAuraItem2/Icon");
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (args.Length == 2)
        {
            UpdateInfos((GloryAuraConfigTpl)args[0], (GloryAuraConfigTpl)args[1]);
        }
        else
        {
            LogSystem.Log("GloryAuraInfoItem OpenParam Error");
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    #endregion

    #region 私有函数

    private void UpdateInfos(GloryAuraConfigTpl tpl1, GloryAuraConfigTpl tpl2)
    {
        // The title is formatted with the first template's level only.
        BindText(textTitle, string.Format(TextManager.GetUIString("GuildFightGloryAuraInfoItemTitle"), tpl1.Lv));

        // Names are bound as stored, while descriptions go through TextManager.GetString.
        BindText(textName1, tpl1.Name);
        BindText(textContent1, TextManager.GetString(tpl1.Desc));
        BindImage(imageIcon1, tpl1.Path);

        BindText(textName2, tpl2.Name);
        BindText(textContent2, TextManager.GetString(tpl2.Desc));
        BindImage(imageIcon2, tpl2.Path);
    }

    #endregion
}
