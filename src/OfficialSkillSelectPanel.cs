/*
 * Offers a choice of flag icons built from BattleBuilding templates of type 1 or 2. Clicking one
 * asks the main player panel to play the official skill with that template's ID and closes this
 * panel. OnInit makes a pool from the Flag01 child. OnOpen pops one view per matching template and
 * records it in flagList, and OnClose pushes every view back before destroying the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;

public class OfficialSkillSelectPanel : PanelLogic
{
    BattleBuildingData data;
    GameObject flagPrefab;
    Button closeBtn;
    Transform prefabContainer;
    PlayerMainPanel panel;
    List<GameObject> flagList;

    public OfficialSkillSelectPanel(string name) : base("OfficialSkillSelectPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        flagList = new List<GameObject>();
        // The main panel is looked up once here, so it must already exist when this panel first
        // initialises.
        panel = UIManager.GetPanelScript<PlayerMainPanel>();
        data = TemplateManager.GetTemplateData<BattleBuildingData>();
        flagPrefab = FindChild(gameObject, "Flag01");
        closeBtn = FindChild<Button>(gameObject, "CloseBtn");
        prefabContainer = FindChild<Transform>(gameObject, "prefabContainer");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FlagItem, flagPrefab, false);
        BindButton(closeBtn, delegate () {
            HideSelf();
        }, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        for (int i = 0; i < data.GetAll().Length; ++i)
        {
            BattleBuilding tplData = data.GetAll()[i];
            // Only templates of building type 1 or 2 get an icon; all others are skipped.
            if (tplData.BuildingType == 1 || tplData.BuildingType == 2)
            {
                GameObject go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FlagItem);
                go.SetActive(true);
                go.transform.AttachTo(prefabContainer, true);
                UGUISprite img = FindChild<UGUISprite>(go, "flagIcon");
                img.spriteName = tplData.SpriteName;
                Button btn = FindChild<Button>(go, "flagIcon");
                // tplData is declared inside the loop, so each click handler keeps its own
                // template ID.
                BindButton(btn, delegate () {
                    panel.PlayOfficialSkill(tplData.ID);
                    HideSelf();
                }, UIBase.ButtonAniType.shake);
                Text name = FindChild<Text>(go, "Name");
                name.text = TextManager.GetNameString(tplData.NpcID);
                flagList.Add(go);
            }
        }
    }

    /// <summary>
    /// Every opened flag goes back to the pool, and the list is emptied so the next opening does
    /// not push the same objects twice.
    /// </summary>
    void RecycleFlagItem()
    {
        for (int i = 0; i < flagList.Count; ++i)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FlagItem, flagList[i]);
        }
        flagList.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleFlagItem();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_FlagItem);
    }
}
