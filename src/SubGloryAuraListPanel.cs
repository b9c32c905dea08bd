/*
 * Shows four aura items in tips mode, popped from the shared aura-item pool and attached under
 * this panel on the first open. Later opens pass their arguments to Refresh. OnRefresh takes a
 * single comma-separated id string and gives one id to each item in order. Closing pushes the item
 * objects back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

public class SubGloryAuraListPanel : SubPanelLogic
{
    private List<GloryAuraItem> listGloryAuraItems;

    protected override void OnInit()
    {
        base.OnInit();

        if (listGloryAuraItems == null)
        {
            listGloryAuraItems = new List<GloryAuraItem>();
        }
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (!isOpened)
        {
            GenerateGloryAuraItems();
        }
        else
        {
            // Only later opens apply ids here. The first open builds empty tip slots.
            Refresh(args);
        }
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);

        // Exactly one argument is accepted, and ToString is applied to it. Any other count logs an
        // error and hides the panel.
        if (args.Length == 1)
        {
            RefreshGloryAuraItems(args[0].ToString());
        }
        else
        {
            LogSystem.Log("SubGloryAuraPanel RefreshParam Error");
            Hide();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (listGloryAuraItems != null && listGloryAuraItems.Count > 0)
        {
            for (int i = 0; i < listGloryAuraItems.Count; i++)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem,
                    listGloryAuraItems[i].gameObject);
            }
        }
    }

    private void GenerateGloryAuraItems()
    {
        // The slot count is fixed at four, whatever the ids later supplied.
        for (int i = 0; i < 4; i++)
        {
            GloryAuraItem gloryAuraItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem).GetComponent<GloryAuraItem>();
            gloryAuraItem.Open(GloryAuraItem.GloryAuraType.Tips);
            gloryAuraItem.transform.AttachTo(transform);
            gloryAuraItem.gameObject.SetActive(true);
            listGloryAuraItems.Add(gloryAuraItem);
        }
    }

    /// <summary>
    /// 刷新匹配集合的光环
    /// </summary>
    /// <param name="id">, 做分割现在指定是四次循环</param>
    private void RefreshGloryAuraItems(string id)
    {
        // For "12,15", items 0 and 1 show ids 12 and 15, and items 2 and 3 are given an empty id.
        // Ids beyond the fourth are ignored.
        string[] ids = id.Split(',');

        for (int i = 0; i < listGloryAuraItems.Count; i++)
        {
            if (i < ids.Length)
            {
                listGloryAuraItems[i].ShowTipsGloryAura(ids[i]);
            }
            else
            {
                listGloryAuraItems[i].ShowTipsGloryAura(string.Empty);
            }
        }
    }
}
