/*
 * Drives one collapsible tag row in the map list. Tapping a row shrinks the previously selected
 * row to height 50, expands this one and reports its type through the static SelectTagCallBack.
 * The static curSelectTag is shared by every row and tracks the single selected row.
 */
using UnityEngine;
using UnityEngine.UI;
using Talritec.UI;
using DG.Tweening;
using System;

public class TypeTagInfo : MonoBehaviour
{
    Button tabBtn;
    Text btnName;
    GameObject upArrow;
    GameObject downArrow;
    public static TypeTagInfo curSelectTag;
    public int type;
    public static Action<int> SelectTagCallBack;
    public void OnInit()
    {
        tabBtn = gameObject.FindChild<Button>("TabBtn");
        btnName = gameObject.FindChild<Text>("TabBtn/name");
        upArrow = gameObject.FindChild("TabBtn/Icon1");
        downArrow= gameObject.FindChild("TabBtn/Icon2");
        // Clearing listeners first keeps a repeated OnInit from adding a second handler.
        tabBtn.onClick.RemoveAllListeners();
        tabBtn.onClick.AddListener(() =>
        {
            ShowCurTypeTag();
        });
        LayoutElement _size = transform.GetComponent<LayoutElement>();
        _size.preferredHeight = 50;
    }

    public void OnOpen(params object[] args)
    {
        if (args != null)
        {
            type = (int)args[0];
            btnName.text = MapConfigManager.GetTagNameByTypeAndSceneID(GameSceneManager.sceneID, type);
            // A row of type 1 selects itself when opened.
            if (type==1)
            {
               ShowCurTypeTag();
            }
        }
    }
    void ShowCurTypeTag()
    {
        if (curSelectTag==null)
        {
            curSelectTag = this;
        }
        else
        {
            // Tapping the row that is already selected does nothing.
            if (curSelectTag==this)
            {
                return;
            }
            //收缩原来点击父节点的高度
            LayoutElement size = curSelectTag.transform.GetComponent<LayoutElement>();
            size.DOPreferredSize(new Vector2(size.preferredWidth, 50), 0.2f);
            curSelectTag.upArrow.SetActive(true);
            curSelectTag.downArrow.SetActive(false);
            curSelectTag = this;
        }
        upArrow.SetActive(false);
        downArrow.SetActive(true);
        if (SelectTagCallBack!=null)
        {
            SelectTagCallBack(type);
        }
        // The height is read after SelectTagCallBack runs: 50 plus 50 per MapPanel specialInfoList
        // entry, capped at 400, so 3 entries give 200 and 10 entries give 400.
        LayoutElement lr = curSelectTag.transform.GetComponent<LayoutElement>();
        //根据子节点信息数量确定tagInfo height
        int n = Mathf.Clamp(50 + UIManager.GetPanelScript<MapPanel>().specialInfoList.Count * 50, 0, 400);
        lr.DOPreferredSize(new Vector2(lr.preferredWidth, n), 0.2f);

        //取消选中敌人选中角色
        SpecialPointInfo.curSelectPoint = null;
    }
    public void OnClose()
    {
        ObjectManager.mRole.AddCGameObjCallBack = null;
        ObjectManager.mRole.RemoveCGameObjCallBack = null;
    }
}
