/*
 * Lists every aura config from the template data as info rows, with two configs per row. On init,
 * a child object inside the scroll view becomes a GloryAuraInfoItem and is registered as the
 * source of a prefab pool. The first open pops one row per pair into the scroll content. Closing
 * pushes the rows back, nulls the row list and destroys the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.GameData;
using Galletro.Client.Core.Util;

public class SubGloryAuraInfoPanel : SubPanelLogic
{
    private List<GloryAuraInfoItem> listGloryAuraInfoItems;

    protected override void OnInit()
    {
        base.OnInit();
        if (listGloryAuraInfoItems == null)
        {
            listGloryAuraInfoItems = new List<GloryAuraInfoItem>();
        }

        // The item placed in the scroll view serves as the template that the pool clones.
        GloryAuraInfoItem gloryAuraInfoItem = gameObject.FindChild("Root/Scroll View/Viewport/GloryAuraItem").AddComponent<GloryAuraInfoItem>();
        gloryAuraInfoItem.Init();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraInfoItem, gloryAuraInfoItem.gameObject);

        BindButton("BtnClose", Hide);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Rows are built only on the first open. Later opens keep the rows already shown.
        if (!isOpened)
        {
            GenerateGloryAuraInfoItems();
        }

    }

    protected override void OnClose()
    {
        base.OnClose();
        if (listGloryAuraInfoItems != null && listGloryAuraInfoItems.Count > 0)
        {
            for (int i = 0; i < listGloryAuraInfoItems.Count; i++)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraInfoItem,
                    listGloryAuraInfoItems[i].gameObject);
            }
            listGloryAuraInfoItems.Clear();
        }
        listGloryAuraInfoItems = null;
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraInfoItem);
    }

    private void GenerateGloryAuraInfoItems()
    {
        List < GloryAuraConfigTpl > listGloryAuraConfigTpls = TemplateManager.GetTemplateData<GloryAuraConfigData>().
            GetHaloList();
        // An odd count builds no rows at all: 5 configs give none, while 6 give three rows, (0,1),
        // (2,3) and (4,5).
        if (listGloryAuraConfigTpls.Count % 2 != 0)
        {
            return;
        }

        for (int i = 0; i < listGloryAuraConfigTpls.Count; i += 2)
        {
            GloryAuraInfoItem gloryAuraInfoItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraInfoItem).GetComponent<GloryAuraInfoItem>();
            gloryAuraInfoItem.transform.AttachTo(gameObject.FindChild<Transform>("Root/Scroll View/Viewport/Content"), true);
            // Each row receives configs i and i+1, so the step of 2 never reads past the end once
            // the count is even.
            gloryAuraInfoItem.Open(listGloryAuraConfigTpls[i], listGloryAuraConfigTpls[i + 1]);
            gloryAuraInfoItem.gameObject.SetActive(true);
            listGloryAuraInfoItems.Add(gloryAuraInfoItem);
        }
    }
}
