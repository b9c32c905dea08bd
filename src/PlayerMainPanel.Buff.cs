/*
 * Drives the player HUD's buff display and status readouts. Each buff shown gets two pooled
 * objects, a small icon under the buff or debuff container and a row in the buff list, both stored
 * in dictionaries keyed by the buff's data instance; the event buff keeps its own pair.
 * AddTimerListener seeds these from buffs that already exist, then subscribes BuffAddCallBack and
 * OnBufferRemove to BufferDataView's add and remove events. String-keyed timers drive each buff's
 * countdown and the fill overlay for the first queued debuff. InitRoleInfo binds role properties
 * to HP, experience, level, VIP and other handlers; UnInitRoleInfo unbinds the same set, and
 * CloseCharacterPanel tears down the buff side.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Map;
using UnityEngine.UI;
using Galletro.Item;
using DG.Tweening;
using Galletro.ChatSystem;
using Galletro.GuildWar;
using Galletro.Quest;
using Galletro.UIModulesData;

// 拥有功能：等级，血量，经验，wifi强弱
public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// Each pooled object is recycled and its dictionary cleared before both prefab pools are
    /// destroyed, so nothing still points into a pool that no longer exists; the BufferDataView
    /// callbacks are detached last.
    /// </summary>
    void CloseCharacterPanel()
    {
        //移除eventBuffPrefab
        foreach (var data in eventBuffPrefabItemDic)
        {
            UIManager.RecycleCommonUI<BuffPrefabInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab, data.Value.gameObject);
        }
        eventBuffPrefabItemDic.Clear();
        //移除eventBuffitem
        foreach (var data in eventBuffItemDic)
        {
            UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem, data.Value.gameObject);
        }
        eventBuffItemDic.Clear();
        // buffObjList, curBuffDic and curDeBuffDic store GameObjects directly, while the two event
        // buff dictionaries store components, which is why only the first two loops use
        // .gameObject.
        foreach (var data in buffObjList)
        {
            UIManager.RecycleCommonUI<BuffPrefabInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab, data.Value);
        }
        buffObjList.Clear();
        foreach (var data in curBuffDic)
        {
            UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem, data.Value);
        }
        curBuffDic.Clear();
        foreach (var data in curDeBuffDic)
        {
            UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem, data.Value);
        }
        curDeBuffDic.Clear();
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_BuffItem);
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_BuffPrefab);
        // Without this, later add or remove events from BufferDataView would keep filling the
        // dictionaries that were just cleared.
        RemoveBufferCallbacks();
    }

    /// <summary>
    /// Shows the single event buff. Any previous event icon and row are recycled first, so at most
    /// one pair exists. args[0] must be an EventBuffRecordItem, but both entries are keyed by the
    /// role's current eventBuffData.buffKey rather than by anything in the record.
    /// </summary>
    public void EventBuffAddCallBack(params object[] args)
    {
        RecycleEventBuff();
        EventBuffRecordItem record= (EventBuffRecordItem)args[0];
        BuffItemInfo buffItem = UIManager.LoadCommonUIs<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem);
        buffItem.gameObject.SetActive(true);
        buffItem.transform.AttachTo(buffContainer);
        buffItem.Open(record);
        eventBuffItemDic[ObjectManager.mRole.eventBuffData.buffKey] = buffItem;

        BuffPrefabInfo buffPrefab = UIManager.LoadCommonUIs<BuffPrefabInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab);
        buffPrefab.transform.AttachTo(buffListContent.transform);
        buffPrefab.gameObject.SetActive(true);
        buffPrefab.Open(record);
        eventBuffPrefabItemDic[ObjectManager.mRole.eventBuffData.buffKey] = buffPrefab;
        // buffCount adds one extra row of height in SetBgSize for the event buff row, which is not
        // counted in buffObjList; with 2 regular rows the background becomes 100 * (2 + 1) = 300
        // high.
        buffCount = 1;
        SetBgSize(buffObjList.Count);
    }

    public void RecycleEventBuff()
    {
        foreach (var buff in eventBuffPrefabItemDic)
        {
            UIManager.RecycleCommonUI<BuffPrefabInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab, buff.Value.gameObject);
        }
        eventBuffPrefabItemDic.Clear();
        foreach (var buff in eventBuffItemDic)
        {
            UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem, buff.Value.gameObject);
        }
        eventBuffItemDic.Clear();
    }
    /// <summary>
    /// The list container and the background Image on rootNode are switched together so the
    /// background never shows without the list.
    /// </summary>
    void ShowBuffContainer(bool visible)
    {
        buffListContainer.SetActive(visible);
        rootNode.GetComponent<Image>().enabled = visible;
    }

    /// <summary>
    /// Runs once. It seeds the UI with buffs that already exist, subscribes to future add and
    /// remove events, then unregisters itself from UtilTools.CorrectionTime so a later correction
    /// cannot subscribe the handlers twice.
    /// </summary>
    private void AddTimerListener(object[] args)
    {
        AddBuffFirstTime();
        Instance.Get<BufferDataView>().mBuffAdd.AppendCalls(BuffAddCallBack);
        Instance.Get<BufferDataView>().mBuffRemove.AppendCalls(OnBufferRemove);
        UtilTools.CorrectionTime.RemoveCalls(AddTimerListener);
    }

    /// <summary>
    /// 添加中途加入用户buff
    /// </summary>
    private void AddBuffFirstTime()
    {
        // Only the first event buff record is shown, matching EventBuffAddCallBack, which keeps
        // one pair.
        if (ObjectManager.mRole.eventBuffData.GetAllData().Count > 0)
        {
           EventBuffAddCallBack(ObjectManager.mRole.eventBuffData.GetAllData().Values.ToList()[0]);
        }
        //策划要求死亡的时候，进这个地图也显示死亡buff
        if (Instance.Get<BufferDataView>().IsContainerDebuff("Buff_Prisoner_01") || Instance.Get<BufferDataView>().IsContainerDebuff("Buff_Prisoner_02"))
        {
            // The prompt appears only on the first entry into the scene, because
            // ShowClearDebuffByUseItem returns early otherwise.
            ShowClearDebuffByUseItem();
           
        }

        Galletro.Client.Core.IGameView testview = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetView("8");//Bufffer
        // If the view is not found, no existing buffs are seeded and only later add events fill
        // the UI.
        if (testview != null)
        {
            int Cap = testview.GetCapacity();
            // Slots are looked up by their index as a string, for indices 1 through Cap - 1; a
            // slot with no object returns null and is skipped.
            for(int i = 1; i <Cap ; i++)
            {
                Galletro.Client.Core.IGameObject testobject = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetViewObject("8", i.ToString());
                if (testobject != null)
                {
                    string bufferid = string.Empty;
                    // Only objects with a Config string are used, and that string serves as the
                    // template id for the client template lookup.
                    if (testobject.QueryPropString("Config", ref bufferid))
                    {
                        BufferDataViewObjectItem info =null;
                        // An entry already known under this object's ident is updated in place
                        // with LifeTime, AddTime and slot index, so the same instance stays the
                        // key in curBuffDic, curDeBuffDic and buffObjList.
                        if(Instance.Get<BufferDataView>().buffDataViewObjectItems.TryGetValue(testobject.GetIdent(),out info))
                        {
                            testobject.QueryPropInt("LifeTime", ref info.miLifeTime);
                            testobject.QueryPropInt64("AddTime", ref info.mlAddTime);
                            info.objIndex = i;
                            info.bufferClient = TemplateManager.GetTemplateData<BufferClientData>().GetTemplate(bufferid);
                            // Known entries are passed on even if their template hides them;
                            // BuffAddCallBack drops those with IfShowOnUI 0 itself.
                            BuffAddCallBack(info);
                        }
                        else
                        {
                            // A new entry also records bufferID, which the in-place update above
                            // leaves as it was.
                            info = new BufferDataViewObjectItem();
                            testobject.QueryPropInt("LifeTime", ref info.miLifeTime);
                            testobject.QueryPropInt64("AddTime", ref info.mlAddTime);
                            info.objIndex = i;
                            info.bufferID = bufferid;
                            info.bufferClient = TemplateManager.GetTemplateData<BufferClientData>().GetTemplate(bufferid);
                            // A buff whose template hides it from the UI is never added to
                            // buffDataViewObjectItems. The scan then moves on to the next slot.
                            if (info.bufferClient.IfShowOnUI == 0)
                            {
                                continue;
                            }
                            Instance.Get<BufferDataView>().buffDataViewObjectItems.Add(testobject.GetIdent(),info);
                            BuffAddCallBack(info);
                        }
                    }
                }
            }

            
        }
    }


    /// <summary>
    /// buff移除
    /// </summary>
    /// <param name="args"></param>
    public void OnBufferRemove(params object[] args)
    {
        // Removal works by instance identity, so this must be the same object that was passed to
        // BuffAddCallBack; any other argument type is ignored.
        BufferDataViewObjectItem data = args[0] as BufferDataViewObjectItem;
        if (data == null)
        {
            return;
        }

        // BuffAddType 0 means a buff and any other value a debuff, the same split BuffAddCallBack
        // uses when choosing a container.
        if (data.bufferClient.BuffAddType == 0)
        {
            if (curBuffDic.ContainsKey(data))
            {
                UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem, curBuffDic[data]);
                curBuffDic.Remove(data);
            }

        }
        else
        {
            if (curDeBuffDic.ContainsKey(data))
            {
                UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem, curDeBuffDic[data]);
                curDeBuffDic.Remove(data);
            }

            // A debuff also leaves the effect queue. The effect timer is keyed by EffectBg, so
            // debuffs with the same EffectBg share one timer, and removing one stops the overlay
            // for all of them.
            if (buffEffectList.Contains(data))
            {
                buffEffectList.Remove(data);
            }

            if (TimerManager.IsHaveTimer(UtilTools.StringBuilder("buff_effect", data.bufferClient.EffectBg)))
            {
                TimerManager.Destroy(UtilTools.StringBuilder("buff_effect", data.bufferClient.EffectBg));
                debuffObj.SetActive(false);
            }


        }
        // RecyclePrefab removes the list row; its icon lookups find nothing for this key, because
        // the branch above already removed it.
        RecyclePrefab(data);
    }


    /// <summary>
    /// Recycles the list row and any icon still mapped to data, hides the list when no rows remain,
    /// and resizes the background to the row count plus buffCount.
    /// </summary>
    private void RecyclePrefab(BufferDataViewObjectItem data)
    {
        GameObject buffObj;
        if (buffObjList.TryGetValue(data, out buffObj))
        {
            UIManager.RecycleCommonUI<BuffPrefabInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab, buffObj);
            buffObjList.Remove(data);
        }
        if (curBuffDic.TryGetValue(data, out buffObj))
        {
            UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab, buffObj);
            curBuffDic.Remove(data);
        }
        if (curDeBuffDic.TryGetValue(data, out buffObj))
        {
            UIManager.RecycleCommonUI<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab, buffObj);
            curDeBuffDic.Remove(data);
        }
        // The activeInHierarchy check skips a SetActive call when the list is already hidden.
        if (buffObjList.Count <= 0 && buffListContainer.activeInHierarchy)
        {
            buffListContainer.SetActive(false);
        }
        SetBgSize(buffObjList.Count);
    }

    /// <summary>
    /// Creates or refreshes the icon and list row for one buff. It does nothing when the argument
    /// is null, when UtilTools.SynTimer is false, when remianTime is 0 or less, when there is no
    /// client template, or when the template has IfShowOnUI 0.
    /// </summary>
    private void BuffAddCallBack(params object[] args)
    {

        if (args[0] == null)
        {
            return;
        }
        if (!UtilTools.SynTimer)
        {
            return;
        }
        BufferDataViewObjectItem pData = args[0] as BufferDataViewObjectItem;
        if (pData.remianTime <= 0)
        {
            return;
        }

        if (pData.bufferClient == null)
        {
            return;
        }
        //is show buff
        if (pData.bufferClient.IfShowOnUI == 0)
        {
            return;
        }
        GameObject obj;
        if (pData.bufferClient.BuffAddType == 0)
        {
            // An icon already mapped to this data is reused, so a repeated add refreshes the icon
            // rather than creating a second one.
            if (curBuffDic.ContainsKey(pData))
            {
                obj = curBuffDic[pData];
            }
            else
            {
                obj = UIManager.LoadCommonUIs<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem).gameObject;
                curBuffDic[pData] = obj;
            }
            // AttachTo also runs for a reused icon, which puts it back under buffContainer.
            obj.transform.AttachTo(buffContainer);
        }
        else
        {
            if (curDeBuffDic.ContainsKey(pData))
            {
                obj = curDeBuffDic[pData];
            }
            else
            {
                obj = UIManager.LoadCommonUIs<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem).gameObject;
                curDeBuffDic[pData] = obj;
            }
            obj.transform.AttachTo(deBuffContainer);

            // Every debuff add is appended to buffEffectList, repeats included, and the overlay
            // always shows the head of the list. If debuff A is showing and B arrives, A's effect
            // timer is restarted and B waits until A expires.
            buffEffectList.Add(pData);
            ShowCurBuffEffect(buffEffectList[0]);


            //策划要求1.死亡次数用完时，显示。2.死亡次数没有用完时，死亡显示 选择消耗物品 or checkout
            if (pData.bufferClient.ID.Equals("Buff_Prisoner_01") || pData.bufferClient.ID.Equals("Buff_Prisoner_02"))
            {
                ShowClearDebuffByUseItem();
            }
        }
        BuffItemInfo info = obj.GetComponent<BuffItemInfo>();
        // The icon is opened with the latest data each time, so a refreshed buff shows its new
        // values.
        info.Open(pData);
        // AddBuffPrefab takes a row from the pool and maps it to data in buffObjList.
        AddBuffPrefab(pData);
        // key is a class field. The countdown timer is keyed by template ID, so two buffs with the
        // same template share one timer name and the newer one replaces the older timer.
        key = UtilTools.StringBuilder("buff_prefab",pData.bufferClient.ID);
        if (TimerManager.IsHaveTimer(key))
        {
            TimerManager.Destroy(key);
        }
        // The count timer starts from remianTime and passes pData to ShowBuffCountDown as args[0].
        TimerManager.AddTimerCount(key, pData.remianTime, ShowBuffCountDown, pData);
    }

    /// <summary>
    /// 1.死亡次数用完时，显示。
    /// 2.死亡次数没有用完时，死亡显示 选择消耗物品 or checkout
    /// </summary>
    private void ShowClearDebuffByUseItem()
    {
        // Does nothing unless this is the first entry into the scene. On confirm it looks up the
        // item; with none, a second prompt offers to open PayShoppingPanel, and otherwise one unit
        // of the first matching item is used with the CLEAR_DEBUFF effect.
        if (!GameSceneManager.IsFirstEntryScene)
        {
            return;
        }
        SystemPrompt.ShowMsgBox("", TextManager.GetUIString("BuyItemClearDebuff"), PromptType.Style.CANCEL_OK, (data) =>
        {
            List<PackDataViewBaseItem> useItems = Instance.Get<PackageDataView>().GetCertainKindOfItemsByItemID("Item8650002");//怪物围攻绷带
            if (useItems.Count <= 0)
            {
                SystemPrompt.ShowMsgBox("", TextManager.GetUIString("ItemNotEnough"), PromptType.Style.CANCEL_OK, (args) =>
                {
                    UIManager.CreatePanel<PayShoppingPanel>(true);
                });
                return;
            }

            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, (int)TOOL_BOX.USE_TOOL_BOX, useItems[0].uniqueId, 1, ToolEffect.CLEAR_DEBUFF);
        });
    }

    /// <summary>
    /// show curr effect on time
    /// </summary>
    /// <param name="buff"></param>
    void ShowCurBuffEffect(BufferDataViewObjectItem buff)
    {
        // A buff that has already expired is not shown. Otherwise the overlay takes the buff's
        // sprites, and any timer under the same buff_effect plus EffectBg key is replaced by a
        // repeating timer with interval 0 that passes the buff and the fill Image.
        if (buff.remianTime <= 0)
        {
            return;
        }

        debuffObj.SetActive(true);
        buffEffectBg.spriteName = buff.bufferClient.EffectBg;
        buffEffect.spriteName = buff.bufferClient.EffectFront;
        Image buffEffectFill = buffEffect.GetComponent<Image>();

        if (TimerManager.IsHaveTimer(UtilTools.StringBuilder("buff_effect", buff.bufferClient.EffectBg)))
        {
            TimerManager.Destroy(UtilTools.StringBuilder("buff_effect", buff.bufferClient.EffectBg));
        }
        TimerManager.AddTimerRepeat(UtilTools.StringBuilder("buff_effect", buff.bufferClient.EffectBg), 0, BuffEffectCountDown, buff, buffEffectFill);
    }

    /// <summary>
    /// Each tick shows the remaining share of the buff's life. If the buff is no longer in
    /// BufferDataView, the overlay is hidden and the fill reset to full.
    /// </summary>
    void BuffEffectCountDown(params object[] args)
    {
        BufferDataViewObjectItem buff = (BufferDataViewObjectItem)args[0];
        Image buffEffectFill = (Image)args[1];
        if (!Instance.Get<BufferDataView>().buffDataViewObjectItems.ContainsValue(buff))
        {
            debuffObj.SetActive(false);
            buffEffectFill.fillAmount = 1;
            return;
        }
        // miLifeTime is divided by 1000, so it is in milliseconds while remianTime is in seconds;
        // a lifetime of 30000 with 12 remaining gives 12 / 30 = 0.4.
        float effecPercent = buff.remianTime / (buff.miLifeTime / 1000.0f);
        buffEffectFill.fillAmount = effecPercent;
        // On expiry the timer stops, the overlay is hidden, the buff leaves the queue, and the
        // next queued debuff, if any, takes over the overlay.
        if (buff.remianTime <= 0)
        {
            TimerManager.Destroy(UtilTools.StringBuilder("buff_effect", buff.bufferClient.EffectBg));
            debuffObj.SetActive(false);
            if (buffEffectList.Contains(buff))
            {
                buffEffectList.Remove(buff);
            }
            if (buffEffectList.Count > 0)
            {
                ShowCurBuffEffect(buffEffectList[0]);
            }
        }
    }

    /// <summary>
    /// Counterpart of the two subscriptions made in AddTimerListener.
    /// </summary>
    private void RemoveBufferCallbacks()
    {
        Instance.Get<BufferDataView>().mBuffAdd.RemoveCalls(BuffAddCallBack);
        Instance.Get<BufferDataView>().mBuffRemove.RemoveCalls(OnBufferRemove);

    }

    void AddBuffPrefab(BufferDataViewObjectItem data)
    {
        BuffPrefabInfo prefab = UIManager.LoadCommonUIs<BuffPrefabInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab);
        prefab.transform.AttachTo(buffListContent.transform);
        prefab.gameObject.SetActive(true);
        prefab.Open(data);

        // Indexer assignment maps data to the newest row.
        buffObjList[data] = prefab.gameObject;

        SetBgSize(buffObjList.Count);
    }

    /// <summary>
    /// Width is fixed at 407 and height is 100 per row, including the buffCount extra; 3 rows with
    /// buffCount 0 give a height of 300.
    /// </summary>
    void SetBgSize(int count)
    {
        bgHeight.sizeDelta = new Vector2(407, 100 * ((count + buffCount)));
    }

    /// <summary>
    /// Tick handler for a buff's count timer; the count is forwarded to both the list row and the
    /// icon for that data.
    /// </summary>
    void ShowBuffCountDown(int count, params object[] args)
    {
        var data = args[0] as BufferDataViewObjectItem;
        GameObject buff = GetBuffPrefab(data);
        if (buff != null)
        {
            BuffPrefabInfo info = buff.GetComponent<BuffPrefabInfo>();
            // The row is updated only if it still shows this exact data instance, so a pooled row
            // that now shows another buff does not get this count.
            if (info.buffInfo == data)
                info.BuffRemainTimeCountDown(count, args);
        }
        GameObject item = GetBuffItem(data);
        if (item != null)
        {
            BuffItemInfo info = item.GetComponent<BuffItemInfo>();
            info.BufferTimer(count, args);
        }
    }

    /// <summary>
    /// Returns the list row mapped to buffItem, or null.
    /// </summary>
    GameObject GetBuffPrefab(BufferDataViewObjectItem buffItem)
    {
        GameObject obj;
        if (buffObjList.TryGetValue(buffItem, out obj))
        {
            return obj;
        }
        return null;
    }

    /// <summary>
    /// Checks the buff icons first, then the debuff icons, and returns null if neither holds
    /// buffItem.
    /// </summary>
    GameObject GetBuffItem(BufferDataViewObjectItem buffItem)
    {
        GameObject buffIcon;
        if (curBuffDic.TryGetValue(buffItem, out buffIcon))
        {
            return buffIcon;
        }
        GameObject debuffIcon;
        if (curDeBuffDic.TryGetValue(buffItem, out debuffIcon))
        {
            return debuffIcon;
        }

        return null;
    }
    /// <summary>
    /// Nation 1 shows nation[0], nation 2 shows nation[1], and any other value hides both; the
    /// change is then passed on to OnPlayerNationChanged.
    /// </summary>
    void NationChangedCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        int nationInt = 0;
        sceneObj.QueryPropInt("Nation", ref nationInt);
        nation[0].gameObject.SetActive(nationInt == 1);
        nation[1].gameObject.SetActive(nationInt == 2);
        OnPlayerNationChanged(sceneObj);
    }
    /// <summary>
    /// The argument is not used; the sprite comes from the current role's job and sex and is kept
    /// unchanged if the lookup returns an empty name.
    /// </summary>
    void ShowHeadPic(Galletro.Client.Core.IGameSceneObject obj)
    {
        if (ObjectManager.mRole == null)
            return;
        string headSprite = UtilTools.GetSpriteName(ObjectManager.mRole.job, ObjectManager.mRole.sex);
        if (!string.IsNullOrEmpty(headSprite))
        {
            headPic.spriteName = headSprite;
        }
    }

    /// <summary>
    /// Does nothing when there is no current role.
    /// </summary>
    public void ShowHeadDIYPic()
    {
        CRoleObject role = ObjectManager.mRole;
        if (role != null)
        {
            HttpManager.SetPlayerHeadIcon(role.Name, role.job, role.sex, headPic, true); 
        }
    }
    void ShowDevice(bool visible)
    {
        wifiBg.SetActive(visible);
        time.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Refreshes once at once, then repeats under the timer name UpdateWifi with interval 1.
    /// </summary>
    void begin_refreshTime_Battery_Ping()
    {
        show_ping();
        TimerManager.AddTimerRepeat("UpdateWifi", 1, show_ping);
    }

    /// <summary>
    /// Updates the HH:mm clock, the ping and the battery fill. Ping 200 or less is green with
    /// wifi[0], 201 to 1000 is yellow with wifi[1], and above 1000 is red with wifi[2]; for example
    /// 450 shows yellow with wifi[1].
    /// </summary>
    void show_ping(params object[] args)
    {
        time.text = UtilTools.StringBuilder(DateTime.Now.Hour.ToString("00"), ":", DateTime.Now.Minute.ToString("00"));
        long pingValue = Instance.Get<Galletro.Client.Logic.Game>().PingValue;
        wifi[0].gameObject.SetActive(pingValue <= 200);
        wifi[1].gameObject.SetActive(pingValue > 200 && pingValue <= 1000);
        wifi[2].gameObject.SetActive(pingValue > 1000);
        if (pingValue <= 200)
        {
            ping.text = LabelTool.GreenString(UtilTools.StringBuilder(pingValue.ToString()));
        }
        else if (pingValue <= 1000)
        {
            ping.text = LabelTool.YellowString(UtilTools.StringBuilder(pingValue.ToString()));
        }
        else if (pingValue > 1000)
        {
            ping.text = LabelTool.RedString(UtilTools.StringBuilder(pingValue.ToString()));
        }
        battery.fillAmount = PlatformUtils.GetBatteryLevel();

    }
    /// <summary>
    /// HP and MaxHP share one handler because it reads both values, as do the gain pair and the two
    /// experience values. UnInitRoleInfo must unbind every property bound here, or the handlers
    /// stay attached to the role.
    /// </summary>
    void InitRoleInfo()
    {
        BindPropManager.BindProp(ObjectManager.mRole, "HP", OnHpChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "MaxHP", OnHpChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "GaintVal", OnGaintValChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "MaxGaintVal", OnGaintValChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "Name", OnNameChange);
        BindPropManager.BindProp(ObjectManager.mRole, "Level", OnLevelChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "BattleAbility", OnBattleAbilityChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "PlayerExp", OnPlayerExpChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "PlayerUpgradeExp", OnPlayerExpChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "MarkerSkinID", OnMarkChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "NationPost", OnNationPostChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "Nation", NationChangedCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "VipLevel", VipLevelChangedCallBack, false);
        BindPropManager.BindProp(ObjectManager.mRole, "TeamOfferID", TeamOfferIDChangedCallBack, false);
        BindPropManager.BindProp(ObjectManager.mRole, "Weapon", this.BindPGBtn);
        BindPropManager.BindProp(ObjectManager.mRole, "TeamID", this.OnTeamIDChanged);
        BindPropManager.BindProp(ObjectManager.mRole, "GuildName", this.OnGuildNameChanged);
        InitVipInfo();
    }

    /// <summary>
    /// The right-bottom element is shown only while the role has a weapon and the role's data
    /// object has an empty TaskResource.
    /// </summary>
    private void BindPGBtn(IGameSceneObject sceneObj)
    {
        string weapon = string.Empty;
        sceneObj.QueryPropString("Weapon", ref weapon);
        string taskResource = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("TaskResource", ref taskResource);
        this.RightBottomElem.gameObject.SetActive(!string.IsNullOrEmpty(weapon) && string.IsNullOrEmpty(taskResource));
    }

    /// <summary>
    /// When TeamOfferID drops to 0, the wanted task is ended; other values change nothing here.
    /// </summary>
    void TeamOfferIDChangedCallBack(IGameSceneObject sceneObj)
    {
        int teamOfferId = 0;
        sceneObj.QueryPropInt("TeamOfferID", ref teamOfferId);
        if (teamOfferId == 0)
        {
            EndWantedTask();
        }
    }
    /// <summary>
    /// InitVipInfo refreshes the label and the skill-slot sprite first. The function-activity panel
    /// is considered only when the MysticalBook function check passes.
    /// </summary>
    void VipLevelChangedCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        InitVipInfo();
        if (!ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.MysticalBook, false))
            return;

        int vipLevel = 0;
        sceneObj.QueryPropInt("VipLevel", ref vipLevel);
        string hpSprite = UtilTools.GetHpSpriteByVipLevel(vipLevel);
        if (mbtnSkillAttacks[7].FindChild<UGUISprite>("Skill6").spriteName != hpSprite)
        {
            UIManager.CreatePanel<FuncActivityPanel>(true, (int)FuncActivityPanel.FuncActivityPanelType.HPSkill, hpSprite, TextManager.GetUIString(hpSprite));
        }
    }
    /// <summary>
    /// mbtnSkillAttacks[7] is the slot whose Skill6 sprite follows the VIP level.
    /// </summary>
    void InitVipInfo()
    {
        int viplevel = ObjectManager.mRole.VipLevel;
        curVipLevel.text = viplevel.ToString();
        if (mbtnSkillAttacks[7] != null)
        {
            mbtnSkillAttacks[7].FindChild<UGUISprite>("Skill6").spriteName = UtilTools.GetHpSpriteByVipLevel(viplevel);
        }
    }
    void OnHpChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt64("HP", ref curHp);
        sceneObj.QueryPropInt64("MaxHP", ref maxHp);

        if (hpImage != null)
        {
            // For example, 750 HP of 1000 gives a fill of 0.75.
            hpImage.fillAmount = (float)curHp / (float)maxHp;
        }
    }
    void OnGaintValChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        int curGaint = 0;
        int maxGaint = 0;
        sceneObj.QueryPropInt("GaintVal", ref curGaint);
        sceneObj.QueryPropInt("MaxGaintVal", ref maxGaint);

        if (gainImage != null)
        {
            // The fill tweens to the new ratio over 0.5 seconds, and gainBg is shown only while
            // the current value is 0 or less.
            gainImage.DOFillAmount((float)curGaint / (float)maxGaint, 0.5f);
        }

        gainBg.SetActive(curGaint <= 0);
    }

    void OnNameChange(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        string name = string.Empty;
        sceneObj.QueryPropWideStr("Name", ref name);

        if (roleName != null)
        {
            roleName.text = name;
        }
    }
    void OnLevelChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        // curLv starts at 1 before the query; the second left tab is shown only from level 15.
        int curLv = 1;
        sceneObj.QueryPropInt("Level", ref curLv);
        UIHelp.ShowLevel(level, false, string.Empty);
        UpdateBorderlimit();
        TaskRecordItem item = new TaskRecordItem();
        UpdateBorderTaskTip(RecordMode.ADD, 0, item);
        CheckUnLockQinggong();
        OnLevelChangedTask();
        OnPlayerLevelChanged(sceneObj);
        leftTabs[1].m_TabBtn.gameObject.SetActive(curLv >= 15);//1完美一击  15级解锁
        OnHangUpBtnShow();
    }
    void OnBattleAbilityChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        UIHelp.ShowPower(power, sceneObj);
    }
    void OnPlayerExpChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt64("PlayerExp", ref curExp);
        sceneObj.QueryPropInt64("PlayerUpgradeExp", ref maxExp);
        // The bar is split into three stages of maxExp / 3 each, and curStage is the experience
        // within the current stage. With maxExp 900 and 700 experience, 700 becomes 400 and then
        // 100, so the slider shows 100 of 300 and the text 100 * 300 / 900 = 33%.
        long curStage = curExp;
        // When maxExp is below 3 the stage size is 0 and the loop is skipped; the text is guarded
        // against a maxExp of 0.
        while (maxExp / 3 > 0 && curStage > maxExp / 3)
        {
            curStage = curStage - maxExp / 3;
        }

        expSlider.value = curStage;
        expSlider.maxValue = maxExp / 3;
        expNum.text = (maxExp > 0 ? curStage * 300 / maxExp : 0) + "%";
        // An experience change also reruns every level-dependent refresh in OnLevelChanged.
        OnLevelChanged(sceneObj);
    }

    /// <summary>
    /// One TeamID binding feeds both the chat handler and the team handler.
    /// </summary>
    private void OnTeamIDChanged(Galletro.Client.Core.IGameSceneObject obj)
    {
        this.OnTeamIDChatChanged(obj);
        this.TeamChangeCallBack(obj);
    }

    /// <summary>
    /// Unbinds the same 17 properties that InitRoleInfo binds.
    /// </summary>
    void UnInitRoleInfo()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "HP", OnHpChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MaxHP", OnHpChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "GaintVal", OnGaintValChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MaxGaintVal", OnGaintValChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Name", OnNameChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnLevelChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "BattleAbility", OnBattleAbilityChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "PlayerExp", OnPlayerExpChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "PlayerUpgradeExp", OnPlayerExpChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MarkerSkinID", OnMarkChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Nation", NationChangedCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "NationPost", OnNationPostChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Weapon", this.BindPGBtn);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamID", this.OnTeamIDChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "GuildName", this.OnGuildNameChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "VipLevel", VipLevelChangedCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamOfferID", TeamOfferIDChangedCallBack);
    }
}
