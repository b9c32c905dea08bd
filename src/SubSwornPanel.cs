/*
 * Shows the player's sworn friends in the social panel, split into two tabs by the sex the sworn
 * bond targets. Each tab click sets sex and tabT, swaps the Default1/Default2 visuals of both tab
 * buttons, and rebuilds the scroll through RefreshSwornFriendList. Rows past the end of the friend
 * list become empty slots that open RequestSwornPanel with the current sex. Filled rows open a
 * button list to end the bond, rename it or send a gift; the gift goes through the FriendPanel
 * passed to OnOpen. The one-key button asks for help only when some sworn friend is online and off
 * cooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using GameData;
using System;
using Logic;



/// <summary>
/// 社交界面下的结义界面
/// </summary>
public class SubSwornPanel : SubPanelLogic
{
    /// <summary>
    /// tabT starts at JieYi because its value is zero, so the first open shows the same-sex tab.
    /// </summary>
    public enum TabT
    {
        JieYi = 0,
        JieYuan = 1,
    }
    private Button swornForManBtn;//桃园结义
    private Button swornForWomenBtn;
    private Button oneKeyHelperBtn;//一键帮助
    private Button helperBtn;//帮助说明

    private List<FriendRecordItem> friendDatas;//结义的好友List
    private LoopVerticalScrollRect swornFriendScroll;//滑动区域

    /// <summary>
    /// Overwritten from the VIP table on each refresh.
    /// </summary>
    private int MaxFriends = 3;//结义上限默认3个

    /// <summary>
    /// Sent to RequestSwornPanel as its first open parameter.
    /// </summary>
    private int sex = 0;//发送结义的性别

    private FriendPanel fp;
    private TabT tabT;
    protected override void OnInit()
    {
        base.OnInit();
        swornForManBtn = this.FindChild<Button>(gameObject, "swornForMan");
        swornForWomenBtn = this.FindChild<Button>(gameObject, "swornForWomen");
        oneKeyHelperBtn = this.FindChild<Button>(gameObject, "OneKeyHelper");
        swornFriendScroll = this.FindChild<LoopVerticalScrollRect>(gameObject, "SwornList");
        helperBtn = this.FindChild<Button>(gameObject, "BtnMAHelp");


        BindButton(swornForManBtn, OnswornForManBtnClick);
        BindButton(swornForWomenBtn, OnswornForWomenBtnClick);
        BindButton(helperBtn, OnHelpBtnClick);
        BindButton(oneKeyHelperBtn, () =>
        {
            // relation 1 marks sworn friends, the same test that RefreshSwornFriendList uses.
            var swornFriends = ObjectManager.mRole.friendRecord.GetAllData().Values.Where(x =>
            {
                if (x.relation == 1)
                    return true;
                return false;
            }).ToArray();
            var lenFriend = swornFriends.Length;
            if (lenFriend == 0)
            {
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("SwornPanel_NoFirendsTip"));
                return;
            }

            // A friend counts when online == 1 and sowrnAisTime is not after the current tick; for
            // example, time 100 with tick 120 counts, and time 150 does not.
            var friendNum = swornFriends.Where(x =>
            {
                if (x.sowrnAisTime - UtilTools.tick <= 0 && x.online == 1)
                    return true;
                return false;
            }).Count();

            if (friendNum == 0)
            {
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("SwornPanel_FriendInCD"));
                return;
            }

            // The request is sent with an empty string.
            MessageHandler.OnClientFindHelper(string.Empty);

        });
    }

    private void OnswornForManBtnClick()
    {
        tabT = TabT.JieYi;
        // The JieYi tab lists friends of the player's own sex.
        this.sex = ObjectManager.mRole.sex;
        this.FindChild(swornForWomenBtn.gameObject, "Default2").SetActive(false);
        this.FindChild(swornForWomenBtn.gameObject, "Default1").SetActive(true);
        this.FindChild(swornForManBtn.gameObject, "Default2").SetActive(true);
        this.FindChild(swornForManBtn.gameObject, "Default1").SetActive(false);
        RefreshSwornFriendList(this.sex);
    }

    private void OnswornForWomenBtnClick()
    {
        tabT = TabT.JieYuan;
        this.FindChild(swornForWomenBtn.gameObject, "Default2").SetActive(true);
        this.FindChild(swornForWomenBtn.gameObject, "Default1").SetActive(false);
        this.FindChild(swornForManBtn.gameObject, "Default2").SetActive(false);
        this.FindChild(swornForManBtn.gameObject, "Default1").SetActive(true);
        // The JieYuan tab uses the other sex: role sex 1 gives 2, and any other value gives 1.
        this.sex = ObjectManager.mRole.sex == 1 ? 2 : 1;
        RefreshSwornFriendList(this.sex);

    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // tabT survives closing, so reopening restores the last tab.
        if (tabT == TabT.JieYi)
            OnswornForManBtnClick();
        else if (tabT == TabT.JieYuan)
            OnswornForWomenBtnClick();
        // args[0] must be a FriendPanel; OnClickGiftBtn relies on it.
        fp = (FriendPanel)args[0];
    }

    /// <summary>
    /// Fills an empty slot with a prompt naming the current tab's bond and wires both of its
    /// buttons to OnClickBgBtn.
    /// </summary>
    public void UnActiveObjItem(GameObject unActiveObj)
    {
        Text desc = this.FindChild<Text>(unActiveObj, "Desc/Text");
        BindText(desc, string.Format(TextManager.GetUIString("FriendPanel_SelectFriendSworn"), this.tabT == TabT.JieYi ? TextManager.GetString("SwornForMan") : TextManager.GetString("SwornForWomen")));
        Button unActiveBtn = this.FindChild<Button>(unActiveObj, "BtnAdd");
        Button unActiveButton = unActiveObj.GetComponent<Button>();
        // Pooled rows are reused, so old listeners are removed first; otherwise one click would
        // open the request panel more than once.
        unActiveBtn.onClick.RemoveAllListeners();
        unActiveButton.onClick.RemoveAllListeners();
        BindButton(unActiveBtn, OnClickBgBtn);
        BindButton(unActiveButton, OnClickBgBtn, UIBase.ButtonAniType.none);
    }

    private void OnClickBgBtn()
    {
        UIManager.CreatePanel<RequestSwornPanel>(true, new object[] { sex });
    }

    protected override void OnClose()
    {
        base.OnClose();
        fp = null;
        friendDatas?.Clear();
        swornFriendScroll.Clear();
    }

    public void RefreshSwornFriendList(int sex)
    {
        // The number of sworn slots comes from the player's VIP level.
        this.MaxFriends = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_friend_sworn_num", ObjectManager.mRole.VipLevel);
        swornFriendScroll.Clear();
        friendDatas = ObjectManager.mRole.friendRecord.GetAllData().Values.ToList().FindAll(x => { return x.relation == 1 && x.sex == sex; });
        var len = 0;

        // Adds one spare empty slot while under the cap: with a cap of 3, zero friends give 1 row,
        // two friends give 3 rows, and three friends give 3 rows.
        if (friendDatas.Count == 0)
            len = 1;
        else if (friendDatas.Count < MaxFriends)
            len = friendDatas.Count + 1;
        else
            len = friendDatas.Count;

        swornFriendScroll.Start(len, FreshSwornFriendItemsCallBack, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FriendPanel_SwornFriendInfo, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FriendPanel_SwornFriendInfo);
        });
    }

    private void FreshSwornFriendItemsCallBack(GameObject swornFriendItem, int index, bool bRefresh)
    {
        swornFriendItem.SetActive(true);
        GameObject ActiveGo = this.FindChild(swornFriendItem, "ActiveGo");
        GameObject UnActiveGo = this.FindChild(swornFriendItem, "UnActiveGo");
        // An index equal to the friend count is the spare empty slot.
        if (index >= friendDatas.Count)
        {
            UnActiveGo.SetActive(true);
            ActiveGo.SetActive(false);
            UnActiveObjItem(UnActiveGo);
        }
        else
        {
            ActiveGo.SetActive(true);
            UnActiveGo.SetActive(false);
            // FriendItem is added and initialised only the first time a pooled object is used;
            // later draws reuse it.
            var swornFriendItemWidget = swornFriendItem.GetComponent<FriendItem>();
            swornFriendItem.SetActive(true);
            if (swornFriendItemWidget == null)
            {
                swornFriendItemWidget = swornFriendItem.AddComponent<FriendItem>();
                swornFriendItemWidget.InitUI();
            }
            int trueIndex = index;
            var tempData = friendDatas[trueIndex];
            swornFriendItemWidget.InitSwornFriend(tempData, () =>
            {
                SwornFriendRecommendMore(tempData);
            });
        }
    }

    private void SwornFriendRecommendMore(FriendRecordItem tempData)
    {
        // Each handler takes an object and casts it to FriendRecordItem.
        List<SystemBtnItem> systemBthItems = new List<SystemBtnItem>();
        systemBthItems.Add(new SystemBtnItem(TextManager.GetUIString("SwornAbort"), OnClickAbortSwornShip));//解除结义
        systemBthItems.Add(new SystemBtnItem(TextManager.GetUIString("SwornAppellation"), OnClickModifySwornName));
        systemBthItems.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_Gift"), OnClickGiftBtn));
        Information bInfo = null;
        bInfo = new Information(tempData.name, 0, tempData.level, tempData.guildname, tempData.sex, tempData.job, false);
        UIManager.CreatePanel<SystemBtnList>(true, new object[] { systemBthItems, bInfo, tempData });
    }

    /// <summary>
    /// 赠送礼物
    /// </summary>
    /// <param name="data"></param>
    void OnClickGiftBtn(object data)
    {
        fp.SendGift((FriendRecordItem)data);
    }

    /// <summary>
    /// 解除结义
    /// </summary>
    /// <param name="data"></param>
    public void OnClickAbortSwornShip(object data)
    {
        // Asks for confirmation first; the removal request identifies the friend by name.
        SystemPrompt.ShowMsgBox(TextManager.GetString("SwornAbort"), string.Format(TextManager.GetString("SwornAbort_Content"), ((FriendRecordItem)data).name),
            PromptType.Style.CANCEL_OK, (args) =>
            {
                MessageHandler.OnLogicRemoveSworn(((FriendRecordItem)data).name);
            });
    }

    /// <summary>
    /// 修改称谓
    /// </summary>
    /// <param name="data"></param>
    public void OnClickModifySwornName(object data)
    {
        // The friend's name becomes the SwornAppellation's first open parameter.
        UIManager.CreatePanel<SwornAppellation>(true, new object[] { ((FriendRecordItem)data).name });
    }

    /// <summary>
    /// 帮助说明
    /// </summary>
    private void OnHelpBtnClick()
    {
        // Opens the tips panel with the help title and content strings.
        UIManager.CreatePanel<SystemTips>(true, new object[] { TextManager.GetUIString("SwornPanel_HelperTitle"), TextManager.GetUIString("SwornPanel_HelperContent").ToString() });
    }
}
