/*
 * Shows one aura item in choose mode for each string in the list passed as the single open
 * argument, and attaches each item under this panel. Item objects come from the shared aura-item
 * prefab pool. The first open pops an item for every string. A later open rebinds the items it
 * already has, pushes surplus ones back to the pool and pops any that are missing. Closing returns
 * every item object to the pool and drops the string list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

public class SubGloryAuraChoosePanel : SubPanelLogic
{
    private List<GloryAuraItem> listGloryAuraItems;
    private List<string> listGloryAruaInfos;
    public GuildFightingPanel guildFightingPanel;

    protected override void OnInit()
    {
        base.OnInit();
        if (listGloryAuraItems == null)
        {
            listGloryAuraItems = new List<GloryAuraItem>();
        }

        if (listGloryAruaInfos == null)
        {
            listGloryAruaInfos = new List<string>();
        }
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Exactly one argument is accepted. Any other count logs an error and hides the panel.
        if (args.Length == 1)
        {
            // The `as` cast keeps a reference to the caller's list object rather than a copy.
            listGloryAruaInfos = args[0] as List<string>;

            // The first open builds items from the pool; later opens rebind any existing items and
            // build or return the rest.
            if (!isOpened)
            {
                GenerateGloryAuraItems();
            }
            else
            {
                RefreshGloryAuraItems();
            }
        }
        else
        {
            LogSystem.Log("SubGloryAuraPanel OpenParam Error");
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
                // Each item's GameObject goes back to the aura-item pool so later opens or other
                // panels can pop it again.
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem,
                    listGloryAuraItems[i].gameObject);
            }
        }

        if (listGloryAruaInfos != null)
        {
            // Clear empties the same list object the caller passed in. Nulling the field means the
            // next open must supply a new list.
            listGloryAruaInfos.Clear();
            listGloryAruaInfos = null;
        }
    }

    private void GenerateGloryAuraItems()
    {
        // Nothing is built when the list is empty or when no aura-item pool has been created.
        if (listGloryAruaInfos.Count > 0 && PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem))
        {
            // Starting at the current item count only appends what is missing: with 2 items and 5
            // strings, this pops items for indices 2, 3 and 4.
            for (int i = listGloryAuraItems.Count; i < listGloryAruaInfos.Count; i++)
            {
                GloryAuraItem gloryAuraItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem).GetComponent<GloryAuraItem>();
                gloryAuraItem.Open(GloryAuraItem.GloryAuraType.CHOOSE ,listGloryAruaInfos[i]);
                gloryAuraItem.transform.AttachTo(transform);
                gloryAuraItem.gameObject.SetActive(true);
                listGloryAuraItems.Add(gloryAuraItem);
            }
        }
    }

    private void RefreshGloryAuraItems()
    {
        // Rebinds existing items, returns surplus items to the pool and builds any missing ones.
        for (int i = 0; i < listGloryAruaInfos.Count && i < listGloryAuraItems.Count; i++)
        {
            listGloryAuraItems[i].ShowGloryAura(listGloryAruaInfos[i]);
        }
        // Walking backward lets RemoveAt avoid shifting entries not yet visited: with 5 items and
        // 3 strings, indices 4 and then 3 are pushed and removed.
        for (int i = listGloryAuraItems.Count - 1; i >= listGloryAruaInfos.Count; i--)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem,
                listGloryAuraItems[i].gameObject);
            listGloryAuraItems.RemoveAt(i);
        }
        // With 2 items and 5 strings, the first loop rebinds 2 items, the second does nothing, and
        // this call pops the other 3.
        GenerateGloryAuraItems();
    }
}
