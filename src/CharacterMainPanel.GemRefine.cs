/*
 * Drives the gem-socket and refine sections of the character panel: it lists bag gems for the
 * selected equipment slot, draws the four socket slots, opens the compose panel, sends mount,
 * remove and refine commands, and updates red-point markers. _mSelectedEquipIndex and
 * selectGemIndex are shared state; picking a socket sets selectGemIndex and rebuilds both the bag
 * list and the sockets through OnPackGemDataChange. Each rebuild pairs a Clear method with a
 * Refresh method so pooled objects go back to their pools before new ones are taken. Refining runs
 * as OnRefine sending a request, OnTempRefineData storing the returned four values in
 * tempRefineData, then OnSaveRefine sending them or OnCanelRefine dropping them.
 */
using System;
using static LogSystem;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core.Util;
using System.Linq;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Graph;
using Galletro.Client.Core.Data;
using Galletro.Client.Logic;
using Galletro.Client.Core.Object.Event;
using Galletro.Client.Core.Obj;
using Galletro.Client.Core.ClientCore;
using Galletro.Client.Core.Object;

public partial class CharacterMainPanel : PanelLogic
{
    #region 宝石镶嵌

    /// <summary>
    /// 刷新背包中的宝石UI
    /// </summary>
    private void RefreshPackGem()
    {
        // The list depends on both the selected equipment slot and the selected socket, so it has
        // to be rebuilt whenever either one changes.
        List<PackDataViewBaseItem> gemList = RefreshPackData(_mSelectedEquipIndex, selectGemIndex);
        if (gemList == null)
            return;

        for (int i = 0; i < gemList.Count; i++)
        {
            // A new SlotInfo per pass gives the button lambda below its own captured gem. That way
            // each "Button" mounts the gem in its own row and not the last one in the loop.
            SlotInfo info = new SlotInfo();
            info.itemInfo = gemList[i];
            GameObject packItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_EquipGemItem);
            Transform itemPoint = packItem.FindChild<Transform>("ItemPoint");
            Text nameText = packItem.FindChild<Text>("PropItem/textName");
            Text propText = packItem.FindChild<Text>("PropItem/Prop");
            Button btnMontUse = packItem.FindChild<Button>("Button");

            packItem.transform.AttachTo(gemScrollRect.content);
            packItem.gameObject.SetActive(true);
            NormalItem itemBase = UIManager.CreateNormalItem(gemList[i].itemInfo, gemList[i].StackNumber);
            // The lock marker compares the item's iLimitLevel with the role level. The gem is
            // still listed and its button is still bound; OnMountRequst checks the level again,
            // using iUpLevel.
            if (gemList[i].itemInfo.iLimitLevel > ObjectManager.mRole.mLevel)
            {
                itemBase.gemLock.SetActive(true);
            }
            info.item = itemBase;
            itemBase.transform.AttachTo(itemPoint);

            // Only the first base property is shown, as "name+value". If the list is null or
            // empty, the Prop text keeps whatever text the pooled prefab had before.
            List<object> infoList = UtilsProp.GetJewelBaseProperty(gemList[i].itemInfo.strID);
            if (infoList != null && infoList.Count > 0)
            {
                BasePackInfo baseInfo = infoList[0] as BasePackInfo;
                propText.text = UtilTools.StringBuilder(TextManager.GetUIString(baseInfo.ValueName), "+", baseInfo.ValueNum);
            }
            nameText.text = TextManager.GetNameString(gemList[i].itemInfo.strID);
            BindButton(btnMontUse, () =>
            {
                OnMountRequst(info.itemInfo);
            });
            // The icon and the row prefab are stored in two separate lists because ClearPackGem
            // returns them to two different pools.
            mDicBottomGemInfo.Add(info);
            mDicGemInfo.Add(packItem);
        }
    }

    /// <summary>
    /// 刷新背包界面中显示的宝石
    /// </summary>
    /// <param name="equipIndex">装备位置</param>
    /// <param name="gemIndex">镶嵌位置</param>
    /// <returns></returns>
    private List<PackDataViewBaseItem> RefreshPackData(int equipIndex, int gemIndex)
    {
        // typeList holds the IDs of gems already set in this equipment's sockets. Below it is used
        // to push gem types that are already mounted to the end of the list.
        List<string> typeList = Instance.Get<RoleEquipmentInfo>().GetBoxGemList(equipIndex);
        Dictionary<string, PackDataViewBaseItem> gemDic = ObjectManager.mRole.GetCertainJewel(equipIndex, gemIndex);
        Dictionary<int, List<PackDataViewBaseItem>> secondUseDic = new Dictionary<int, List<PackDataViewBaseItem>>();
        // Bag gems are grouped by the jewel template's iItemType. Entries with no itemInfo, or
        // with no jewel template, are dropped from the result.
        foreach (var item in gemDic)
        {
            if (item.Value.itemInfo != null)
            {
                JewelItemInfo jewelInfo = TemplateManager.GetTemplateData<JewelData>().GetTemplate(item.Value.itemInfo.strID);
                if (jewelInfo != null)
                {
                    if (!secondUseDic.ContainsKey(jewelInfo.iItemType))
                    {
                        secondUseDic.Add(jewelInfo.iItemType, new List<PackDataViewBaseItem>());
                    }
                    secondUseDic[jewelInfo.iItemType].Add(item.Value);
                }
            }
        }

        // Each type group is sorted highest level first, so the strongest gems lead within their
        // group.
        foreach (var item in secondUseDic)
        {
            item.Value.Sort(SortGemFunction);
        }

        List<PackDataViewBaseItem> returnbag = new List<PackDataViewBaseItem>();
        List<PackDataViewBaseItem> tempList = new List<PackDataViewBaseItem>();
        // Each group goes to returnbag, unless its type matches a mounted gem, in which case it
        // goes to tempList. Gems whose iUpLevel is above the role level are then moved from
        // returnbag to tempList one by one. Example: role level 40, groups A (unmounted) and B
        // (mounted), one A gem needing level 50. The result is the other A gems, then all of B,
        // then that A gem.
        foreach (var item in secondUseDic)
        {
            bool isPutList = false;
            for (int i = 0; i < typeList.Count; i++)
            {
                JewelItemInfo jewelInfo = TemplateManager.GetTemplateData<JewelData>().GetTemplate(typeList[i]);

                if (jewelInfo == null)
                {
                    continue;
                }

                if (item.Key == jewelInfo.iItemType)
                {
                    tempList.AddRange(item.Value);
                    isPutList = true;
                    break;
                }
            }

            if (!isPutList)
            {
                returnbag.AddRange(item.Value);
            }

            List<PackDataViewBaseItem> tempItemList = item.Value;
            for (int j = 0; j < tempItemList.Count; j++)
            {
                JewelItemInfo jewelInfo = TemplateManager.GetTemplateData<JewelData>().GetTemplate(tempItemList[j].itemInfo.strID);
                if (jewelInfo.iUpLevel > ObjectManager.mRole.mLevel)
                {
                    if (!tempList.Contains(tempItemList[j]))
                    {
                        tempList.Add(tempItemList[j]);
                    }
                    if (returnbag.Contains(tempItemList[j]))
                    {
                        returnbag.Remove(tempItemList[j]);
                    }
                }
            }
        }

        // tempList is appended last, so gems that can be mounted now come first. Gems of a mounted
        // type, or above the role's level, follow in the order they were collected.
        returnbag.AddRange(tempList);
        return returnbag;
    }

    /// <summary>
    /// Comparison for List.Sort. A higher iLevel sorts first (-1), and a lower iLevel returns 1. At
    /// equal level it returns -1 only when gem1 has the larger StackNumber, and 0 otherwise. If
    /// either template is missing it also returns 0.
    /// </summary>
    private int SortGemFunction(PackDataViewBaseItem gem1, PackDataViewBaseItem gem2)
    {
        JewelItemInfo gemInfo1 = TemplateManager.GetTemplateData<JewelData>().GetTemplate(gem1.itemInfo.strID);
        JewelItemInfo gemInfo2 = TemplateManager.GetTemplateData<JewelData>().GetTemplate(gem2.itemInfo.strID);

        if (gemInfo1 != null && gemInfo2 != null)
        {
            if (gemInfo1.iLevel > gemInfo2.iLevel)
            {
                return -1;
            }
            else if (gemInfo1.iLevel != gemInfo2.iLevel)
            {
                return 1;
            }
            else
            {
                if (gem1.StackNumber > gem2.StackNumber)
                {
                    return -1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// 清空界面中的宝石列表
    /// </summary>
    private void ClearPackGem()
    {
        // The icons came from UIManager.CreateNormalItem, so they go back under Prefab_NormalItem.
        // Then the row prefabs go back to Prefab_EquipGemItem, the pool RefreshPackGem popped them
        // from.
        for (int i = 0; i < mDicBottomGemInfo.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, mDicBottomGemInfo[i].item.gameObject);
        }
        mDicBottomGemInfo.Clear();
        for (int i = 0; i < mDicGemInfo.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_EquipGemItem, mDicGemInfo[i]);
        }
        mDicGemInfo.Clear();
    }

    /// <summary>
    /// 刷新身上装备列表上的镶嵌信息
    /// </summary>
    private void RefreshGemSlotsByIndex()
    {
        // Only the dictionary entries are dropped here, not the icons. Callers run ClearGemSlot
        // first so that the previous icons are recycled before the four slots are redrawn.
        _mDicTopGemInfo.Clear();
        SetGemSlotsByIndex(1);
        SetGemSlotsByIndex(2);
        SetGemSlotsByIndex(3);
        SetGemSlotsByIndex(4);
    }

    /// <summary>
    /// 设置镶嵌位置镶嵌信息
    /// </summary>
    /// <param name="gemIndex">对应的孔位位置</param>
    private void SetGemSlotsByIndex(int gemIndex)
    {
        // Slot objects are found by the names "GemItem1" to "GemItem4" under gemMountGrid,
        // matching the four calls above.
        Transform gemParent = gemMountGrid.FindChild(string.Format("GemItem{0}", gemIndex));
        Transform itemPoint = gemParent.FindChild("ItemPoint");
        GameObject itemBg = itemPoint.FindChild("BG").gameObject;
        Transform equipPropItem = gemParent.FindChild("PropItem");
        Text textName = equipPropItem.FindChild<Text>("textName");
        Text textProp = equipPropItem.FindChild<Text>("Prop");
        Button btnCostDown = equipPropItem.FindChild<Button>("MountBtn");
        Transform noMountIcon = gemParent.FindChild("NoMount");
        Transform redPoint = gemParent.FindChild("RedPoint");
        Button btnSelct = gemParent.FindChild<Button>("Button");
        // The shared selectBg highlight is moved under the selected slot and placed behind its
        // siblings. The click handler below repeats this so the highlight moves at once, before
        // the full rebuild runs.
        if (selectGemIndex == gemIndex)
        {
            selectBg.transform.AttachTo(gemParent);
            selectBg.transform.SetAsFirstSibling();
            selectBg.rectTransform.anchoredPosition = Vector2.zero;
            selectBg.gameObject.SetActive(true);
        }
        BindButton(btnSelct, () =>
        {
            selectGemIndex = gemIndex;
            selectBg.transform.AttachTo(gemParent);
            selectBg.transform.SetAsFirstSibling();
            selectBg.rectTransform.anchoredPosition = Vector2.zero;
            selectBg.gameObject.SetActive(true);
            OnPackGemDataChange();
        });
        // A null or empty ID means the socket is empty, which selects the second branch.
        string itemId = Instance.Get<RoleEquipmentInfo>().GetBoxGemItemId(_mSelectedEquipIndex, gemIndex);
        SlotInfo info = new SlotInfo();
        noMountIcon.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(itemId))
        {
            #region 目前镶嵌位置存在宝石

            itemBg.gameObject.SetActive(false);
            noMountIcon.gameObject.SetActive(false);
            redPoint.gameObject.SetActive(false);
            // UIManager.CreateNormalItem receives stack 0 here, while bag items are created with
            // their real StackNumber.
            JewelItemInfo itemInfo = UtilsProp.GetItemInfo(itemId) as JewelItemInfo;
            NormalItem itemBase = UIManager.CreateNormalItem(itemInfo, 0);
            itemBase.transform.AttachTo(itemPoint);
            info.item = itemBase;
            equipPropItem.gameObject.SetActive(true);

            List<object> infoList = UtilsProp.GetJewelBaseProperty(itemInfo.strID);
            if (infoList != null && infoList.Count > 0)
            {
                BasePackInfo baseInfo = infoList[0] as BasePackInfo;
                textProp.text = UtilTools.StringBuilder(TextManager.GetUIString(baseInfo.ValueName), "+", baseInfo.ValueNum);
            }
            textName.text = TextManager.GetNameString(itemInfo.strID);
            // The remove button sends the item, the selected equipment index and this socket
            // index. The display refreshes only when the data-change handler fires.
            BindButton(btnCostDown, () =>
            {
                MessageHandler.OnLogicExtireGem(itemInfo, _mSelectedEquipIndex, gemIndex);
            });

            // btnCompose and btnFastCompose are shared by all four slots. They are bound only on
            // the selected slot's pass, so they act on the highlighted socket.
            if (selectGemIndex == gemIndex)
            {
                BindButton(btnCompose, () =>
                {
                    OnCompoundEquipGem(itemInfo, gemIndex);
                });
                BindButton(btnFastCompose, () =>
                {
                    OnCompoundEquipGem(itemInfo, gemIndex, true);
                });
            }
            // Only filled sockets get an entry. ClearGemSlot therefore recycles icons only for
            // sockets that created one.
            _mDicTopGemInfo[gemIndex] = info;

            #endregion 目前镶嵌位置存在宝石
        }
        else
        {
            #region 目前镶嵌位置不存在宝石

            itemBg.gameObject.SetActive(true);
            equipPropItem.gameObject.SetActive(false);
            // On an empty socket, the red point is shown when the role owns a gem for this
            // equipment slot and socket.
            bool isHaveGem = ObjectManager.mRole.IsOwnGemByIndex(_mSelectedEquipIndex, gemIndex);
            noMountIcon.gameObject.SetActive(true);
            redPoint.gameObject.SetActive(isHaveGem);
            if (selectGemIndex == gemIndex)
            {
                // With nothing mounted there is no gem to upgrade. The compose buttons therefore
                // switch to the bag-based overload keyed by selectGemIndex.
                BindButton(btnCompose, () =>
                {
                    OnCompoundEquipGem(false);
                });
                BindButton(btnFastCompose, () =>
                {
                    OnCompoundEquipGem(true);
                });
            }

            #endregion 目前镶嵌位置不存在宝石
        }
    }

    /// <summary>
    /// 清空界面上的宝石列表
    /// </summary>
    private void ClearGemSlot()
    {
        // Each entry's icon returns to the NormalItem pool. The next RefreshGemSlotsByIndex
        // creates new icons for the filled sockets.
        foreach (var item in _mDicTopGemInfo)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.Value.item.gameObject);
        }
        _mDicTopGemInfo.Clear();
    }

    /// <summary>
    /// 获取镶嵌位置信息
    /// </summary>
    /// <param name="index">装备位置</param>
    /// <returns></returns>
    public string GetGemInfoByPart(int index)
    {
        // Builds the list of socket type names for an equipment position, such as "A、B、C、D", using
        // the Compose_SubTab<ID> name keys.
        string gemInfo = string.Empty;

        //再缓存一份宝石位置
        int[] gemPartInfo = new int[4];
        // Each use-position template has parallel lists: UseEquipPosList[k] pairs with
        // UseJewelPosList[k]. The 1-based socket found for this equipment position becomes a
        // 0-based array slot that stores the template ID.
        JewelUsePosTpl[] gemUsePos = TemplateManager.GetTemplateData<JewelUsePosData>().GetAll();
        for (int i = 0; i < gemUsePos.Length; i++)
        {
            if (gemUsePos[i].UseEquipPos.Contains(index.ToString()))
            {
                // Example: if index 3 is at position 1 of UseEquipPosList and UseJewelPosList[1]
                // is 2, then gemPartInfo[1] gets this template's ID.
                int gemIndex = gemUsePos[i].UseJewelPosList[gemUsePos[i].UseEquipPosList.IndexOf(index)] - 1;
                gemPartInfo[gemIndex] = gemUsePos[i].ID;
            }
        }

        bool isFirst = true;
        // All four array slots are joined, including any left at 0. The first name has no
        // separator and each later one is prefixed with "、".
        for (int i = 0; i < gemPartInfo.Length; i++)
        {
            if (isFirst)
            {
                string gemID = TextManager.GetNameString(string.Format("Compose_SubTab{0}", gemPartInfo[i]));
                gemInfo = string.Format("{0}{1}", gemInfo, gemID);
                isFirst = false;
            }
            else
            {
                string gemID = TextManager.GetNameString(string.Format("Compose_SubTab{0}", gemPartInfo[i]));
                gemInfo = string.Format("{0}、{1}", gemInfo, gemID);
            }
        }
        return gemInfo;
    }

    /// <summary>
    /// 合成宝石
    /// </summary>
    /// <param name="jiInfo"></param>
    /// <param name="gemIndex"></param>
    private void OnCompoundEquipGem(JewelItemInfo jiInfo, int gemIndex = 0, bool bFast = false)
    {
        // A null jewel or one with an empty ID shows the GemMount_Error4 text instead of opening
        // the panel.
        if (jiInfo == null || string.IsNullOrEmpty(jiInfo.strID))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GemMount_Error4"));
            return;
        }

        // The compose panel receives the mounted gem with stack 1 and its equipment and socket
        // position. The bFast flag picks the panel mode.
        PackDataViewJewelItem jewelInfo = new PackDataViewJewelItem();
        jewelInfo.stackNumber = 1;
        jewelInfo.partIndex = _mSelectedEquipIndex;
        jewelInfo.gemIndex = gemIndex;
        jewelInfo.itemInfo = jiInfo;
        UIManager.CreatePanel<ComposePanel>(true, jewelInfo, bFast);
    }

    /// <summary>
    /// 一键合成宝石
    /// </summary>
    /// <param name="bFast">true: 一键合成高级宝石；false:合成宝石</param>
    private void OnCompoundEquipGem(bool bFast)
    {
        //先遍历获取背包里面的宝石
        var gemsInbag = Instance.Get<PackageDataView>().GetCertainKindOfItems(ItemInfoType.Jewel);
        // With no jewels in the bag at all, both modes stop here with the GemMount_Error4 text.
        if (gemsInbag.Count <= 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GemMount_Error4"));
            return;
        }

        if (bFast)
        {
            // The fast path looks for the use-position template whose paired socket for the
            // selected equipment equals selectGemIndex. It then queries the level-3 jewel of that
            // template's type to open the compose panel. If no template matches, nothing opens.
            JewelUsePosTpl[] gemUsePos = TemplateManager.GetTemplateData<JewelUsePosData>().GetAll();
            for (int i = 0; i < gemUsePos.Length; i++)
            {
                if (gemUsePos[i].UseEquipPosList.Contains(_mSelectedEquipIndex))
                {
                    int index = gemUsePos[i].UseEquipPosList.IndexOf(_mSelectedEquipIndex);
                    if (gemUsePos[i].UseJewelPosList[index] == selectGemIndex)
                    {
                        int tempId = gemUsePos[i].ID;
                        JewelItemInfo jiInfo = TemplateManager.GetTemplateData<JewelData>().Query(info => { return info.iLevel == 3 && info.iItemType == tempId; });
                        PackDataViewBaseItem jewelInfo = new PackDataViewBaseItem();
                        jewelInfo.itemInfo = jiInfo;
                        UIManager.CreatePanel<ComposePanel>(true, jewelInfo, true);
                        break;
                    }
                }
            }
        }
        else
        {
            // The normal path opens the compose panel on the first jewel in the bag's jewel
            // collection.
            UIManager.CreatePanel<ComposePanel>(true, gemsInbag.Values.First(), false);
        }
    }

    /// <summary>
    /// 请求镶嵌
    /// </summary>
    /// <param name="bastItem">镶嵌物品</param>
    private void OnMountRequst(PackDataViewBaseItem bastItem)
    {
        JewelItemInfo jewelInfo = bastItem.itemInfo as JewelItemInfo;

        #region 镶嵌前条件检测

        // The level is read from the current player's "Level" property, starting at 1 as a default
        // for the ref argument.
        IGameSceneObject player = Instance.Get<Game>().GetCore().GetCurrentPlayer();
        int playerLvl = 1;
        player.QueryPropInt("Level", ref playerLvl);

        // Order of checks: level first, then duplicate type, then copper. Each failure shows its
        // own text and stops before anything is sent.
        if (playerLvl < jewelInfo.iUpLevel)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GemMount_Error1"));
            return;
        }

        List<string> typeList = Instance.Get<RoleEquipmentInfo>().GetBoxGemList(_mSelectedEquipIndex);
        // A gem whose iItemType matches any gem already mounted on this equipment is refused with
        // GemMount_Error2. Socket IDs with no template are skipped.
        for (int i = 0; i < typeList.Count; i++)
        {
            JewelItemInfo gemInfo = TemplateManager.GetTemplateData<JewelData>().GetTemplate(typeList[i]);

            if (gemInfo == null)
            {
                continue;
            }

            if (jewelInfo.iItemType == gemInfo.iItemType)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GemMount_Error2"));
                return;
            }
        }

        #endregion 镶嵌前条件检测

        #region 发送给C++，继续镶嵌条件检测

        // The third argument of HaveEnoughMoney is passed as true for copper here, as it is for
        // both currencies in OnRefine.
        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, jewelInfo.iMountCost, true))
        {
            // The use-position template is looked up by the item type. Its UseEquipPosList index
            // for the selected equipment picks the socket number sent with the bag index.
            JewelUsePosTpl jewelUsePos = TemplateManager.GetTemplateData<JewelUsePosData>().GetTemplate(bastItem.itemInfo.iItemType);
            int gemIndex = jewelUsePos.UseEquipPosList.IndexOf(_mSelectedEquipIndex);
            MessageHandler.OnLogicGemMount(bastItem.index, _mSelectedEquipIndex, jewelUsePos.UseJewelPosList[gemIndex]);
        }
        #endregion 发送给C++，继续镶嵌条件检测
    }

    /// <summary>
    /// 界面上宝石改变的响应
    /// 针对镶嵌界面，只需刷新相应的部位，不需要全部刷新
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="item"></param>
    private void OnGemSlotsDataChange(RecordMode mode, int key, EquipRecordItem item)
    {
        // Only the socket area is rebuilt here; the bag list stays as it is. ChangeEquipByIndex is
        // then called with the record key on the panel instance that UIManager holds.
        ClearGemSlot();
        RefreshGemSlotsByIndex();

        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().ChangeEquipByIndex(key);
        }
    }

    /// <summary>
    /// 界面上背包中宝石列表改变的响应
    /// </summary>
    private void OnPackGemDataChange()
    {
        // Both areas are cleared and rebuilt, bag list first and then sockets. This covers both a
        // change to the bag and a change of selectGemIndex from a slot click.
        ClearPackGem();
        RefreshPackGem();
        ClearGemSlot();
        RefreshGemSlotsByIndex();
    }
    #endregion
    #region 红点

    /// <summary>
    /// 初始化装备红点
    /// </summary>
    public void InitRedPoint()
    {
        // UpdateRedPoints is registered as the tipper's panel action and the current state is
        // requested. InitCastRedPoint and UpdateFuncRedPoints use tipper, so this has to run
        // first.
        tipper = (RedPoint.EquipRedPointTipper)Instance.Get<RedPointTiperManager>().GetRedPointTipper(
            RedPointTiperManager.RedPointTippperKind.EquipRedPointTipper);

        if (tipper != null)
        {
            tipper.SetPanelAction(UpdateRedPoints);
            tipper.GetRedPointsState();
        }
    }

    public void InitCastRedPoint(int index)
    {
        // The cast node is taken from tipper's children. UpdateCastRedPoints is registered on it
        // and then ForceRefresh is called.
        castTipper = (RedPoint.EquipCastRedPointTipper)GetCastTipper(index);
        if (castTipper != null)
        {
            castTipper.SetPanelAction(UpdateCastRedPoints);
            castTipper.ForceRefresh();
        }
    }

    /// <summary>
    /// 清理红点
    /// </summary>
    public void ClearRedPoint()
    {
        if (tipper != null)
        {
            // The actions are cleared so that the tippers stop calling into this panel; the tipper
            // objects themselves are kept.
            tipper.SetPanelAction(null);
        }
        if (castTipper != null)
        {
            castTipper.SetPanelAction(null);
        }
    }

    /// <summary>
    /// 更新红点
    /// </summary>
    public void UpdateRedPoints(bool[] stateBools)
    {
        // stateBools is flat, with funcRedPoints.Length entries for each equipment slot. Slot i
        // uses index i * funcRedPoints.Length + j. Example: with 3 function points, slot 2 (i = 1)
        // reads entries 3 to 5. Only the selected slot drives funcRedPoints; every slot's redPoint
        // is on when any of its entries is true.
        for (int i = 0; i < redPoints.Length; i++)
        {
            bool parentState = false;
            for (int j = 0; j < funcRedPoints.Length; j++)
            {
                if (_mSelectedEquipIndex == i + 1)
                {
                    funcRedPoints[j].SetActive(stateBools[i * funcRedPoints.Length + j]);
                }

                if (stateBools[i * funcRedPoints.Length + j])
                {
                    parentState = true;
                }
            }
            redPoints[i].SetActive(parentState);
        }
    }

    public void UpdateCastRedPoints(List<bool> redList, PackDataViewBaseItem itemInfo)
    {
        // Updates coming for equipment other than the selected one are ignored; the position is
        // derived from the item's strEquipType.
        if (_mSelectedEquipIndex != UtilsProp.GetEquipPosition(((EquipItemInfo)itemInfo.itemInfo).strEquipType))
            return;

        // The summary point is turned off first, then turned back on if any entry in redList is
        // true. redList is read by the same indexes as castRedPointList.
        castSelectRedPoint.gameObject.SetActive(false);
        for (int i = 0; i < castRedPointList.Count; i++)
        {
            castRedPointList[i].gameObject.SetActive(redList[i]);
            if (redList[i] && castSelectRedPoint != null)
            {
                castSelectRedPoint.gameObject.SetActive(true);
            }
        }
    }

    public void UpdateFuncRedPoints(NormalItem normalItem, int equipIndex)
    {
        // Both arguments are ignored; the tipper's red-point state is simply requested again.
        tipper.GetRedPointsState();
    }

    private RedPoint.RPTTreeNode GetCastTipper(int index)
    {
        // Maps equipment index to a child index of tipper: index 1 gives 2, and index 3 gives (3 -
        // 1) * 5 + 2 = 12.
        int typeIndex = (index - 1) * 5 + 2;
        return tipper.GetChild<RedPoint.RPTTreeNode>(typeIndex);
    }
    #endregion

    /// <summary>
    /// 刷新精炼属性
    /// </summary>
    /// <param name="normalItem"></param>
    /// <param name="equipIndex"></param>
    private void OnShowRefineProp(NormalItem normalItem, int equipIndex)
    {
        // An empty equipment slot shows the not-refinable part and leaves the selection effect and
        // _mSelectedEquipIndex unchanged.
        PackDataViewBaseItem equipItem = Instance.Get<RoleEquipmentInfo>()
            .GetEquipDataByIndex(equipIndex);

        if (equipItem == null)
        {
            _mRefinePart.SetActive(false);
            _mNotRefinePart.SetActive(true);
            return;
        }

        _mRefinePart.SetActive(true);
        _mNotRefinePart.SetActive(false);

        _mEquipSelectedEff.transform.AttachTo(normalItem.transform);
        _mEquipSelectedEff.gameObject.SetActive(true);
        // The previous refine icon is returned to the pool before a new one is created, so
        // repeated selections reuse pooled icons.
        if (strEquipItem2 != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, strEquipItem2.gameObject);
        }
        strEquipItem2 = UIManager.CreateNormalItem(equipItem.itemInfo, 1);

        strEquipItem2.transform.AttachTo(strRefinePoint);

        UIHelp.ShowLimitLevel(lblRefineItemLv, equipItem.itemInfo.iLimitLevel);
        textRefineItemName.text = ObjectManager.mRole.GetColorName(equipItem.itemInfo);

        int strengthLv = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(equipIndex);  // 强化等级
        // The selection is stored here, and the later refine, save and OnTempRefineData calls read
        // it.
        _mSelectedEquipIndex = equipIndex;
        // Refining is shown only for Orange quality at a strength level of at least
        // stengthRefineLvMin. A lower level or another quality shows the not-refinable part
        // instead.
        if (equipItem.itemInfo.quality == ItemQuality.Orange
            && strengthLv >= stengthRefineLvMin)
        {
            _mNotRefinePart.SetActive(false);
            _mRefinePart.SetActive(true);
            ShowAllInfo(strengthLv);
            RefineApplyRecordItem item = new RefineApplyRecordItem();
            // OnRefineRecordChanged is called with an ADD of a new, empty record at key 0.
            // OnCanelRefine then resets the buttons and lock display for the newly selected
            // equipment.
            OnRefineRecordChanged(RecordMode.ADD, 0, item);
            OnCanelRefine();
        }
        else
        {
            _mNotRefinePart.SetActive(true);
            _mRefinePart.SetActive(false);
        }
    }

    /// <summary>
    /// 刷新精炼相关信息
    /// </summary>
    /// <param name="strengthLv"></param>
    private void ShowAllInfo(int strengthLv)
    {
        // Both cost displays are rebuilt from the same inputs: mRefineNum, the strength level, the
        // lock rate and the current copper or gold. mRefineNum is incremented in OnTempRefineData
        // before this runs again.
        int lockConsumeRate = GetLockConsumeRate();

        //刷新两种消耗
        ClearRefineCostItems();
        gaoJiCopperInfo = new EquipRefineConsume(refineCopperID, _mRefineLeftItemCost2, false);
        gaoJiCopperInfo.OnRefresh(mRefineNum, strengthLv, ChooseRefineType.GaoJi, RefineConsumeType.GaoJiCopper, (int)ObjectManager.mRole.moneyData.MCopper, lockConsumeRate, false);

        zhiZunYuanbaoInfo = new EquipRefineConsume(refineYuanBaoID, _mRefineRightCost, false);
        zhiZunYuanbaoInfo.OnRefresh(mRefineNum, strengthLv, ChooseRefineType.ZhiZun, RefineConsumeType.ZhiZunYuanBao, (int)ObjectManager.mRole.moneyData.MGold, lockConsumeRate, false);
    }

    /// <summary>
    /// 设置装备精炼信息
    /// </summary>
    /// <param name="index"></param>
    /// <param name="packinfo"></param>
    /// <param name="isFirst"></param>
    public void OnSetEquInfo(int index, PackDataViewBaseItem packinfo, bool isFirst)
    {
        // The strength level picks the refine ID for this equipment index. An empty ID leaves the
        // existing property rows as they are.
        int equLv = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(index);
        _mlblRefineCastLv.text = string.Format(TextManager.GetString("RefinePanel_CastLv"), equLv);

        CRoleObject role = ObjectManager.mRole;
        if (role == null)
        {
            LogSystem.LogWarning("refineExecutor.cs  Main role is missing!!!");
            return;
        }

        string refineId = string.Empty;
        refineId = TemplateManager.GetTemplateData<IndexStrenLevelData>().GetRefineIDInfo(equLv.ToString(), index);
        if (string.IsNullOrEmpty(refineId) == false)
        {
            // Rows are rebuilt from the property names for the role's job, one pooled row per Pos
            // entry. _mRefinePropItems keeps them so they can be cleared and SetHideOnClickCancel
            // can reach them.
            RefinePropName refineProp = ObjectManager.mRole.GetItemInfoByJob(index.ToString(), role.job);
            ClearRefinePropItems();
            for (int j = 0; j < refineProp.Pos.Length; j++)
            {
                GameObject item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_RefinePropItem);
                _mRefinePropItems.Add(item);

                item.gameObject.transform.AttachTo(_mRefinePropGrid);
                item.gameObject.SetActive(true);

                Text propName = item.FindChild<Text>("PropName");
                if (propName != null)
                {
                    string name = refineProp.Pos[j];
                    if (string.IsNullOrEmpty(name) == false)
                    {
                        propName.text = TextManager.GetString(name);
                    }
                    else
                    {
                        propName.text = string.Empty;
                    }
                }
                Slider expSlider = item.FindChild<Slider>("ExpSlider");
                if (expSlider != null)
                {
                    string[] tempstr = new[] { string.Empty, string.Empty, string.Empty, string.Empty };
                    RefineRangeTpl refineRange = TemplateManager.GetTemplateData<RefineRangeData>().GetTemplate(refineId);
                    if (refineRange != null)
                    {
                        // Range[j] is written as "min-max". For example "10-50" sets the slider
                        // range to 10 to 50 and the text to "value/50".
                        tempstr = UtilTools.Split(refineRange.Range[j], '-');
                    }

                    expSlider.minValue = int.Parse(tempstr[0]);
                    expSlider.maxValue = int.Parse(tempstr[1]);

                    // oldDataDict keyed by equipment index holds the saved refine values. Without
                    // an entry, the slider and the text start at 0.
                    if (oldDataDict.ContainsKey(index))
                    {
                        expSlider.value = oldDataDict[index].GetRefine(j);
                    }
                    else
                    {
                        expSlider.value = 0;
                    }

                    Text curNum = item.FindChild<Text>("PropNowNum");
                    if (curNum != null)
                    {
                        // _mPropNowValue and _mPropUpValue are filled in row order, so index j
                        // lines up with _mRefinePropItems[j] and with refineData[j].
                        _mPropNowValue.Add(curNum);
                        if (oldDataDict.ContainsKey(index))
                        {
                            curNum.text = string.Format("{0}/{1}", oldDataDict[index].GetRefine(j), Convert.ToInt32(tempstr[1]));
                        }
                        else
                        {
                            curNum.text = string.Format("{0}/{1}", 0, Convert.ToInt32(tempstr[1]));
                        }
                    }
                }
                ShowLocks(j, item);
                _mPropUpValue.Add(item.FindChild<Text>("PropNewNum"));
            }
        }
    }

    public void SetHideOnClickCancel()
    {
        // Works only on the first four rows and needs at least four to exist. It shows "UnLock"
        // where blLockStates is 0, hides each new-value text and re-enables each lock button.
        if (_mRefinePropItems == null || _mRefinePropItems.Count < 4)
        {
            return;
        }
        for (int j = 0; j < 4; j++)
        {
            Button lockBtn = _mRefinePropItems[j].FindChild<Button>("Lock");

            if (blLockStates[j] == 0)
            {
                GameObject gb = _mRefinePropItems[j].FindChild("UnLock");
                gb.gameObject.SetActive(true);
            }
            _mPropUpValue[j].gameObject.SetActive(false);

            lockBtn.enabled = true;
        }
    }

    //刷新精炼消耗方式
    private void OnSelectedCost(bool isOn, ChooseRefineType type)
    {
        // Only a toggle turning on changes the mode. mNowRefineType then decides which cost panel
        // is shown and which currency OnRefine checks.
        if (isOn)
        {
            if (type == ChooseRefineType.GaoJi)
            {
                _mRefineLeftCost.gameObject.SetActive(true);
                _mRefineRightCost.gameObject.SetActive(false);
                mNowRefineType = ChooseRefineType.GaoJi;
            }
            else if (type == ChooseRefineType.ZhiZun)
            {
                _mRefineLeftCost.gameObject.SetActive(false);
                _mRefineRightCost.gameObject.SetActive(true);
                mNowRefineType = ChooseRefineType.ZhiZun;
            }
        }
    }

    //精炼
    private void OnRefine()
    {
        //根据类型判断是否可以精炼操作
        switch (mNowRefineType)
        {
            // GaoJi checks copper against gaoJiCopperInfo.costCount, and ZhiZun checks gold
            // against zhiZunYuanbaoInfo.costCount. A shortfall returns before anything is sent.
            case ChooseRefineType.GaoJi:
                {
                    if (!ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, gaoJiCopperInfo.costCount, true))
                    {
                        return;
                    }

                    break;
                }
            case ChooseRefineType.ZhiZun:
                {
                    if (!ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, zhiZunYuanbaoInfo.costCount, true))
                    {
                        return;
                    }

                    break;
                }
            default:
                LogSystem.LogWarning("not find  mNowRefineType ! StrengthenPanel.RefineExecutor.OnClick ");
                break;
        }

        // The mode is sent as its int value together with the selected equipment. The proposed
        // values come back through OnTempRefineData.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_Refine_Click, (int)mNowRefineType, _mSelectedEquipIndex);
    }

    //保存
    private void OnSaveRefine()
    {
        // Sends the four values held in tempRefineData, so OnTempRefineData must have filled them
        // for this equipment first.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_Refine_SAVE_Click, _mSelectedEquipIndex, tempRefineData.refineData[0], tempRefineData.refineData[1], tempRefineData.refineData[2], tempRefineData.refineData[3]);

        SetHideOnClickCancel();

        _mRefineBtn.gameObject.SetActive(true);
        _mRefineSaveBtn.gameObject.SetActive(false);
        _mRefineCancalBtn.gameObject.SetActive(false);
    }

    //取消
    private void OnCanelRefine()
    {
        // Puts the buttons back to the single refine button and restores the lock and new-value
        // rows; tempRefineData is left as it is.
        _mRefineBtn.gameObject.SetActive(true);
        _mRefineSaveBtn.gameObject.SetActive(false);
        _mRefineCancalBtn.gameObject.SetActive(false);
        SetHideOnClickCancel();
    }

    private void OnTempRefineData(int nid, VarList args, object context)
    {
        // Each button is null-checked separately; when a button exists, save and cancel replace
        // refine while a proposal is pending.
        if (_mRefineBtn != null)
        {
            _mRefineBtn.gameObject.SetActive(false);
        }
        if (_mRefineSaveBtn != null)
        {
            _mRefineSaveBtn.gameObject.SetActive(true);
        }
        if (_mRefineCancalBtn != null)
        {
            _mRefineCancalBtn.gameObject.SetActive(true);
        }
        //接受四条属性锁定,保存举措为当前装备位置+属性,刷新左边属性值，根据设定接受刷新值 新增次数，等级
        int index = 0;
        // args are read in order: the equipment index first, then the four proposed values.
        tempRefineData.index = args.GetInt32(index++);

        tempRefineData.refineData[0] = args.GetInt32(index++);
        tempRefineData.refineData[1] = args.GetInt32(index++);
        tempRefineData.refineData[2] = args.GetInt32(index++);
        tempRefineData.refineData[3] = args.GetInt32(index++);

        List<int> subRefinData = new List<int>();
        // Each delta is the new value minus the saved one, for example new 30 and old 25 gives 5.
        // Without saved data for this equipment, the raw values are used as deltas.
        if (oldDataDict.ContainsKey(_mSelectedEquipIndex))
        {
            for (int i = 0; i < 4; i++)
            {
                subRefinData.Add(tempRefineData.refineData[i] - oldDataDict[_mSelectedEquipIndex].GetRefine(i));
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                subRefinData.Add(tempRefineData.refineData[i]);
            }
        }


        // mRefineNum counts refines, and ShowAllInfo reads it when it recomputes both costs before
        // the deltas are shown.
        mRefineNum += 1;
        int strengthLv = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(_mSelectedEquipIndex);
        ShowAllInfo(strengthLv);
        ShowRefineAndUpdata(subRefinData);
    }
}
