/*
 * Floating damage text: a label whose text and anchored position come from the open arguments.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 飘血条目
/// </summary>
public class HurtInfoItem : SubPanelLogic
{
    #region Private Member
    private Text content;
    #endregion

    #region Public Member
    public RectTransform trans;
    public MyCurve curve;
    #endregion

    protected override void OnInit()
    {
        content = gameObject.GetComponent<Text>();
        trans = gameObject.GetComponent<RectTransform>();
        curve = gameObject.GetComponent<MyCurve>();
    }

    protected override void OnOpen(params object[] args)
    {
        if (args != null)
        {
            // args[0] is the text, and args[1] is a Vector3 whose z is dropped when it is assigned
            // to the 2D anchored position.
            content.text = (string)args[0];
            trans.anchoredPosition = (Vector3)args[1];
        }
        Show();
    }

}
