/*
 * Lists help requests held by ObjectManager.mRole in a recycled vertical scroll list, one row per
 * HelperData. Rows are pooled copies of the panel's HelperItem child: OnOpen creates the pool and
 * then starts the scroll list, whose spawn and despawn callbacks pop and push pooled rows and
 * whose CallBack fills a row for a given index. Each row's button answers its request, refuse
 * clears every request, and no-tip turns the hints off. OnClose clears the list before destroying
 * the pool.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One request; type selects the row text in HelperPanel.CallBack, where 4, 5 and 6 have texts and
/// any other value leaves the text blank.
/// </summary>
public class HelperData
{
    public string name;
    public float time;
    public long uid;
    public int sceneId;
    public int type;
    public int job;
    public int sex;
    public int level;
}

public class HelperPanel : PanelLogic
{
    public List<HelperData> HelperDatas;

    LoopVerticalScrollRect  HelperListScroll;
    Button					CloseBtn;
    Button                  refuseBtn;
    Button                  noTipBtn;

    #region pool
    /// <summary>
    /// Static, so every instance shares them; both use the Prefab_HelperItem pool key that OnOpen
    /// creates and OnClose destroys.
    /// </summary>
    private static LoopScrollManager.DespawnCallBack despawnCall = (item, index) =>
    {
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_HelperItem, item.gameObject);
    };

    private static LoopScrollManager.SpawnCallBack spawnCall = () =>
    {
        return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_HelperItem);
    };

    #endregion

    public HelperPanel() : base("HelperPanel")
    { }

    protected override void OnInit()
    {
        base.OnInit();
        this.CloseBtn = gameObject.FindChild<Button>("CloseBtn");
        this.HelperListScroll = gameObject.FindChild<LoopVerticalScrollRect>("HelperModule/Root/HelperList/List");
        this.refuseBtn = gameObject.FindChild<Button>("Refuse");
        this.noTipBtn = gameObject.FindChild<Button>("NoTip");
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The pool must exist before LoopScrollManager.Start asks spawnCall for rows.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HelperItem, this.gameObject.FindChild("HelperItem"), false);

        BindButton(CloseBtn, () =>
        {
            HideSelf();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        BindButton(refuseBtn, () =>
        {
            ObjectManager.mRole.ClearAllHelperInfo();
            HideSelf();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        BindButton(noTipBtn, () =>
        {
            ObjectManager.mRole.ShowHelpTip = false;
            HideSelf();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);


        // Read once per open; count fixes the number of rows, and CallBack indexes this same list.
        this.HelperDatas = ObjectManager.mRole.GetHelperInfo();

        int count = HelperDatas.Count;

        LoopScrollManager.Clear(HelperListScroll);

        LoopScrollManager.Start(HelperListScroll
            , count
            , CallBack
            , despawnCall
            , spawnCall);
    }

    /// <summary>
    /// Called by the scroll list to fill a recycled row for request index, so the row's texts,
    /// button and level are rewritten each time.
    /// </summary>
    void CallBack(GameObject helperItem, int index, bool bRefresh)
    {
        if (helperItem != null)
        {
            helperItem.SetActive(true);
        }

        Text content = helperItem.FindChild<Text>("Content/InputArea/Text");

        string sText = string.Empty;
        int type = HelperDatas[index].type;
        int sceneId = HelperDatas[index].sceneId;
        long uid = HelperDatas[index].uid;
        string name = HelperDatas[index].name;
        int job = HelperDatas[index].job;
        int sex = HelperDatas[index].sex;
        int level = HelperDatas[index].level;

        // Types 5, 4 and 6 each choose their own text key, formatted with the requester's name and
        // the nation and scene name for sceneId.
        if (type == 5)
        {
            sText = string.Format(TextManager.GetString("CallHelpSwornFriend_Text"), name, MapConfigManager.GetNationNameAndSceneNameBySceneId(sceneId));
        }
        else if (type == 4)
        {
            sText = string.Format(TextManager.GetString("CallHelpMaster_Text"), name, MapConfigManager.GetNationNameAndSceneNameBySceneId(sceneId));
        }
        else if (type == 6)
        {
            sText = string.Format(TextManager.GetString("CallHelpFriend_Text"), name, MapConfigManager.GetNationNameAndSceneNameBySceneId(sceneId));
        }
        content.text = sText;

        Button operateBtn = helperItem.FindChild<Button>("OperateBtn");
        if (operateBtn != null)
        {
            BindButton(operateBtn, () =>
            {

                // Answering is allowed only when the current scene id is at most 500 and the
                // role's groupID is -1 or lower; otherwise a failure tip shows, and the panel
                // hides in both cases.
                if (GameSceneManager.sceneID <= 500 && ObjectManager.mRole.groupID <= -1)
                {
                    MessageHandler.OnLogicResponseCallHelp(uid);
                }
                else
                {
                    SystemText.ShowMsgTips(TextManager.GetUIString("CallHelp_Tip2"), PromptType.Style.FAILED);
                }
                Hide();
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        }

        UGUISprite headIcon = helperItem.FindChild<UGUISprite>("HeadIcon/headBg/icon");
        string head = UtilTools.GetSpriteName(job, sex);
        // The sprite is set only when a name is found for the job and sex pair.
        if (!string.IsNullOrEmpty(head))
        {
            headIcon.spriteName = head;
        }

        Text txtName = helperItem.FindChild<Text>("Name/Name");
        txtName.text = name;

        Text txtLevel = helperItem.FindChild<Text>("HeadIcon/LevelBg/Level");
        if (txtLevel != null)
        {
            txtLevel.text = level.ToString();
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        // The list is cleared while the Prefab_HelperItem pool still exists, and only then is the
        // pool destroyed.
        base.OnClose(pushSelf);
        LoopScrollManager.Clear(HelperListScroll);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HelperItem);
    }
}
