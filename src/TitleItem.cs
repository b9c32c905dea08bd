/*
 * Shows one entry in a title list: the title's icon, a marker for locked or worn, and a click that
 * is forwarded to the owning TitlePanel. OnInit caches the child objects once, and OnOpen takes a
 * TitleStruct and passes it to SetInfo, which can be called again to refresh the entry. The state
 * comes from the role's current title and its title records. The button is bound only when tp is
 * already set.
 */
using GameFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 单个头衔对象
/// </summary>
public class TitleItem : SubPanelLogic
{
    private UGUISprite titleImg;
    private GameObject lockState;                  //锁定状态
    private GameObject dressedState;               //装备状态
    private Button btn;                      //装备按钮 

    public TitlePanel tp;              //所有头衔面板

    public TitleState state;           //头衔状态
    public TitleStruct titleInfo;      //头衔信息

    /// <summary>
    /// 头衔状态
    /// </summary>
    public enum TitleState
    {
        Lock = 1,// 已锁定
        UnLock = 2,// 已解锁
        Dressed = 3,// 已佩戴
    }

    protected override void OnInit()
    {
        base.OnInit();
        // Uses the first UGUISprite found among the children as the title image.
        titleImg = gameObject.GetComponentInChildren<UGUISprite>();
        lockState = gameObject.FindChild("State/Lock");
        dressedState = gameObject.FindChild("State/Dressed");
        btn = gameObject.GetComponent<Button>();
    }
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Opening with no arguments keeps the previous titleInfo and skips SetInfo.
        if (args.Length > 0)
        {
            titleInfo = (TitleStruct)args[0];
            SetInfo(titleInfo);
        }
    }

    //设置头衔项的状态
    public void SetInfo(TitleStruct info)
    {
        //设置头衔的图片
        if (titleImg != null)
        {
            titleImg.spriteName = info.TitleIcon;
        }
        // Wearing takes precedence: a title that is both current and recorded counts as Dressed.
        if (info.ID == ObjectManager.mRole.curTitle)
        {
            this.state = TitleState.Dressed;
        }
        else if (ObjectManager.mRole.titleRecordData.GetAllData().ContainsKey(info.ID))
        {
            this.state = TitleState.UnLock;
        }
        else
        {
            this.state = TitleState.Lock;
        }

        //设置头衔的装备状态
        if (lockState != null && dressedState != null)
        {
            // Each state shows at most one of the two markers; an unlocked title shows neither.
            switch (state)
            {
                case TitleState.Lock:
                    lockState.SetActive(true);
                    dressedState.SetActive(false);
                    break;
                case TitleState.UnLock:
                    lockState.SetActive(false);
                    dressedState.SetActive(false);
                    break;
                case TitleState.Dressed:
                    lockState.SetActive(false);
                    dressedState.SetActive(true);
                    break;
                default:
                    lockState.SetActive(false);
                    dressedState.SetActive(false);
                    break;
            }
        }
       
        //设置佩戴按钮的监听
        if (btn != null && tp != null)
        {
            // tp must be assigned before SetInfo runs, otherwise no click handler is bound here.
            // The handler passes this item, so the panel can read its state and titleInfo.
            BindButton(btn, () =>
            {
                tp.OnClickTitle(this);
            });
        }
        
    }


}
