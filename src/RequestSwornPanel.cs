/*
 * Lets the player pick one friend and send that friend a sworn request, which costs one consumable
 * item. OnInit finds the labels and registers the EnemyPrefab child as the template of the
 * Prefab_Wanted_Ememy pool, and the loop scroll takes its rows from that pool. OnOpen reads the
 * sex passed by the caller and filters the friends by it. It then picks the item and the texts by
 * whether that sex equals the player's own, and binds the confirm button. A row click stores the
 * chosen friend in targetUid through SeleceCallbeck, and OnClose clears that choice, the scroll
 * and the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using Logic;

public class RequestSwornPanel : PanelLogic
{
    /// <summary>
    /// Select marker of the row that was picked last; it is hidden when another row is picked, so
    /// only one marker stays lit.
    /// </summary>
    GameObject objActive;
    Button btnComfirm;
    UIText txtName;
    UIText txtNoFriend;
    UIText txtDes;
    UIText txtTitle;
    UIText txtTopTitle;
    public LoopScrollRect mLoopScrollRect;//滑动区域
    List<FriendRecordItem> friendList;
    /// <summary>
    /// Id of the chosen friend. While it is empty, the first row selects itself when it is drawn.
    /// </summary>
    string targetUid;
    Transform consumeItemParent;
    /// <summary>
    /// Compared with &gt;=, so a friend whose intimacy level is exactly 15 qualifies.
    /// </summary>
    readonly int maxLevel = 15;//亲密度需达到该等级才能结义
    int ownedCount;
    /// <summary>
    /// Item id set in OnOpen from the sex parameter; the confirm button checks it for one unit.
    /// </summary>
    string item;//消耗道具
    public RequestSwornPanel() : base("RequestSwornPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        txtName = this.FindChild<UIText>(gameObject, "Root/All/Left/All/Target/Text_Name");
        mLoopScrollRect = this.FindChild<LoopScrollRect>(gameObject, "Root/All/Right/Content/ScrollView");
        btnComfirm = this.FindChild<Button>(gameObject, "Root/Button");
        txtNoFriend = this.FindChild<UIText>(gameObject, "Text_Null");
        txtTitle = this.FindChild<UIText>(gameObject, "TextTitle");
        txtDes = this.FindChild<UIText>(gameObject, "Text_Des");
        txtTopTitle = this.FindChild<UIText>(gameObject, "TopTitle");
        consumeItemParent = this.FindChild<Transform>(gameObject, "ConsumeItem");
        // If the pool still exists, the template is pushed into it; otherwise the pool is created
        // with the template.
        if (PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy))
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy, this.FindChild(gameObject, "EnemyPrefab"));
        }
        else
        {
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy,
                    this.FindChild(gameObject, "EnemyPrefab"), true);
        }

    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] must be a boxed int, or the cast throws; it decides which friends are
        // listed and which item and texts are used.
        int sex = (int)showParams[0];//自己的sex
        BindButton("CloseBtn", () => { HideSelf(); }, UIBase.ButtonAniType.shake, false, false);

        BindButton(this.btnComfirm, () =>
        {
            // friendList was filled by InitFriendPanel during this OnOpen, so this check sees the
            // current filter.
            if (friendList.Count == 0)
            {
                SystemText.ShowMsgTips(TextManager.GetUIString("SwornPanel_NoFirendsTip2"), PromptType.Style.FAILED);
                return;
            }

            // The request is sent when HaveEnoughItem returns true or from the callback handed to
            // it; both paths first require a selected target.
            if (ObjectManager.mRole.HaveEnoughItem(item, 1, true, () =>
            {
                if (!string.IsNullOrEmpty(targetUid))
                {
                    MessageHandler.OnLogicRequestSworn(targetUid);
                }

            }))
            {
                if (!string.IsNullOrEmpty(targetUid))
                {
                    MessageHandler.OnLogicRequestSworn(targetUid);
                }
            }
        });

        InitFriendPanel(sex);
        // The same sex as the player selects the first item and the TaoYuan texts; otherwise the
        // second item and the TaoHuaJie texts are used.
        item = sex == ObjectManager.mRole.sex ? "Item8590001" : "Item8590002";
        ownedCount = ObjectManager.mRole.GetItemCountByItemId(item);
        var info = UtilsProp.GetItemInfo(item, 0);
        NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
        {
            name = UtilTools.BuildConsumeString(ownedCount, 1),
            itemInfo = info,
            num = ownedCount,
            btnAction = () =>
            {
                UIManager.CreatePanel<ItemTipPanel>(true, new object[] { info, true });
            },
            showLink = ownedCount > 0 ? false : true
        };
        // The consume widget comes from the common NormalItem pool and is attached under
        // ConsumeItem.
        var normalDrop = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
        normalDrop.Open(new object[] { param });
        normalDrop.transform.AttachTo(consumeItemParent);
        string sworn = sex == ObjectManager.mRole.sex ? TextManager.GetString("SwornItem_TaoYuanL") : TextManager.GetString("SwornItem_TaoHuaJie");
        string playerSwornSex = sex == ObjectManager.mRole.sex ? TextManager.GetString("SwornForMan") : TextManager.GetString("SwornForWomen");
        txtTitle.text = string.Format(TextManager.GetString("RequestSwornPanel_SwornDesc"), playerSwornSex);
        // Uses the label's current text as the format: placeholders 0 and 2 get the sworn name and
        // placeholder 1 gets the sex label.
        txtDes.text = string.Format(txtDes.text, sworn, playerSwornSex, sworn);
        txtTopTitle.text = string.Format(TextManager.GetString("RequestSwornPanel_Request"), playerSwornSex);
    }
    protected override void OnClose(bool pushSelf)
	{
        base.OnClose(pushSelf);
        // Cleared so that the next open selects the first row again.
        targetUid = string.Empty;
        ClearFriendPanel();
        // The scroll is cleared first, so its rows are handed back before the pool is destroyed.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy);
        
	}
    private void InitFriendPanel(int sex)
    {
        ClearFriendPanel();
        // Keeps friends of the requested sex who are not already sworn (relation 1) and whose
        // intimacy level is at least maxLevel; a level 14 friend is dropped and a level 15 friend
        // is kept.
        friendList = ObjectManager.mRole.friendRecord.GetAllData().Values.ToList().FindAll(x => { return x.sex == sex && x.relation != 1 && x.intimacyLevel >= maxLevel; });
        // The no-friends label is visible only when the filtered list is empty.
        txtNoFriend.gameObject.SetActive(friendList.Count > 0 ? false : true);
        InitFriendLoopScrollView(friendList.Count);
    }
    private void ClearFriendPanel()
    {
        if (mLoopScrollRect != null)
        {
            mLoopScrollRect.Clear();
        }
    }
    private void InitFriendLoopScrollView(int length)
    {
        // Rows are popped from the pool when needed and pushed back when the scroll recycles them.
        mLoopScrollRect.Start(length, FriendLoopScrollRectCallBack, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy);
        });
    }
    private void FriendLoopScrollRectCallBack(GameObject item, int index, bool bRefresh)
    {
        // Guards against the scroll asking for more rows than the list holds.
        if (index >= friendList.Count)
        {
            return;
        }
        FriendRecordItem data = friendList[index];
        this.FindChild<UIText>(gameObject, "Text_Name", item).text = data.name;
        this.FindChild<UIText>(gameObject, "Fight/Text_Fight", item).text = data.power.ToString();
        // Only the child named after the job number is shown; the job is clamped, so job 0 shows
        // "1" and job 5 shows "3".
        for (var i = 1; i <= 3; i++)
        {
            this.FindChild(gameObject, i.ToString(), item).SetActive(Mathf.Clamp(data.job, 1, 3) == i);
        }

        // Bound again on every draw; a click stores the friend and moves the marker to this row.
        BindButton(item.GetComponent<Button>(), () =>
           {
               SeleceCallbeck(data);
               if (objActive != null)
               {
                   objActive.SetActive(false);
               }
               objActive = this.FindChild(gameObject, "Select", item);
               objActive.SetActive(true);
           }, UIBase.ButtonAniType.none);

        // A redrawn row shows its marker only if it holds the stored target, which keeps the
        // choice right as rows are recycled.
        if (!string.IsNullOrEmpty(targetUid))
        {
            if (targetUid == data.id)
            {
                objActive = this.FindChild(gameObject, "Select", item);
                objActive.SetActive(true);
            }
            else
            {
                this.FindChild(gameObject, "Select", item).SetActive(false);
            }
        }
        else
        {
            // With nothing chosen yet, the first row selects itself, so confirm has a target
            // without any click.
            if (index == 0)
            {
                SeleceCallbeck(data);
                objActive = this.FindChild(gameObject, "Select", item);
                objActive.SetActive(true);
            }
            else
            {
                this.FindChild(gameObject, "Select", item).SetActive(false);
            }
        }
    }
    /// <summary>
    /// Null data is ignored, and the previous target stays.
    /// </summary>
    public void SeleceCallbeck(FriendRecordItem data)
    {
        if (data != null)
        {
            targetUid = data.id;
            txtName.text = data.name;
        }
    }
}
