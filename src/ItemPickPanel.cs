/*
 * Shows pick-up notices as pooled popups. Each Add method takes a popup from a pool, fills its
 * icon, frame and label, posts a matching system chat line, and queues the popup in one of three
 * lists. ShowItemUpdate then releases queued popups every half second: it scales each one in,
 * slides it upward and returns it to its pool. An item popup can go out on every release, while
 * exp and copper popups take turns on a shared container. OnInit creates the pools and the
 * scene-change hook; OnClose returns anything still queued and destroys the pools.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;


public class ItemPickPanel : PanelLogic
{
    /// <summary>
    /// Real time of the last release. It starts at 0, so the first check after half a second of run
    /// time fires at once.
    /// </summary>
    private float pickTime;

    /// <summary>
    /// Template children found in OnInit and handed to the pools as prefabs; the containers are
    /// where released popups are placed.
    /// </summary>
    private GameObject itemPick;
    private GameObject itemPickContainer;

    private GameObject expPick;
    /// <summary>
    /// Exp and copper popups share this container.
    /// </summary>
    private Transform expContainer;

    private GameObject copperPick;

    /// <summary>
    /// FIFO queues of popups that have been popped but not yet shown; ShowItemUpdate always takes
    /// index 0.
    /// </summary>
    List<GameObject> expList;
    List<GameObject> itemList;
    List<GameObject> copperList;

    /// <summary>
    /// Turn toggle for the shared container: 0 means an exp popup goes next, 1 means copper.
    /// </summary>
    private int index;

    /// <summary>
    /// The name argument is ignored; the base always receives the fixed panel name.
    /// </summary>
    public ItemPickPanel(string name)
        : base("ItemPickPanel")
    {

    }
    protected override void OnInit()
    {
        base.OnInit();
        index = 0;
        copperList = new List<GameObject>();
        expList = new List<GameObject>();
        itemList = new List<GameObject>();
        expPick = gameObject.FindChild("ExpPick");
        expContainer = gameObject.FindChild<Transform>("ExpOrCopperContainer");

        itemPick = gameObject.FindChild("ItemPick");
        itemPickContainer = gameObject.FindChild("ItemPickContainer");
        copperPick = gameObject.FindChild("CopperPick");
        // Each pool is built from the template child found above, so the lookups must run first.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ItemPick, itemPick);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ExpPick, expPick);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_CopperPick, copperPick);
        // A scene change calls ClearListData, which flushes queued popups only when its first
        // argument is true.
        GameSceneManager.mSceneChanged.AppendCalls(new UserDelegate.OnCallBack(ClearListData));
    }
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
    }
    protected override void OnClose(bool pushSelf)
    {
        GameSceneManager.mSceneChanged.RemoveCalls(new UserDelegate.OnCallBack(ClearListData));
        itemPick = null;
        itemPickContainer = null;
        expPick = null;
        expContainer = null;
        copperPick = null;
        // Queued popups go back to their pools before the pools are destroyed below, so nothing is
        // pushed into a pool that no longer exists.
        ClearListData(true);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ItemPick);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ExpPick);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CopperPick);
    }

    public void ClearListData(params object[] args)
    {
        // args[0] must be a boolean; false leaves the queues untouched.
        bool clear = (bool)args[0];
        if (!clear)
            return;
        // Only popups still waiting in the queues are returned here; released popups return
        // through their tween callbacks.
        for (int i = 0; i < expList.Count; i++)
        {
            if (expList[i] != null)
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ExpPick, expList[i]);
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i] != null)
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ItemPick, itemList[i]);

        }
        for (int i = 0; i < copperList.Count; i++)
        {
            if (copperList[i] != null)
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CopperPick, copperList[i]);
        }
        if (expList != null)
            expList.Clear();
        if (itemList != null)
            itemList.Clear();
        if (copperList != null)
            copperList.Clear();
    }

    public void AddItem(PackDataViewBaseItem item)
    {
        // The popup is only filled in and queued here; ShowItemUpdate activates and places it
        // later.
        GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ItemPick);
        Image image = obj.FindChild<Image>("pic");
        UGUISprite frame = obj.FindChild<UGUISprite>("frame");
        // The frame sprite is named after the colour level number, e.g. level 4 uses sprite "4".
        frame.spriteName = item.itemInfo.iColorLevel.ToString();
        if (item.itemInfo.itemType == ItemInfoType.Equip)
        {
            EquipItemInfo ei = (EquipItemInfo)item.itemInfo;
            // Role sex 1 picks the male photo; any other value picks the female one.
            BindImage(image, ResourceDefine.IconEquipPath + (ObjectManager.mRole.sex == 1 ? ei.strMalePhoto : ei.strFemalePhoto));
        }
        else
            BindImage(image, ResourceDefine.IconItemPath + item.itemInfo.strPhoto);
        Text tem_value = obj.FindChild<Text>("name");
        // Capital entries show the plain name; other items show the role's coloured name.
        if (item.itemInfo.itemType == ItemInfoType.Capital)
            tem_value.text = string.Format(TextManager.GetUIString("ItemPick_Captial"),
                                           item.StackNumber, TextManager.GetNameString(item.itemInfo.strID));
        else
            tem_value.text = string.Format(TextManager.GetUIString("ItemPick_Item"),
                                           item.StackNumber,
                                           ObjectManager.mRole.GetColorName(item.itemInfo));

        // The same pick-up is also logged as a system chat line stamped with the current total
        // seconds.
        ChatModule.AddSpeechInfos(ChatType.System, string.Empty,
                                  string.Format(TextManager.GetUIString("ItemPick_Panel"),
                                                ObjectManager.mRole.GetColorName(item.itemInfo), item.StackNumber), 0, string.Empty, 0, 0,
                                                0, string.Empty, UtilTools.GetTotleSeconds(), 0, string.Empty, string.Empty, 0);
        itemList.Add(obj);
    }

    public void AddItem(string id, long value, int color = -1)
    {
        ItemInfo item = UtilsProp.GetItemInfo(id, 0);
        GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ItemPick);
        Image image = obj.FindChild<Image>("pic");
        UGUISprite frame = obj.FindChild<UGUISprite>("frame");
        // A color of -1 keeps the item's own colour level; any other value overrides it, e.g.
        // color 3 uses frame sprite "3".
        if (color == -1)
            frame.spriteName = item.iColorLevel.ToString();
        else
            frame.spriteName = color.ToString();
        if (item.itemType == ItemInfoType.Equip)
        {
            EquipItemInfo ei = (EquipItemInfo)item;
            BindImage(image, ResourceDefine.IconEquipPath + (ObjectManager.mRole.sex == 1 ? ei.strMalePhoto : ei.strFemalePhoto));
        }
        else
            BindImage(image, ResourceDefine.IconItemPath + item.strPhoto);
        Text tem_value = obj.FindChild<Text>("name");
        // For non-capital items the passed color, including -1, goes to LabelTool.Quality along
        // with the name.
        if (item.itemType == ItemInfoType.Capital)
            tem_value.text = string.Format(TextManager.GetUIString("ItemPick_Captial"),
                                           value, TextManager.GetNameString(id));
        else
            tem_value.text = string.Format(TextManager.GetUIString("ItemPick_Item"),
                                           value, LabelTool.Quality(TextManager.GetNameString(item.strID), color));

        // Unlike the other Add methods, this chat line passes 0 where they pass the current total
        // seconds.
        ChatModule.AddSpeechInfos(ChatType.System, string.Empty,
                                  string.Format(TextManager.GetUIString("ItemPick_PanelCount"), TextManager.GetNameString(item.strID), value), 0, string.Empty, 0, 0,
                                                0, string.Empty, 0, 0, string.Empty, string.Empty, 0);
        itemList.Add(obj);
    }

    public void AddFriendShipItem(string id, string petID, int value)
    {
        ItemInfo item = UtilsProp.GetItemInfo(id, 0);
        PartnerMainTpl partnerTemplate = TemplateManager.GetTemplateData<PartnerMainData>().GetTemplate(petID);
        // An unknown partner id queues nothing and posts no chat line.
        if (partnerTemplate != null)
        {
            var petName = TextManager.GetNameString(partnerTemplate.partnerName);
            GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ItemPick);
            Image image = obj.FindChild<Image>("pic");
            UGUISprite frame = obj.FindChild<UGUISprite>("frame");
            // Friendship popups always use frame sprite "0" and the item icon path, with no
            // equipment branch.
            frame.spriteName = "0";
            BindImage(image, ResourceDefine.IconItemPath + item.strPhoto);
            Text tem_value = obj.FindChild<Text>("name");
            tem_value.text = string.Format(TextManager.GetUIString("GetFriendShip"), petName, value);

            // The chat line reuses the popup's label text.
            ChatModule.AddSpeechInfos(ChatType.System, string.Empty,
                                      tem_value.text, 0, string.Empty, 0, 0,
                                                    0, string.Empty, UtilTools.GetTotleSeconds(), 0, string.Empty, string.Empty, 0);
            itemList.Add(obj);
        }
    }

    /// <summary>
    /// type == 0为exp, type ==1 为银币
    /// </summary>
    public void AddExpOrCopper(long value, int type = 1)
    {
        GameObject obj;
        // Any type other than 0 is treated as copper.
        if (type == 0)
        {
            obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ExpPick);
            expList.Add(obj);
        }
        else
        {
            obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CopperPick);
            copperList.Add(obj);
        }
        Text tem_value = obj.FindChild<Text>("name");
        // The label is the literal prefix plus the number, e.g. 150 becomes "-+150".
        tem_value.text = "-+" + value;

        // The UI string key is built from the type, e.g. type 1 looks up "ItemPick_1".
        string msg = string.Format(TextManager.GetUIString("ItemPick_" + type), value);
        ChatModule.AddSpeechInfos(ChatType.System, string.Empty,
                                  msg, 0, string.Empty, 0, 0,
                                                0, string.Empty, UtilTools.GetTotleSeconds(), 0, string.Empty, string.Empty, 0);
    }
    private void Update()
    {
        // Each call runs one throttled release check.
        ShowItemUpdate();
    }

    private void ShowItemUpdate()
    {
        // The interval uses real time since startup, which game time scaling does not slow, so
        // releases keep their half-second pace.
        if (Time.realtimeSinceStartup - pickTime > 0.5f)
        {
            // At most one item popup leaves per release, alongside at most one exp or copper
            // popup.
            if (itemList.Count > 0)
            {
                GameObject obj = itemList[0];
                if (obj != null)
                {
                    obj.SetActive(true);
                    obj.transform.SetParent(itemPickContainer.transform);
                    obj.transform.localPosition = Vector3.zero;
                    // The popup starts at 1.2 scale and shrinks to 1 over 0.3 s. It then rises to
                    // anchored Y 75 over 1 s before going back to the pool.
                    obj.transform.localScale = Vector3.one * 1.2f;
                    RectTransform rt = obj.GetComponent<RectTransform>();
                    rt.anchoredPosition = new Vector2(0f,0f);

                    obj.transform.DOScale(1, 0.3f).SetEase(Ease.InExpo).OnComplete(() =>
                    {
                        rt.DOAnchorPosY(75,1f).OnComplete(() =>
                        {
                            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ItemPick, obj);
                        });
                    });
                }
                // The head entry is dropped even when it is null, so the queue still advances.
                itemList.RemoveAt(0);
            }
            // index flips on each release even when the chosen queue is empty. With only exp
            // queued, one exp popup appears per second; with two of each queued, the order is exp,
            // copper, exp, copper.
            if (index == 0)
            {
                if (expList.Count > 0)
                {
                    GameObject obj = expList[0];
                    if (obj != null)
                    {
                        obj.SetActive(true);
                        obj.transform.SetParent(expContainer);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = Vector3.one * 1.2f;
                        RectTransform rt = obj.GetComponent<RectTransform>();
                        rt.anchoredPosition = new Vector2(0f, 0f);

                        obj.transform.DOScale(1, 0.3f).SetEase(Ease.InExpo).OnComplete(() =>
                        {
                            // Exp and copper popups rise only to 55, over 0.5 s.
                            rt.DOAnchorPosY(55, 0.5f).OnComplete(() =>
                            {
                                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ExpPick, obj);
                            });
                        });
                    }
                    expList.RemoveAt(0);
                }
                index++;
            }
            else if (index == 1)
            {
                if (copperList.Count > 0)
                {
                    GameObject obj = copperList[0];
                    if (obj != null)
                    {
                        obj.SetActive(true);
                        obj.transform.SetParent(expContainer);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = Vector3.one * 1.2f;
                        RectTransform rt = obj.GetComponent<RectTransform>();
                        rt.anchoredPosition = new Vector2(0f, 0f);

                        obj.transform.DOScale(1, 0.3f).SetEase(Ease.InExpo).OnComplete(() =>
                        {
                            rt.DOAnchorPosY(55,0.5f).OnComplete(() =>
                            {
                                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CopperPick, obj);
                            });

                        });
                    }
                    copperList.RemoveAt(0);
                }
                // The next release serves exp again.
                index = 0;
            }
            // pickTime is reset only when a release check actually runs.
            pickTime = Time.realtimeSinceStartup;
        }
    }
}
