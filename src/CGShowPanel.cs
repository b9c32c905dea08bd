using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen caption shown over a cutscene or at a scene's first entry. Opened with
/// (type, text key); the type picks the caption style group "Type{type}", whose "Text" shows the
/// UI string of the key. The callers hide it again (timer or cutscene event).
/// </summary>
public class CGShowPanel : PanelLogic
{
    private const int TypeCount = 3;

    public CGShowPanel() : base("CGShowPanel")
    {
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        Show(showParams);
    }

    protected override void OnRefresh(object[] showParams)
    {
        base.OnRefresh(showParams);
        Show(showParams);
    }

    private void Show(object[] showParams)
    {
        int type = showParams != null && showParams.Length > 0 && showParams[0] is int ? (int)showParams[0] : 1;
        string key = showParams != null && showParams.Length > 1 ? showParams[1] as string : null;
        for (int i = 1; i <= TypeCount; i++)
        {
            GameObject group = gameObject.FindChild("Type" + i);
            if (group != null)
                group.SetActive(i == type);
        }
        Text text = gameObject.FindChild<Text>("Type" + type + "/Text");
        if (text != null)
            text.text = string.IsNullOrEmpty(key) ? string.Empty : TextManager.GetUIString(key);
    }
}
