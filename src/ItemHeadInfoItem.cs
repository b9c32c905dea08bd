/*
 * A name label that follows a world object: OnOpen records the target, the text and the
 * visibility, and UpdateUI moves the label to that object's place on the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemHeadInfoItem : SubPanelLogic
{
    #region Private Member
    private Transform obj;
    private Text nameText;
    private RectTransform trans;
    #endregion

    #region Public Member
    #endregion

    protected override void OnInit()
    {
        trans = gameObject.GetComponent<RectTransform>();
        nameText = gameObject.FindChild<Text>("Text");
    }

    protected override void OnOpen(params object[] args)
    {
        if (args != null)
        {
            obj = args[0] as Transform;
            nameText.text = (string)args[1];
            bool bShow = (bool)args[2];
            if (!bShow)
            {
                Hide();
            }
        }
    }
    public void UpdateUI(Camera mainCamera, Canvas canvas)
    {
        if (nameText != null)
        {
            // The position is recomputed on each call from the target raised 1.2 units on y, so
            // callers drive it with their own camera and canvas.
            trans.anchoredPosition = PlayerHeadInfoItem.GetCGameObjPosOnCanvas(obj, mainCamera, canvas, new Vector3(0, 1.200f, 0));
        }
    }
}
