/*
 * Tooltip for one aura. It opens with an id and a Vector2 position. When the id exists in the aura
 * config data, the panel moves to that position and shows the aura's name and description.
 * Clicking the panel's own button hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.GameData;
using Galletro.Client.Core.Util;

public class SubGloryAuraTipPanel : SubPanelLogic
{

    private Text textName;
    private Text textContent;

    protected override void OnInit()
    {
        base.OnInit();
        textName = gameObject.FindChild<Text>("Root/Name");
        textContent = gameObject.FindChild<Text>("Root/TextContent");

        BindButton(gameObject.GetComponent<Button>(), () => { Hide(); });
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Arguments must be an id and a position. Any other count logs an error and hides the
        // panel.
        if (args.Length == 2)
        {
            string id = args[0].ToString();
            // args[1] must be a boxed Vector2, because unboxing any other type throws
            // InvalidCastException. The conversion to Vector3 sets z to 0.
            Vector3 position = (Vector2)args[1];
            // An empty or unknown id returns without hiding, leaving the previous position and
            // text in place.
            if (!string.IsNullOrEmpty(id) && TemplateManager.GetTemplateData<GloryAuraConfigData>().HasTemplate(id))
            {
                GloryAuraConfigTpl tmpl = TemplateManager.GetTemplateData<GloryAuraConfigData>().GetGloryAura(id);
                gameObject.transform.position = position;
                UpdateInfos(tmpl);
            }
        }
        else
        {
            LogSystem.Log("SubGloryAuraTipPanel OpenParam Error");
            Hide();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    private void UpdateInfos(GloryAuraConfigTpl data)
    {
        BindText(textName, data.Name);
        BindText(textContent, data.Desc);
    } 
}
