/*
 * Lists incoming calls for help and lets the player answer each one or dismiss them all. OnOpen
 * takes a List<WantedHelpData> by reference. ShowWantedHelpList turns each entry into a row popped
 * from a pool built from the ListItem template, with text chosen by call type and a Go button.
 * Rows are tracked in itemPrefabList, so RecyclePrefab can push them back before a rebuild, on
 * clear-all and on close. Answering or clearing edits the caller's list itself and refreshes the
 * main panel's help button state.
 */
using Content.GameBasic;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Galletro.GameWorld;

public class WantedHelpListPanel : PanelLogic
{
    private GameObject wantedHelpItem;
    private Button backBtn;
    private Button clearBtn;
    private List<WantedHelpData> wantedHelpList;
    private Transform itemListContainer;

    private List<GameObject> itemPrefabList;

    public WantedHelpListPanel(string name) : base("WantedHelpListPanel") { }

    protected override void OnInit()
    {
        base.OnInit();
        itemPrefabList = new List<GameObject>();

        wantedHelpItem = this.gameObject.FindChild("ListItem");
        backBtn = this.gameObject.FindChild<Button>("CloseBtn");
        clearBtn = this.gameObject.FindChild<Button>("OneKeyClearBtn");
        itemListContainer = this.gameObject.FindChild<Transform>("Content");

        // Registers the row pool from the in-scene ListItem object; every row below is popped from
        // this pool.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_WantedHelp, wantedHelpItem, false);

        BindButton(backBtn, delegate ()
        {
            this.HideSelf();
        });

        // Clear-all returns every row and empties the shared list, but the panel stays open.
        BindButton(clearBtn, delegate ()
        {
            RecyclePrefab();
            wantedHelpList.Clear();
            ObjectManager.mRole.mPlayerMainPanel.ShowHelpBtnState();
        });
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // When called without arguments, the list from the previous open is shown again.
        if (showParams.Length > 0)
        {
            wantedHelpList = showParams[0] as List<WantedHelpData>;
        }
        ShowWantedHelpList();
    }

    private void ShowWantedHelpList()
    {
        // Rows from an earlier show go back to the pool first, so they do not pile up in the
        // container.
        RecyclePrefab();
        for (int i = 0; i < wantedHelpList.Count; i++)
        {
            WantedHelpData wantedHelpData = wantedHelpList[i];
            GameObject item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_WantedHelp);
            item.SetActive(true);
            item.transform.AttachTo(itemListContainer, true);

            Text txtDesc = item.FindChild<Text>("Desc");
            // Three call types choose the text. Any other type leaves the Desc text as it was.
            if (wantedHelpData.type == CallTypeDefine.CALL_TYPE_GUILD_OFFICE)
            {
                txtDesc.text = string.Format(TextManager.GetUIString("WantedHelp_Guild"), wantedHelpData.name);
            }
            else if (wantedHelpData.type == CallTypeDefine.CALL_TYPE_NATION_OFFICE)
            {
                txtDesc.text = string.Format(TextManager.GetUIString("WantedHelp_King"), wantedHelpData.name);
            }
            else if (wantedHelpData.type == CallTypeDefine.CALL_TYPE_ITEM)
            {
                txtDesc.text = string.Format(TextManager.GetUIString("WantedHelp"), wantedHelpData.name);
            }

            Button btnGo = item.FindChild<Button>("GoBtn");
            // wantedHelpData and item are loop locals, so each Go handler acts on its own entry.
            // Answering sends the response for that uid, returns the row to the pool and drops it
            // from both lists; answering the last entry closes the panel.
            BindButton(btnGo, delegate ()
            {
                MessageHandler.OnLogicResponseCallHelp(wantedHelpData.uid);
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_WantedHelp, item);
                itemPrefabList.Remove(item);
                wantedHelpList.Remove(wantedHelpData);
                if (wantedHelpList.Count <= 0)
                {
                    HideSelf();
                    ObjectManager.mRole.mPlayerMainPanel.ShowHelpBtnState();
                }
            });

            itemPrefabList.Add(item);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecyclePrefab();
        // The row pool is destroyed only after the rows have been pushed back into it.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_WantedHelp);
    }

    /// <summary>
    /// Pushes every tracked row back to the pool, then empties the tracking list so no row is
    /// pushed twice.
    /// </summary>
    private void RecyclePrefab()
    {
        for (int i = 0; i < itemPrefabList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_WantedHelp, itemPrefabList[i]);
        }
        itemPrefabList.Clear();
    }

}
