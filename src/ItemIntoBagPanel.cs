/*
 * Shows pooled item icons for a list of pack entries, then after a one-second delay flies each
 * icon toward the bag button on PlayerMainPanel and returns it to the pool. The itemList field
 * holds the spawned icon objects. Both the close button and each tween's completion hand those
 * objects back to the same pool key, and the first sequence to finish hides the panel.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemIntoBagPanel : PanelLogic
{
    private Transform itemContainer;
    private List<GameObject> itemList;

    private Button closeBtn;

    public ItemIntoBagPanel(string name) : base("ItemIntoBagPanel")
    {
    }

    protected override void OnInit()
    {
        itemList = new List<GameObject>();
        base.OnInit();
        closeBtn = gameObject.FindChild<Button>("closeBtn");
        itemContainer = gameObject.FindChild<Transform>("itemContainer");
        // Closing early recycles every icon still listed and empties the list, so tween callbacks
        // that fire later find nothing left to recycle.
        BindButton(closeBtn, () =>
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i] != null)
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemList[i]);
                }
            }

            itemList.Clear();
            HideSelf();
        });
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Only a List<PackDataViewBaseItem> as the first parameter builds icons, and any other
        // value leaves the panel empty.
        if (showParams[0] is List<PackDataViewBaseItem>)
        {
            // This local shadows the field, and the field itself is filled inside
            // ShowNormalItemList.
            var itemList = showParams[0] as List<PackDataViewBaseItem>;
            ShowNormalItemList(itemList);
        }
    }

    private void ShowNormalItemList(List<PackDataViewBaseItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            NormalItem normalItemScript = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            normalItemScript.gameObject.SetActive(true);
            normalItemScript.transform.AttachTo(itemContainer);
            NormalItem.NormalItemParam normalItemParam = new NormalItem.NormalItemParam();
            normalItemParam.itemInfo = list[i].itemInfo;
            normalItemParam.num = list[i].StackNumber;
            // Each icon receives the entry's item info and stack count before it is added to the
            // list that the close button and the tweens read.
            normalItemScript.Open(normalItemParam);
            itemList.Add(normalItemScript.gameObject);
        }

        // The fly-in starts one second after the icons appear, under the timer name
        // "ItemDelayIntoBag".
        TimerManager.AddDelayTimer("ItemDelayIntoBag", 1.0f, PlayItemIntoBagEffect);
    }

    private void PlayItemIntoBagEffect(params object[] args)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            // The item is copied to a local so each completion callback recycles its own item
            // rather than the final loop value.
            GameObject item = itemList[i];
            DG.Tweening.Sequence sequence = DOTween.Sequence();
            // The target is the bag button's world position, read once when the tween is built.
            // Each icon moves and shrinks to 0.3 scale over the same 1.2 seconds.
            var moveTween = itemList[i].GetComponent<RectTransform>()
                .DOMove(UIManager.GetPanelScript<PlayerMainPanel>().GetBagBtnTransform().position, 1.2f);
            sequence.Append(moveTween);
            var scaleTween = itemList[i].GetComponent<RectTransform>().DOScale(0.3f, 1.2f);
            sequence.Join(scaleTween);
            sequence.OnComplete(() =>
            {
                // Remove returns false if the close button already cleared the list, which keeps
                // an icon from being recycled twice.
                if (itemList.Remove(item))
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
                }
                // Whichever sequence finishes first hides the panel, and the remaining callbacks
                // still recycle their own icons.
                if (UIManager.HasPanel<ItemIntoBagPanel>())
                {
                    HideSelf();
                }
            }
            );
        }
    }
    
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }
}
