/*
 * Drives one clickable special-point entry on the big map panel. OnOpen fills its labels and
 * target from a SpecialPoint, and OnInit wires the button. The static curSelectPoint is shared by
 * every entry, so only one shows its selection at a time. In normal mode the first click selects a
 * point and shows its name, and a second click on it plans a route there.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpecialPointInfo : MonoBehaviour {
    private Button findRoadBtn;
    private GameObject selectObj;
    private Text nameOff;
    private Text nameOn;
    private Vector3 targetPos;

    public static SpecialPointInfo curSelectPoint;
    public SpecialPoint specialPoint;
    public void OnInit()
    {
        MapPanel map = UIManager.GetPanelScript<MapPanel>();
        findRoadBtn = gameObject.FindChild<Button>("BtnEnter");
        selectObj = gameObject.FindChild("BtnEnter/Select");
        nameOff = gameObject.FindChild<Text>("BtnEnter/nameOff");
        nameOn = gameObject.FindChild<Text>("BtnEnter/Select/nameOn");
        findRoadBtn.onClick.RemoveAllListeners();
        findRoadBtn.onClick.AddListener(() =>
        {
            // Tag type 4 selects at once, opens ThirdRolePanel with the point's name and hides the
            // map panel instead of routing.
            if(TypeTagInfo.curSelectTag.type==4)
            {
                if(curSelectPoint != this)
                {
                    if(curSelectPoint != null)
                    {
                        curSelectPoint.selectObj.SetActive(false);
                    }
                    curSelectPoint = this;
                }
                curSelectPoint.selectObj.SetActive(true);
                ThirdRolePanel.Show(curSelectPoint.nameOn.text);
                UIManager.HidePanel(UIManager.GetPanelScript<MapPanel>());
            }
            else
            {
                if (curSelectPoint == null)
                {
                    curSelectPoint = this;
                    selectObj.SetActive(true);
                    map.ShowNpcPointName(specialPoint);
                }
                else
                {
                    if (curSelectPoint == this)
                    {
                        // Second click on the already selected point routes to the position stored
                        // by OnOpen.
                        map.mBigmapController.CreateRoute(curSelectPoint.targetPos, true);
                    }
                    else
                    {
                        curSelectPoint.selectObj.SetActive(false);
                        curSelectPoint = this;
                        selectObj.SetActive(true);
                        map.ShowNpcPointName(specialPoint);
                    }
                }
            }
        });
    }

    public void OnOpen(params object[] args)
    {
        if(args!=null)
        {
            specialPoint = args[0] as SpecialPoint;
            targetPos = new Vector3(specialPoint.PosX, specialPoint.PosY, specialPoint.PosZ);
            // Type 3 points also show a level: MonsterLevel times UIHelp.UIShowLevelTimes,
            // formatted into the level string.
            if(specialPoint.Type==3)
            {
                nameOff.text = TextManager.GetNameString(specialPoint.REM2) + "(" + string.Format(TextManager.GetUIString("BossPanel_BossItem_Level"), specialPoint.MonsterLevel * UIHelp.UIShowLevelTimes) + ")";
            }
            else
            {
                nameOff.text = TextManager.GetNameString(specialPoint.REM2);
            }
            nameOn.text = nameOff.text;
        }
        
    }
}
