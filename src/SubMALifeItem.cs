/*
 * Shows one pooled row for an MAMemberInfoItem: head sprite, level, job icon and name. It must be
 * opened with exactly one argument. Clicking it hands its data to subMaLifePanel.SelectLeftItem;
 * the owner sets that public field, and SetSelected toggles the highlight. Closing returns the
 * object to the Prefab_SocialMALifeItem pool.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using LoginProtocol;


public class SubMALifeItem : SubPanelLogic
{
    private GameObject selectGo;
    private UGUISprite imageHead;
    private Text textLevel;
    private Transform jobGo;
    private Text textName;

    public SubMALifePanel subMaLifePanel;
    private MAMemberInfoItem data;

    protected override void OnInit()
    {
        base.OnInit();
        selectGo = FindChild(gameObject, "SelectedBg");
        imageHead = FindChild<UGUISprite>(gameObject, "HeadIcon/headBg/icon");
        textLevel = FindChild<Text>(gameObject, "HeadIcon/headBg/Level");
        jobGo = FindChild<Transform>(gameObject, "Name/Job");
        textName = FindChild<Text>(gameObject, "Name/Name");

        BindButton(gameObject.GetComponent<Button>(), delegate
        {
            // Without an owner assigned, the click does nothing.
            if (subMaLifePanel != null)
                subMaLifePanel.SelectLeftItem(data);
        }, ButtonAniType.shake, true, 0, 118);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (!isOpened)
        {
            Init();
        }

        // Any other argument count logs and hides the row; an argument of another type makes data
        // null.
        if (args.Length != 1)
        {
            LogSystem.Log("SubMALifeItem OpenParam Error");
            Hide();
        }
        else
        {
            data = args[0] as MAMemberInfoItem;
            RefreshUI();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMALifeItem, gameObject);
    }

    //更新UI
    private void RefreshUI()
    {
        //头像
        var headSprite = UtilTools.GetSpriteName(data.job, data.sex);
        // If no sprite name is found, the previous sprite stays.
        if (!string.IsNullOrEmpty(headSprite)) imageHead.spriteName = headSprite;

        //等级
        UIHelp.ShowOtherLevel(textLevel, data.lv, false, string.Empty);

        //职业
        jobGo.GetChild(0).gameObject.SetActive(data.job == 2);
        // Jobs 2, 1 and 3 light children 0, 1 and 2; any other job hides all three icons.
        jobGo.GetChild(1).gameObject.SetActive(data.job == 1);
        jobGo.GetChild(2).gameObject.SetActive(data.job == 3);

        //名字
        BindText(textName, data.name);
    }

    //在主界面左侧选中时扣动SubItem的回调
    public void SetSelected(bool b)
    {
        selectGo.SetActive(b);
    }
}
