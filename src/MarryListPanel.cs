/*
 * Lists the friends who can receive a proposal, each as a pooled MarryItem row under the scroll
 * content. A friend is shown only if their intimacy level reaches the FriendLevel of the first
 * MarrySetData row and their sex differs from the player's. Rows are tracked in marryItemList so
 * that OnHide and OnClose can push them back to the "MarryItem" pool, which OnInit creates from
 * the template child.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MarryListPanel : PanelLogic
{
    private Button                  closeBtn;
    private GameObject              marryItem;
    private GameObject              content;
    private List<GameObject>        marryItemList;

    public MarryListPanel() : base("MarryListPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn        = gameObject.FindChild<Button>("All/CloseBtn");
        content         = gameObject.FindChild("All/Scroll View/Viewport/Content");
        marryItem       = gameObject.FindChild("All/Scroll View/Viewport/MarryItem");
        marryItemList   = new List<GameObject>();

        BindButton(closeBtn, HideSelf, ButtonAniType.shake);
        
        PoolManagerUtils.CreatePrefabPool("MarryItem", marryItem, false);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        List<FriendRecordItem> allFriends = ObjectManager.mRole.friendRecord.GetAllData().Values.ToList();
        // Highest intimacy comes first; OrderByDescending is stable, so friends with equal levels
        // keep the order of the record store.
        allFriends = allFriends.OrderByDescending(a => a.intimacyLevel).ToList();
        MarrySetData data = TemplateManager.GetTemplateData<MarrySetData>();
        MarrySetStruct mStruct = data.GetAll()[0];
        foreach (var item in allFriends)
        {
            if (item.intimacyLevel < mStruct.FriendLevel)
            {
                continue;
            }
			if(item.sex == ObjectManager.mRole.sex)
			{
				continue;
			}
            GameObject go = PoolManagerUtils.PopPrefab("MarryItem");
            if (null != go)
            {
                MarryItem node = go.GetOrAddComponent<MarryItem>();
                if (null != node)
                {
                    // fatherPanel is set before Init and Open so that the row's Confess button can
                    // hide this panel.
                    node.fatherPanel = this;
                    node.Init();
                    node.Open(item);
                    node.gameObject.transform.AttachTo(content.transform);
                    // The Contains check stops one pooled object from being listed twice, which
                    // would push it back to the pool twice on clear.
                    if (!marryItemList.Contains(node.gameObject))
                    {
                        marryItemList.Add(node.gameObject);
                    }
                }
            }

        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        OnClear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        PoolManagerUtils.DestoryPools("MarryItem");
        OnClear();
    }

    private void OnClear()
    {
        foreach (var item in marryItemList)
        {
            PoolManagerUtils.PushPrefab("MarryItem", item);
        }
        marryItemList.Clear();
    }
}
