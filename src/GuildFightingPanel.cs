/*
 * Runs the in-battle guild fight screen. On init it adds the chat buttons, registers prefab pools
 * for glory-aura and map items, and subscribes to role callbacks and a role property. OpenSubUI
 * creates sub-panels lazily, caches them in subUIs by SubUIType value, and opens them again on
 * later calls. CheckSubUIOpened and GetSubUILogic let callers query a sub-panel without creating
 * it. A glory-aura choice push turns a VarList of names into a list for the choose panel, and a
 * change to the glory-aura property reopens the list panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Protocol.HorizonGVG;


public class GuildFightingPanel : PanelLogic
{
	/// <summary>
	/// Values index subUIs, whose six slots cover 0 through 5.
	/// </summary>
	public enum SubUIType
    {
        ChooseGloryAura     = 0,// 选择光环
        GloryAuraTips       = 1,// 光环提示
        GloryAuraList       = 2,// 光环列表
        Chat                = 3,// 聊天
        Map                 = 4,// 地图

        Tips                = 5,// 提示
    };

	/// <summary>
	/// Name of the role property watched through BindPropManager and also read back from the role's
	/// data object.
	/// </summary>
	private const string GLORYAURAPORP = "GVG_GloryAura";

	private SubPanelLogic[] subUIs;

   
    public GuildFightingPanel() : base("GuildFightingPanel")
	{ }

	protected override void OnInit()
	{
		base.OnInit();

		subUIs = new SubPanelLogic[6];

		this.gameObject.FindChild("Root/ChatBtn").AddComponent<GCFChatButtons>();

		CreateItemsPool();

		RegistCallBack();
	}
	
	protected override void OnOpen(object[] showParams)
	{
		base.OnOpen(showParams);

		// Every open starts by showing the glory-aura list.
		OpenSubUI(SubUIType.GloryAuraList);
	}

	protected override void OnClose(bool pushSelf)
	{
		base.OnClose(pushSelf);

		for (int i = 0; i < subUIs.Length; ++i)
		{
			if (subUIs[i] != null)
			{
				subUIs[i].Close();
			}
		}

		UnRegistCallBack();
		ClearItemsPool();
	}

	/// <summary>
	/// Each template object gets its item component added and initialized before PoolManagerUtils
	/// registers it under its pool key; ClearItemsPool destroys the same four keys.
	/// </summary>
	private void CreateItemsPool()
	{
		GameObject parentObj;
		parentObj = this.gameObject.FindChild("GloryAuraItem");
		GloryAuraItem gai = parentObj.AddComponent<GloryAuraItem>();
		gai.Init();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem, gai.gameObject);

		parentObj = this.gameObject.FindChild("");
		GCFMapObjectItem mapItem = parentObj.AddComponent<GCFMapObjectItem>();
		mapItem.Init();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFMapObjectItem, mapItem.gameObject);

		// The buff item is added to the same object as the map object item, so both pools register
		// that one GameObject as their template.
		GCFMapBuffItem mapBuff = parentObj.AddComponent<GCFMapBuffItem>();
		mapBuff.Init();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFMapBuffItem, mapBuff.gameObject);

		parentObj = this.gameObject.FindChild("");
		GCFMapPromptItem mapPrompt = parentObj.AddComponent<GCFMapPromptItem>();
		mapPrompt.Init();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFMapPromptItem, mapPrompt.gameObject);
	}

	private void ClearItemsPool()
	{
		PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFGloryAuraItem);
		PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFMapObjectItem);
		PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFMapBuffItem);
		PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFMapPromptItem);
	}

	#region CallBack
	private void RegistCallBack()
	{
		BindPropManager.BindProp(ObjectManager.mRole, GLORYAURAPORP, OnGloryAuraPorp);
		ObjectManager.mRole.gloryAuraChooseCallBack.AppendCalls(OnGloryAuraChooseCallBack);
		ObjectManager.mRole.GCFTroopsSortieCallBack.AppendCalls(OnTroopsSortieCallBack);
	}

	private void UnRegistCallBack()
	{
		BindPropManager.UnBindProp(ObjectManager.mRole, GLORYAURAPORP, OnGloryAuraPorp);
		ObjectManager.mRole.gloryAuraChooseCallBack.RemoveCalls(OnGloryAuraChooseCallBack);
		ObjectManager.mRole.GCFTroopsSortieCallBack.RemoveCalls(OnTroopsSortieCallBack);
	}

	/// <summary>
	/// Expects exactly two args, a VarList and a start index, and ignores anything else. Every
	/// string from the index to the end is collected: index 1 on a four-entry list yields entries
	/// 1, 2 and 3. The names are passed as the choose panel's single open argument.
	/// </summary>
	private void OnGloryAuraChooseCallBack(params object[] args)
	{
		if (args == null || args.Length != 2)
			return;

		VarList vl = args[0] as VarList;
		if (vl == null)
			return;

		// The cast throws if args[1] is not a boxed int.
		int index = (int)args[1];

		int count = vl.GetCount();
		List<string> nameList = new List<string>();

		while (index < count)
		{
			nameList.Add(vl.GetString(index++, string.Empty));
		}

		OpenSubUI(GuildFightingPanel.SubUIType.ChooseGloryAura, new object[] { nameList });
	}

	private void OnTroopsSortieCallBack(params object[] args)
	{ }

	private void OnGloryAuraPorp(IGameSceneObject sceneObj)
	{
		if (ObjectManager.mRole != null && ObjectManager.mRole.mDataObject != null)
		{
			string porp = string.Empty;
			ObjectManager.mRole.mDataObject.QueryPropString(GLORYAURAPORP, ref porp);
			// Runs only when the role and its data object exist; it reopens the cached list panel
			// with no args.
			OpenSubUI(GuildFightingPanel.SubUIType.GloryAuraList);
		}
	}
	#endregion

	// 创建各子Panel
	public void OpenSubUI(SubUIType type, params object[] args)
	{
		// The ChooseGloryAura panel receives its back-reference before Init, so it is already set
		// while Init runs; the other panels get none.
		if (subUIs[(int)type] == null)
		{
			switch (type)
			{
				case SubUIType.ChooseGloryAura:
					SubGloryAuraChoosePanel sgaap = this.gameObject.FindChild("Root/SubGloryAuraPanel").AddComponent<SubGloryAuraChoosePanel>();
					sgaap.guildFightingPanel = this;
					sgaap.Init();
					subUIs[(int)type] = sgaap;
					break;

				case SubUIType.GloryAuraTips:
					SubGloryAuraTipPanel sgatp = this.gameObject.FindChild("Root/SubGloryAuraTipPanel").AddComponent<SubGloryAuraTipPanel>();
					sgatp.Init();
					subUIs[(int)type] = sgatp;
					break;

				case SubUIType.GloryAuraList:
					SubGloryAuraListPanel sgalp= this.gameObject.FindChild("Root/SubGloryAuraListPanel").AddComponent<SubGloryAuraListPanel>();
					sgalp.Init();
					subUIs[(int)type] = sgalp;
					break;
				case SubUIType.Tips:
					SubGCFTipsPanel gcfTipPanel = this.gameObject.FindChild("Root/SubSystemTipsPanel").AddComponent<SubGCFTipsPanel>();
					gcfTipPanel.Init();
					subUIs[(int)type] = gcfTipPanel;
					break;
			}
		}
		// Open runs on every call so new args reach a cached panel.
		subUIs[(int)type].Open(args);
	}

	/// <summary>
	/// Returns false for a type that was never created, and does not create it.
	/// </summary>
	public bool CheckSubUIOpened(SubUIType type)
	{
		if(subUIs[(int)type] != null)
		{
			return subUIs[(int)type].IsOpened;
		}
		return false;
	}

	/// <summary>
	/// Returns null both when the slot is empty and when the cached panel is not a T, because the
	/// lookup uses an as cast.
	/// </summary>
	public T GetSubUILogic<T>(SubUIType type) where T : SubPanelLogic
	{
		if (subUIs[(int)type] != null)
		{
			return subUIs[(int)type] as T;
		}
		return null;
	}
}
