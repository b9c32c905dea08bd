/*
 * Drives a panel that lists seven books with their unlock state and level, and switches to a
 * detail view where the player can roll (baptise), save and activate per-slot attributes through
 * custom server messages. OnInit finds the widgets, binds the seven fixed book buttons and
 * registers role data callbacks. OnOpen fills the book list and the summed attribute list.
 * Clicking an unlocked book runs PlayAnimation(false) and then ShowBookInfo, which runs
 * OnInitSubPanel the first time it is called. The shared isMoving flag keeps slide tweens from
 * overlapping, and OnClose removes the registrations and releases the pooled cost item and
 * effects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using DG.Tweening;
using Galletro.Analysis.Scene.Data;
using Galletro.Analysis.Scene;
using Galletro.Client.Core;

/// <summary>
/// 玄书界面
/// </summary>
public class MysticalBookPanel : PanelLogic
{
    /// <summary>
    /// 玄书状态
    /// </summary>
    public enum LookType
    {
        MYSTICAL_BOOK_IS_LOOK_NO,    //未查看
        MYSTICAL_BOOK_IS_LOOK_ALREADY,  //已查看
    }


    /// <summary>
    /// 洗髓请求类型
    /// </summary>
    public enum MysticalBooKBaptiseType
    {
        /// <summary>
        /// Each member is cast to int and sent as the first argument of
        /// CLIENT_CUSTOMMSG_MYSTICAL_BOOK, so the order sets the wire values: BAPTISE 0, SAVE 1,
        /// ACTIVATE 2, LOOK 3.
        /// </summary>
        MYSTICAL_BOOK_BAPTISE, //单次洗髓
        MYSTICAL_BOOK_BAPTISE_SAVE,    //保存洗髓
        MYSTICAL_BOOK_BAPTISE_ACTIVATE, //激活
        MYSTICAL_BOOK_BAPTISE_LOOK, //查看
    }

    /// <summary>
    /// The name argument is not passed on; the base always receives the fixed panel name.
    /// </summary>
    public MysticalBookPanel(string name) : base("MysticalBookPanel")
    {

    }

    private UnityEngine.UI.Button closeBtn;
    private Transform MysticalBookContainer;
    private GameObject MysticalBookItem;
    private GameObject attrPrefab;
    private Transform attrContainer;
    private Text power;
    /// <summary>
    /// The seven fixed book buttons in scene order; OnInit maps them to book ids 1 to 7 through
    /// btnDic.
    /// </summary>
    private Button[] TianShuBtns;
    /// <summary>
    /// Keyed by book id 1 to 7. ShowMysticalBookInfo indexes it with every template key, so a
    /// template key outside this range would throw there.
    /// </summary>
    private Dictionary<int, Button> btnDic;
    /// <summary>
    /// panelLeft and panelRight belong to the list view, and subPanelLeft and subPanelRight to the
    /// detail view. PlayAnimation slides them in pairs.
    /// </summary>
    private RectTransform panelLeft;
    private RectTransform panelRight;
    private RectTransform subPanelLeft;
    private RectTransform subPanelRight;
    private GameObject panelMiddle;
    private GameObject subPanelMiddle;
    private Button backBtn;
    private RectTransform bigCircle;
    private RectTransform smallCircle;
    private List<GameObject> bookItem;
    /// <summary>
    /// True while a slide tween runs. Click handlers return early while it is set, and
    /// PlayAnimation refuses to start a second slide.
    /// </summary>
    private bool isMoving;
    /// <summary>
    /// Rows of the summed attribute list, destroyed and rebuilt by ShowAllAttr.
    /// </summary>
    private List<GameObject> attrPrefabList; //属性prefab列表
    /// <summary>
    /// The lit effect for each book id. It is created for a book whose level is above zero but
    /// which is not yet looked at, and it is destroyed by BookLookCallBack or
    /// RecycleBookLookEffect.
    /// </summary>
    private Dictionary<int, GameObject> bookLookEffect;

    //书卷红点
    private Dictionary<int, GameObject> bookRedPointDic;
    /// <summary>
    /// Collections are created before any lookup. The detail-view fields are left null here,
    /// because ShowBookInfo fills them through OnInitSubPanel on first use.
    /// </summary>
    protected override void OnInit()
    {
        isMoving = false;
        bookRedPointDic = new Dictionary<int, GameObject>();
        bookLookEffect = new Dictionary<int, GameObject>();
        attrPrefabList = new List<GameObject>();
        bookItem = new List<GameObject>();
        base.OnInit();
        btnDic = new Dictionary<int, Button>();
        // The lookups use fixed child names and paths, so renaming an object in the prefab leaves
        // the matching field null.
        panelLeft = gameObject.FindChild<RectTransform>("Viewport/Image");
        panelRight = gameObject.FindChild<RectTransform>("Viewport/MysticalBookContainer");
        subPanelLeft = gameObject.FindChild<RectTransform>("Viewport/SkillInfoPanel");
        subPanelRight = gameObject.FindChild<RectTransform>("Viewport/BaptisePanel");
        panelMiddle = gameObject.FindChild("panelMiddle");
        subPanelMiddle = gameObject.FindChild("subPanelMiddle");
        closeBtn = gameObject.FindChild<Button>("backBtn");
        MysticalBookContainer = gameObject.FindChild<Transform>("MysticalBookContainer");
        MysticalBookItem = gameObject.FindChild("MysticalBookItem");
        attrPrefab = gameObject.FindChild("attrPrefab");
        attrContainer = gameObject.FindChild<Transform>("attrContainer");
        backBtn = gameObject.FindChild<Button>("backPanelBtn");
        power = gameObject.FindChild<Text>("Power");
        bigCircle = gameObject.FindChild<RectTransform>("BigCirle");
        smallCircle = gameObject.FindChild<RectTransform>("SmallCirle");
        TianShuBtns = new Button[]
        {
            gameObject.FindChild<Button>("mu"),
            gameObject.FindChild<Button>("shui"),
            gameObject.FindChild<Button>("ri"),
            gameObject.FindChild<Button>("yue"),
            gameObject.FindChild<Button>("jin"),
            gameObject.FindChild<Button>("huo"),
            gameObject.FindChild<Button>("tu"),
        };
        // Book id n maps to TianShuBtns[n-1]. The parent of btnDic[3] also serves as the target
        // position that a clicked button flies to.
        btnDic[1] = TianShuBtns[0];
        btnDic[2] = TianShuBtns[1];
        btnDic[3] = TianShuBtns[2];
        btnDic[4] = TianShuBtns[3];
        btnDic[5] = TianShuBtns[4];
        btnDic[6] = TianShuBtns[5];
        btnDic[7] = TianShuBtns[6];
        foreach (var item in btnDic)
        {
            // Copied into locals so each lambda captures its own id and button.
            int id = item.Key;
            Button btn = item.Value;
            BindButton(btn, () =>
            {
                if (isMoving) return;
                // The level is read at click time, so a book unlocked after OnInit opens its
                // detail view without the button being bound again.
                int level = ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(id);
                // Level 0 means the book is locked, so the unlock tip is shown instead of the
                // detail view.
                if (level == 0)
                {
                    tipPanel.SetActive(true);
                    ShowTipInfo(id);
                    return;
                }


                // PlayAnimation returns false when a slide is already running, and in that case
                // nothing else changes.
                bool state = PlayAnimation(false);
                if (!state) return;
                ShowBookInfo(id);
                // The button's parent is moved, not the button itself. Its start position is saved
                // so the completion callback can put it back after the one-second tween.
                Vector2 startPos = btn.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                // PlayAnimation's own completion callbacks also clear this flag, so it is set here
                // again for the fly tween.
                isMoving = true;
                btn.transform.parent.GetComponent<RectTransform>().DOAnchorPos(btnDic[3].transform.parent.GetComponent<RectTransform>().anchoredPosition, 1).OnComplete(() =>
                {
                    isMoving = false;
                    // The middle views swap only after the fly tween ends, whereas the list item
                    // handler in ShowMysticalBookInfo swaps them at once.
                    panelMiddle.SetActive(false);
                    subPanelMiddle.SetActive(true);
                    btn.transform.parent.GetComponent<RectTransform>().anchoredPosition = startPos;
                });
            }, UIBase.ButtonAniType.shake, true, 0, ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(id) == 0 ? 119 : 149);
        }
        // Closing hides the panel, which leads to OnClose and its cleanup.
        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake, true, 0, 118);
        BindButton(backBtn, () =>
        {
            // Returns to the list view. The middle views swap only if the slide actually started.
            bool state = PlayAnimation(true);
            if (state)
            {
                panelMiddle.SetActive(true);
                subPanelMiddle.SetActive(false);
            }
        }, UIBase.ButtonAniType.shake, true, 0, 118);
        // Must run during init, because the book button handlers above show tipPanel, which
        // InitTipPanel looks up.
        InitTipPanel();

        // Two endless linear spins, with a negative z turn over 60 seconds for the big circle and
        // a positive turn over 10 seconds for the small one. SetLoops(-1) repeats them forever.
        bigCircle.DORotate(new Vector3(0, 0, -360), 60, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        smallCircle.DORotate(new Vector3(0, 0, 360), 10, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        // OnClose removes each of these four registrations.
        ObjectManager.mRole.mysticalBookActiveData.RegistCallback(BookActiveChangeCallBack);
        ObjectManager.mRole.mysticalBookRecordData.mysticalBookLookCallBack.AppendCalls(BookLookCallBack);
        // A change to MeridianLevel or MeridianExp rebuilds the book list, since a meridian-based
        // condition text shows the role's meridian level.
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged, true);
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged, true);
        // For each book id 1 to 7 that already holds baptised attributes, a LOOK message is sent
        // with that id.
        for (int i = 1; i <= 7; i++)
        {
            List<MysticalBookBaptiseRecordItem> baptiseList = ObjectManager.mRole.mysticalBookBaptiseData.GetMysticalBookBaptiseData(i);
            if (baptiseList.Count > 0)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MYSTICAL_BOOK, (int)MysticalBooKBaptiseType.MYSTICAL_BOOK_BAPTISE_LOOK, i);
            }
        }

    }

    /// <summary>
    /// 玄书是否激活红点
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="itemKey"></param>
    /// <param name="ItemData"></param>
    private void BookActiveChangeCallBack(RecordMode mode, int itemKey, MysticalBookActiveRecordItem ItemData)
    {
        // The callback arguments are ignored. Every stored red point is re-evaluated, then the
        // whole list is rebuilt, which creates new red points and replaces these dictionary
        // entries.
        foreach (KeyValuePair<int, GameObject> pair in bookRedPointDic)
        {
            pair.Value.SetActive(ObjectManager.mRole.mysticalBookActiveData.IsHaveActive(pair.Key));
        }
        ShowMysticalBookInfo();
    }


    /// <summary>
    /// 玄书点亮回调
    /// </summary>
    /// <param name="args"></param>
    private void BookLookCallBack(params object[] args)
    {
        // The args are not read. The effect removed is the one stored for the current bookId,
        // which is the book last passed to ShowBookInfo.
        GameObject go;
        if (bookLookEffect.TryGetValue(bookId, out go))
        {
            bookLookEffect.Remove(bookId);
            UnityEngine.Object.Destroy(go);
        }
    }


    /// <summary>
    /// 回收玄书点亮效果
    /// </summary>
    private void RecycleBookLookEffect()
    {
        // The effects are destroyed while iterating, and the dictionary is cleared only
        // afterwards, so the collection is not modified during enumeration.
        foreach (KeyValuePair<int, GameObject> pair in bookLookEffect)
        {
            UnityEngine.Object.Destroy(pair.Value);
        }
        bookLookEffect.Clear();
    }


    /// <summary>
    /// The list and the totals are rebuilt on every open, so they reflect data that changed while
    /// the panel was closed.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        ShowMysticalBookInfo();
        ShowAllAttr();
    }


    /// <summary>
    /// 显示玄书活动
    /// </summary>
    private void ShowMysticalBookInfo()
    {
        // Old items are destroyed first, so repeated rebuilds from callbacks do not stack entries
        // in the container.
        RecycleBookItem();
        MysticalBookActivityData data = TemplateManager.GetTemplateData<MysticalBookActivityData>();
        // Each key is a book id, and its value is the list of that book's templates.
        foreach (KeyValuePair<int, List<TplMysticalBookActivity>> item in data.MysticalBookActivityDic)
        {
            // The template key is the book id plus "_1", e.g. "3_1" for book 3. This level-1
            // template supplies the unlock condition and BookID. If one is missing, the method
            // returns, and no later book in the loop gets an item.
            TplMysticalBookActivity tplData = data.GetTemplate(UtilTools.StringBuilder(item.Key, "_", 1));
            if (tplData == null)
                return;
            // Items are created from the hidden template object and destroyed later by
            // RecycleBookItem.
            GameObject go = CacheObjects.Instantiate(MysticalBookItem) as GameObject;
            go.SetActive(true);
            go.transform.AttachTo(MysticalBookContainer, true);

            GameObject openGameObject = go.FindChild("Open");
            GameObject notOpenGameObject = go.FindChild("notOpen");
            int level = ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(item.Key);
            Text condition = go.FindChild<Text>("condition");
            // A locked book gets grey with alpha 0, which hides the fixed button image. An
            // unlocked book uses opaque white.
            btnDic[item.Key].gameObject.GetComponent<Image>().color = level == 0 ? new Color(0.5f, 0.5f, 0.5f, 0) : new Color(1, 1, 1, 1);


            //数据刷新自动播放玄书点亮获得特效
            if (!ObjectManager.mRole.mysticalBookRecordData.IsLook(item.Key) && level != 0)
            {
                // The loaded effect is stored under BookID, so BookLookCallBack or
                // RecycleBookLookEffect can destroy it later.
                UtilTools.InstantiateUIEffect(go.transform, "EUI_Mumbojumbo01", Vector3.one, new Vector3(13, 0, 0), 3, arg => bookLookEffect[tplData.BookID] = arg);
            }
            GameObject bookRedPoint = go.FindChild("redPoint");
            // The red point follows IsHaveActive for this book, and it is kept in the dictionary
            // so BookActiveChangeCallBack can refresh it without a full lookup.
            bookRedPoint.SetActive(ObjectManager.mRole.mysticalBookActiveData.IsHaveActive(tplData.BookID));
            bookRedPointDic[tplData.BookID] = bookRedPoint;

            // Only a locked book shows condition text, and ActivityType picks how that text is
            // built.
            if (level == 0)
            {
                switch ((TplMysticalBookActivity.MysticalBookType)tplData.ActivityType)
                {
                    case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_TASK:
                        UIHelp.ShowLimitLevel(condition, tplData.ActivityValue, false,
                                                        tplData.OpenCondition, true);
                        break;
                    case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_LEVEL:
                        UIHelp.ShowLimitLevel(condition, tplData.ActivityValue, false,
                                                        "MYSTICAL_BOOK_ACTIVITY_BY_LEVEL", true);
                        break;
                    case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_ABILITY:
                        UIHelp.ShowLimitPower(condition, tplData.ActivityValue, "MYSTICAL_BOOK_ACTIVITY_BY_ABILITY", false);
                        break;
                    case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_MERIDIAN:
                        // Both meridian values are divided by 10 in integer arithmetic, e.g.
                        // meridianLevel 35 and ActivityValue 50 display as 3/5.
                        condition.text = string.Format(TextManager.GetUIString("MYSTICAL_BOOK_ACTIVITY_BY_MERIDIAN"), UtilTools.StringBuilder(ObjectManager.mRole.meridianLevel / 10, "/", tplData.ActivityValue / 10));
                        break;
                    case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_ORANGE_EQUIPMENT:
                        // The orange equipment count is shown against a fixed total of 8.
                        condition.text = string.Format(TextManager.GetUIString("MYSTICAL_BOOK_ACTIVITY_BY_ORANGE_EQUIPMENT"), UtilTools.StringBuilder(Instance.Get<RoleEquipmentInfo>().GetOrangeEquipCnt(), "/", 8));
                        break;
                    default:
                        break;
                }
            }
            // Open and notOpen are exact opposites, so exactly one of them is visible.
            openGameObject.SetActive(!(level == 0));
            notOpenGameObject.SetActive(level == 0);
            // These are five level marks. The first level of them are switched on, so a level
            // above 5 would index past this array.
            GameObject[] actives = new GameObject[5]{
                go.FindChild("Image0"),
                go.FindChild("Image1"),
                go.FindChild("Image2"),
                go.FindChild("Image3"),
                go.FindChild("Image4"),
            };
            for (int i = 0; i < level; i++)
            {
                actives[i].SetActive(true);
            }
            // level and tplData are captured when the list is built. The list is rebuilt on every
            // relevant data change, so the handler stays current.
            int id = item.Key;
            Button button = go.FindChild<Button>("button");
            BindButton(button, () =>
            {
                // Unlike the fixed buttons, this handler swaps the middle views at once, with no
                // fly tween.
                if (level > 0)
                {
                    if (isMoving) return;
                    bool state = PlayAnimation(false);
                    if (state)
                    {
                        ShowBookInfo(id);
                        panelMiddle.SetActive(false);
                        subPanelMiddle.SetActive(true);
                    }
                }
                else
                {
                    tipPanel.SetActive(true);
                    // The level-1 template is passed directly. ShowTipInfo stores it in
                    // curSelectData for the goBtn handler.
                    ShowTipInfo(tplData);
                }

            }, UIBase.ButtonAniType.shake, true, 0, 118);
            UGUISprite tianShuSprite = go.FindChild<UGUISprite>("MysticalBookIcon");
            // The icon and the name come from the first template in the book's list.
            tianShuSprite.spriteName = item.Value[0].BookIcon;
            UGUISprite nameSprite = go.FindChild<UGUISprite>("bookName");
            nameSprite.spriteName = item.Value[0].BookName;
            // The same tint rule as the fixed button applies, so a locked book's icon is hidden.
            tianShuSprite.GetComponent<Image>().color = level == 0 ? new Color(0.5f, 0.5f, 0.5f, 0) : new Color(1, 1, 1, 1);
            bookItem.Add(go);
        }
    }


    /// <summary>
    /// 回收玄书活动对象；
    /// </summary>
    private void RecycleBookItem()
    {
        // Destroys every list item created by ShowMysticalBookInfo and empties the list for the
        // next build.
        for (int i = 0; i < bookItem.Count; i++)
        {
            UnityEngine.Object.Destroy(bookItem[i]);
        }
        bookItem.Clear();
    }


    /// <summary>
    /// 玄书界面切换动画
    /// </summary>
    /// <param name="isPanel">是否为玄书列表界面</param>
    private bool PlayAnimation(bool isPanel)
    {
        // Returns false without moving anything if a slide is running. Otherwise it starts two
        // one-second InOutExpo tweens and returns true at once, before they finish.
        if (isMoving)
            return false;
        isMoving = true;

        // x 0 is the parked position. The pair being hidden slides to 0, and when each tween ends,
        // the other pair slides to its shown x: 320 and -400 for details, or 260 and -400 for the
        // list.
        if (isPanel == false)
        {
            panelLeft.DOAnchorPosX(0, 1).SetEase(Ease.InOutExpo).OnComplete(() =>
            {
                // The flag is cleared when the first-stage tweens end, so a new click can be
                // accepted while the second-stage tweens are still running.
                isMoving = false;
                subPanelLeft.DOAnchorPosX(320, 1).SetEase(Ease.InOutExpo);
            });
            panelRight.DOAnchorPosX(0, 1).SetEase(Ease.InOutExpo).OnComplete(() =>
            {
                isMoving = false;
                subPanelRight.DOAnchorPosX(-400, 1).SetEase(Ease.InOutExpo);
            });
        }
        else
        {
            subPanelLeft.DOAnchorPosX(0, 1).SetEase(Ease.InOutExpo).OnComplete(() =>
            {
                isMoving = false;
                panelLeft.DOAnchorPosX(260, 1).SetEase(Ease.InOutExpo);
            });
            subPanelRight.DOAnchorPosX(0, 1).SetEase(Ease.InOutExpo).OnComplete(() =>
            {
                isMoving = false;
                panelRight.DOAnchorPosX(-400, 1).SetEase(Ease.InOutExpo);
            });
        }
        return true;
    }


    /// <summary>
    /// 显示所有洗髓属性
    /// </summary>
    private void ShowAllAttr()
    {
        // Rebuilds the totals from the role's summed map of attribute name to value. A value of
        // 120 shows as "+120".
        RecycleAttrList();
        Dictionary<string, int> attrDic = ObjectManager.mRole.mysticalBookBaptiseData.GetMysticalBookAttr();
        foreach (KeyValuePair<string, int> pair in attrDic)
        {
            GameObject go = UnityEngine.Object.Instantiate(attrPrefab) as GameObject;
            go.SetActive(true);
            go.transform.AttachTo(attrContainer, true);
            Text name = go.FindChild<Text>("attrName");
            name.text = TextManager.GetUIString(pair.Key);
            Text value = go.FindChild<Text>("attrValue");
            value.text = "+" + pair.Value.ToString();
            attrPrefabList.Add(go);
        }
        // Power is computed from the same map the rows show, so the rows and the total always
        // match.
        UIHelp.ShowPower(power, UtilsProp.CalcBattleAbility(attrDic), string.Empty);
    }


    /// <summary>
    /// 回收属性条目
    /// </summary>
    private void RecycleAttrList()
    {
        // Destroys the total rows and clears the list, so ShowAllAttr starts from an empty
        // container.
        for (int i = 0; i < attrPrefabList.Count; i++)
        {
            UnityEngine.Object.Destroy(attrPrefabList[i]);
        }
        attrPrefabList.Clear();
    }


    /// <summary>
    /// Releases the detail view's pooled item, effects and callbacks, then the lit effects and the
    /// registrations made in OnInit.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        OnCloseSubPanel();
        RecycleBookLookEffect();
        ObjectManager.mRole.mysticalBookActiveData.UnRegistCallback(BookActiveChangeCallBack);
        ObjectManager.mRole.mysticalBookRecordData.mysticalBookLookCallBack.RemoveCalls(BookLookCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged);
    }
    /// <summary>
    /// Only the list depends on meridian values, so only the list is rebuilt.
    /// </summary>
    private void MeridianExpChanged(IGameSceneObject sceneObj)
    {
        ShowMysticalBookInfo();
    }
    private void MeridianLevelChanged(IGameSceneObject sceneObj)
    {
        ShowMysticalBookInfo();
    }


    #region 窥见

    /// <summary>
    /// Fields of the detail view. They stay null until OnInitSubPanel runs.
    /// </summary>
    private Text skillName;
    private Text textSkillTitle;
    private Text skillDes;
    private Text unLockCondition;
    private Transform oldAttrContainer;
    private Transform newAttrContainer;
    private GameObject attrSubPrefab;
    private Transform normalItem;
    private Text itemNum;
    private Button baptiseBtn;
    private Button saveBtn;
    private List<GameObject> attrPrefablist;
    /// <summary>
    /// Id of the book shown in the detail view. ShowBookInfo sets it, and the sub-panel buttons and
    /// result callbacks send or read it.
    /// </summary>
    private int bookId;
    private UGUISprite skillIcon;
    private UGUISprite bookIcon;
    private UGUISprite bookName;
    private List<GameObject> attrResultList;
    /// <summary>
    /// Template for bookId at its current level. The cost item id and count, and PackLibID, come
    /// from it.
    /// </summary>
    private TplMysticalBookActivity tpldata;
    private Text subPower;
    /// <summary>
    /// Five slot effects that baptiseBtn resets and then turns on up to the saved attribute count.
    /// </summary>
    private GameObject[] effects;
    private UGUISprite[] activeSps;
    private Transform[] activeBackEff;
    private Button[] activeBtns;
    private GameObject powerUp;
    private GameObject powerDown;
    private UGUISprite bookDes;
    private Transform attrActiveEffect;
    /// <summary>
    /// oldPower is the power of the saved attributes, set by ShowSelfAttr. newPower is the power of
    /// the pending result, set by ShowResultAttr. Comparing them picks the up or down arrow.
    /// </summary>
    private float oldPower;
    private float newPower;
    /// <summary>
    /// The two effect lists hold the front and back slot effects, and RecycleEffect destroys both.
    /// </summary>
    private List<GameObject> activeEffectList;
    private List<GameObject> activeBackEffectList;
    private GameObject emptyTipGo;
    /// <summary>
    /// Set at the end of OnInitSubPanel, so ShowBookInfo binds the sub-panel buttons and registers
    /// its callbacks only once.
    /// </summary>
    public bool bSubBookInit = false;
    /// <summary>
    /// The pooled cost item currently attached under normalItem, or null when none is held.
    /// </summary>
    public NormalItem costNormalItem;
    private Button closeTipBtn;
    private Text unLockTipCondition;
    private UGUISprite tipSkillIcon;
    private Text tipSkillName;
    private Text tipSkillDes;
    private UGUISprite imageTipBookDesc;
    private UGUISprite tipBookIcon;
    private UGUISprite tipBookName;
    private Button goBtn;
    private GameObject tipPanel;
    /// <summary>
    /// The template whose unlock tip is shown. The goBtn handler reads it.
    /// </summary>
    private TplMysticalBookActivity curSelectData;

    /// <summary>
    /// Reached through ShowBookInfo when bSubBookInit is false. It looks up the widgets, binds the
    /// sub-panel buttons and registers the data callbacks.
    /// </summary>
    public void OnInitSubPanel()
    {
        activeEffectList = new List<GameObject>();
        activeBackEffectList = new List<GameObject>();
        attrResultList = new List<GameObject>();
        attrPrefablist = new List<GameObject>();
        skillIcon = gameObject.FindChild<UGUISprite>("skillIcon");
        skillName = gameObject.FindChild<Text>("skillName");
        textSkillTitle = gameObject.FindChild<Text>("Viewport/SkillInfoPanel/skillNameTitle/Text");
        skillDes = gameObject.FindChild<Text>("skillDes");
        unLockCondition = gameObject.FindChild<Text>("unLockCondition");
        oldAttrContainer = gameObject.FindChild<Transform>("oldAttrContainer");
        newAttrContainer = gameObject.FindChild<Transform>("newAttrContainer");
        attrSubPrefab = gameObject.FindChild("mixAttrPrefab");
        normalItem = gameObject.FindChild<Transform>("normalItem");
        itemNum = gameObject.FindChild<Text>("itemNum");
        baptiseBtn = gameObject.FindChild<Button>("baptiseBtn");
        saveBtn = gameObject.FindChild<Button>("saveBtn");
        bookIcon = gameObject.FindChild<UGUISprite>("bookIcon");
        bookName = gameObject.FindChild<UGUISprite>("YinIcon");
        subPower = gameObject.FindChild<Text>("Num");
        powerUp = gameObject.FindChild("powerUp");
        powerDown = gameObject.FindChild("powerDown");
        bookDes = gameObject.FindChild<UGUISprite>("bookDes");
        attrActiveEffect = gameObject.FindChild<Transform>("Viewport/BaptisePanel/EUI_Mumbojumbo04");
        emptyTipGo = gameObject.FindChild("Viewport/BaptisePanel/EmptyTips");
        // activeSps and activeBtns look up the same five objects, once as sprite and once as
        // button. Index i of every slot array belongs to slot i+1.
        activeSps = new UGUISprite[]
        {
            gameObject.FindChild<UGUISprite>("bookIcon01"),
            gameObject.FindChild<UGUISprite>("bookIcon02"),
            gameObject.FindChild<UGUISprite>("bookIcon03"),
            gameObject.FindChild<UGUISprite>("bookIcon04"),
            gameObject.FindChild<UGUISprite>("bookIcon05"),
        };
        activeBackEff = new Transform[]
        {
            gameObject.FindChild<Transform>("subPanelMiddle/BackEff/bookIcon01B"),
            gameObject.FindChild<Transform>("subPanelMiddle/BackEff/bookIcon02B"),
            gameObject.FindChild<Transform>("subPanelMiddle/BackEff/bookIcon03B"),
            gameObject.FindChild<Transform>("subPanelMiddle/BackEff/bookIcon04B"),
            gameObject.FindChild<Transform>("subPanelMiddle/BackEff/bookIcon05B"),
        };
        effects = new GameObject[]
        {
            gameObject.FindChild("EUI_StoneFuse01"),
            gameObject.FindChild("EUI_StoneFuse02"),
            gameObject.FindChild("EUI_StoneFuse03"),
            gameObject.FindChild("EUI_StoneFuse04"),
            gameObject.FindChild("EUI_StoneFuse05"),
        };
        activeBtns = new Button[]
        {
            gameObject.FindChild<Button>("bookIcon01"),
            gameObject.FindChild<Button>("bookIcon02"),
            gameObject.FindChild<Button>("bookIcon03"),
            gameObject.FindChild<Button>("bookIcon04"),
            gameObject.FindChild<Button>("bookIcon05"),
        };

        BindButton(baptiseBtn, () =>
        {
            // HaveEnoughItem checks the template cost, and with too few items nothing is sent.
            if (ObjectManager.mRole.HaveEnoughItem(tpldata.itemId, tpldata.itemNum,
                        true, null))
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MYSTICAL_BOOK, (int)MysticalBooKBaptiseType.MYSTICAL_BOOK_BAPTISE, bookId);
                // All five slot effects are reset, then the first N are turned on, where N is the
                // number of attributes the book already holds. A count above 5 would index past
                // the array.
                for (int i = 0; i < 5; i++)
                {
                    effects[i].SetActive(false);
                }
                for (int i = 0; i < ObjectManager.mRole.mysticalBookBaptiseData.GetMysticalBookBaptiseData(bookId).Count; i++)
                {
                    effects[i].SetActive(true);
                }
            }
        }, UIBase.ButtonAniType.shake, true, 0, 118);

        for (int i = 0; i < activeBtns.Length; i++)
        {
            // Copied so each handler sends its own slot number.
            int btnIndex = i;
            BindButton(activeBtns[i], () =>
            {
                int level = ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(bookId);
                // A confirm box appears only when the slot is above the book level and a pending
                // result exists. Otherwise the request is sent at once. Example: at level 2, the
                // fourth icon (btnIndex 3) with a pending result asks first, then sends slot 4.
                if (level < (btnIndex + 1) && attrResultList.Count > 0)
                {

                    SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("MysticalBookLevelUp"), PromptType.Style.CANCEL_OK,
                        (PromptType data) =>
                        {
                            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MYSTICAL_BOOK,
                            (int)MysticalBooKBaptiseType.MYSTICAL_BOOK_BAPTISE_ACTIVATE, bookId, btnIndex + 1);
                        });
                }
                else
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MYSTICAL_BOOK,
                            (int)MysticalBooKBaptiseType.MYSTICAL_BOOK_BAPTISE_ACTIVATE, bookId, btnIndex + 1);
                }
            }, UIBase.ButtonAniType.shake, true, 0, 118);
        }
        BindButton(saveBtn, () =>
        {
            // Both arrows are hidden on save, since the pending result is about to become the
            // saved one.
            powerDown.SetActive(false);
            powerUp.SetActive(false);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MYSTICAL_BOOK, (int)MysticalBooKBaptiseType.MYSTICAL_BOOK_BAPTISE_SAVE, bookId);
        }, UIBase.ButtonAniType.shake, true, 0, 118);
        // MysticalBookChanged follows book level changes, the two Append calls follow the saved
        // and result attributes, and the bag callback follows the cost item count.
        ObjectManager.mRole.mysticalBookRecordData.RegistBookItemCallBack(MysticalBookChanged);
        ObjectManager.mRole.mysticalBookBaptiseData.mysticalBookChangedCallBack.AppendCalls(MysticalBookChangedCallBack);
        ObjectManager.mRole.mysticalBookResultBaptiseData.mysticalBookResultChangedCallBack.AppendCalls(MysticalBookResultChangedCallBack);
        ObjectManager.mRole.AddPackDataUpdataCallBack(BagItemCallBack);

        bSubBookInit = true;

        // The icon canvas draws one order above UIFlag, while the effects set their UIDepth order
        // to UIFlag.
        gameObject.FindChild("subPanelMiddle/Icons").GetComponent<Canvas>().sortingOrder = UIFlag + 1;
    }


    /// <summary>
    /// 玄书洗髓属性回调
    /// </summary>
    /// <param name="args"></param>
    private void MysticalBookChanged(params object[] args)
    {
        // The item's level picks the slot. Level n targets activeSps, activeBackEff and
        // attrPrefablist at n-1, so the level must be 1 to 5 and attrPrefablist must already hold
        // the rows that ShowSelfAttr builds.
        MysticalBookItem mysticalBookItem = (args[0] as MysticalBookItem);
        int id = mysticalBookItem.level;
        //如果有激活特效，先回收，再重新创建一个；
        GameObject actGo = Extensions.FindChild(activeSps[id - 1].gameObject, "EUI_Mumbojumbo02");
        if (actGo != null)
        {
            UnityEngine.Object.Destroy(actGo);
            activeEffectList.Remove(actGo);
        }
        // Both effects load through a callback. The back effect is switched off and on after
        // loading, which replays it.
        UtilTools.InstantiateUIEffect(activeSps[id - 1].transform, "EUI_Mumbojumbo03", Vector3.one, Vector3.zero, 3,
            (GameObject obj) =>
            {
                obj.transform.GetChild(0).GetComponent<UIDepth>().order = UIFlag;
                activeEffectList.Add(obj);
                obj.SetActive(true);
            });
        UtilTools.InstantiateUIEffect(activeBackEff[id - 1], "EUI_Mumbojumbo06", Vector3.one, Vector3.zero, 3, (GameObject obj) =>
        {
            obj.transform.GetChild(0).GetComponent<UIDepth>().order = UIFlag;
            activeBackEffectList.Add(obj);
            obj.SetActive(false);
            obj.SetActive(true);
        });
        // The single highlight object is moved under this slot's attribute row and toggled to
        // replay.
        attrActiveEffect.AttachTo(attrPrefablist[id - 1].transform, true);
        attrActiveEffect.gameObject.SetActive(false);
        attrActiveEffect.gameObject.SetActive(true);
        // The list is rebuilt for any book, but the detail view refreshes only when the change
        // concerns the book on show.
        ShowMysticalBookInfo();
        if (bookId == mysticalBookItem.bookID)
        {
            ShowBookInfo(bookId);
        }
    }
    /// <summary>
    /// 刷新材料数量
    /// </summary>
    /// <param name="updataType"></param>
    /// <param name="obj_index"></param>
    /// <param name="name"></param>
    private void BagItemCallBack(UpdataType updataType, string obj_index = null, string name = null)
    {
        // Does nothing until a book has been shown. After that, the count text and the link state
        // follow the bag, e.g. 3 owned against a cost of 5 gives RefreshLink(false).
        if (tpldata == null)
            return;
        int count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(tpldata.itemId);
        itemNum.text = UtilTools.BuildConsumeString(count, tpldata.itemNum);
        if (costNormalItem != null)
        {
            costNormalItem.RefreshLink(count >= tpldata.itemNum);
        }
    }


    /// <summary>
    /// 玄书洗髓结果属性回调
    /// </summary>
    /// <param name="args"></param>
    private void MysticalBookResultChangedCallBack(params object[] args)
    {
        // The result is rebuilt for the book on show, whichever book the event came from.
        ShowResultAttr(bookId);
    }


    /// <summary>
    /// 玄书洗髓属性回调
    /// </summary>
    /// <param name="args"></param>
    private void MysticalBookChangedCallBack(params object[] args)
    {
        // ShowSelfAttr also refreshes the totals, and the list rebuild updates levels and red
        // points.
        ShowSelfAttr(bookId);
        ShowMysticalBookInfo();
    }


    /// <summary>
    /// 回收界面的特效
    /// </summary>
    private void RecycleEffect()
    {
        // Both lists are null until OnInitSubPanel runs, and OnClose can reach this method before
        // then, which is why both are checked.
        if (activeEffectList != null && activeEffectList.Count > 0)
        {
            for (int i = 0; i < activeEffectList.Count; i++)
            {
                DestroyUtils.GameDestory(activeEffectList[i]);
            }
            activeEffectList.Clear();
        }
        if (activeBackEffectList != null && activeBackEffectList.Count > 0)
        {
            for (int i = 0; i < activeBackEffectList.Count; i++)
            {
                DestroyUtils.GameDestory(activeBackEffectList[i]);
            }
            activeBackEffectList.Clear();
        }
    }


    /// <summary>
    /// 玄书显示
    /// </summary>
    /// <param name="id"></param>
    private void ShowBookInfo(int id)
    {
        // This must come first, since every sub-panel field is null until OnInitSubPanel runs.
        if (!bSubBookInit)
            OnInitSubPanel();

        // The previous book's effects are destroyed before bookId changes.
        RecycleEffect();
        bookId = id;


        int level = ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(id);
        // bookId has already been updated when this early return happens.
        if (level == 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("BookNotOpen"), true);
            return;
        }
        // The template key is id_level, e.g. book 2 at level 3 reads "2_3".
        tpldata = TemplateManager.GetTemplateData<MysticalBookActivityData>().GetTemplate(UtilTools.StringBuilder(id, "_", level));

        if (tpldata != null)
        {
            // ShowSelfAttr must run first, because it sets oldPower, which ShowResultAttr compares
            // against.
            ShowSelfAttr(id);
            ShowResultAttr(id);

            skillIcon.spriteName = tpldata.SkillIcon;
            skillName.text = TextManager.GetUIString(tpldata.SkillName);
            textSkillTitle.text = TextManager.GetUIString(tpldata.SkillName + "Title");
            skillDes.text = TextManager.GetUIString(tpldata.SkillDes);
            bookIcon.spriteName = tpldata.BookIcon;
            bookName.spriteName = tpldata.BookName;



            int count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(tpldata.itemId);
            ItemInfo itemInfo = UtilsProp.GetItemInfo(tpldata.itemId, 0);
            // A new pooled item is loaded each time a book is opened. The one held before is
            // returned to the pool first.
            if (costNormalItem != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                                                                   costNormalItem.gameObject);
            }
            costNormalItem =
                  UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            // bEnough uses the same count as the text. BagItemCallBack keeps both current
            // afterwards.
            costNormalItem.Open(new NormalItem.NormalItemParam()
                         {
                             num = 0,
                             itemInfo = itemInfo,
                             showLink = true,
                             bEnough = count >= tpldata.itemNum
                         });
            costNormalItem.gameObject.SetActive(true);
            costNormalItem.transform.AttachTo(normalItem, true);


            itemNum.text = UtilTools.BuildConsumeString(count, tpldata.itemNum);
            // Hidden at level 5. The block after the loop can show it again when a next template
            // exists.
            unLockCondition.gameObject.SetActive(level < 5);


            //刷新阴阳八卦解锁状态
            for (int i = 0; i < 5; i++)
            {

                // Slot states: LOCK shows both lock images and no effect, NO shows the lock image
                // with one front effect, and UNLOCK shows front and back effects. Any other value
                // gets no lock image and no effect.
                int awakeState = ObjectManager.mRole.mysticalBookActiveData.GetActiveState(bookId, (i + 1));

                GameObject state = Extensions.FindChild(gameObject, UtilTools.StringBuilder("lock0", i + 1));
                GameObject lockState = Extensions.FindChild(gameObject, UtilTools.StringBuilder("Locked0", i + 1));

                lockState.SetActive(awakeState == (int)TplMysticalBookActivity.ActiveType.MYSTICAL_BOOK_ACTIVE_LOCK);
                state.SetActive(awakeState == (int)TplMysticalBookActivity.ActiveType.MYSTICAL_BOOK_ACTIVE_NO || awakeState == (int)TplMysticalBookActivity.ActiveType.MYSTICAL_BOOK_ACTIVE_LOCK);

                //显示激活特效
                if (awakeState == (int)TplMysticalBookActivity.ActiveType.MYSTICAL_BOOK_ACTIVE_LOCK)
                {
                    continue;
                }
                else if (awakeState == (int)TplMysticalBookActivity.ActiveType.MYSTICAL_BOOK_ACTIVE_NO)
                {
                    UtilTools.InstantiateUIEffect(activeSps[i].transform, "EUI_Mumbojumbo02", Vector3.one, Vector3.zero, 3, (GameObject obj) =>
                    {
                        obj.transform.GetChild(0).GetComponent<UIDepth>().order = UIFlag;
                        // The name set here lets MysticalBookChanged find this effect by name and
                        // destroy it.
                        obj.name = "EUI_Mumbojumbo02";
                        activeEffectList.Add(obj);
                        obj.SetActive(true);
                    });
                }
                else if (awakeState == (int)TplMysticalBookActivity.ActiveType.MYSTICAL_BOOK_UNLOCK)
                {
                    UtilTools.InstantiateUIEffect(activeSps[i].transform, "EUI_Mumbojumbo03", Vector3.one, Vector3.zero, 3, (GameObject obj) =>
                    {
                        obj.name = "EUI_Mumbojumbo03";
                        obj.transform.GetChild(0).GetComponent<UIDepth>().order = UIFlag;
                        activeEffectList.Add(obj);
                        obj.SetActive(true);
                    });
                    UtilTools.InstantiateUIEffect(activeBackEff[i], "EUI_Mumbojumbo06", Vector3.one, Vector3.zero, 3, (GameObject obj) =>
                    {
                        obj.name = "EUI_Mumbojumbo06";
                        obj.transform.GetChild(0).GetComponent<UIDepth>().order = UIFlag;
                        activeBackEffectList.Add(obj);
                        obj.SetActive(false);
                        obj.SetActive(true);
                    });
                }
            }
            bookDes.spriteName = tpldata.BookDes;
        }

        // The next condition comes from the template one level above CanActiveMaxLevel, or one
        // level above the book level when that value is 0. E.g. book 4 with CanActiveMaxLevel 2
        // reads "4_3". If no such template exists, the text is hidden.
        TplMysticalBookActivity tmp = TemplateManager.GetTemplateData<MysticalBookActivityData>().GetTemplate(UtilTools.StringBuilder(id, "_", ObjectManager.mRole.mysticalBookActiveData.CanActiveMaxLevel(tpldata.BookID) + 1));
        if (ObjectManager.mRole.mysticalBookActiveData.CanActiveMaxLevel(tpldata.BookID) == 0)
        {
            tmp = TemplateManager.GetTemplateData<MysticalBookActivityData>().GetTemplate(UtilTools.StringBuilder(id, "_", ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(tpldata.BookID) + 1));

        }
        if (tmp != null)
        {
            unLockCondition.gameObject.SetActive(true);
            switch ((TplMysticalBookActivity.MysticalBookType)tmp.ActivityType)
            {
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_LEVEL:
                    UIHelp.ShowLimitLevel(unLockCondition, tmp.ActivityValue, false,
                                                        tmp.OpenCondition, true);
                    break;
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_ABILITY:
                    UIHelp.ShowLimitPower(unLockCondition, tmp.ActivityValue, tmp.OpenCondition, false);
                    break;
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_ORANGE_EQUIPMENT:
                    UIHelp.ShowLimitLevel(unLockCondition, tmp.ActivityValue, false, tmp.OpenCondition, true);
                    break;
                default:
                    // The remaining types put the condition string, formatted with the value, into
                    // the MysticalBookLock text.
                    unLockCondition.text = string.Format(TextManager.GetUIString("MysticalBookLock"), System.SystemEx.FormatEx(TextManager.GetUIString(tmp.OpenCondition), tmp.ActivityValue));
                    break;
            }
        }
        else
        {
            unLockCondition.gameObject.SetActive(false);
        }


    }


    /// <summary>
    /// 显示洗髓属性
    /// </summary>
    private void ShowSelfAttr(int id)
    {
        // Five rows are built only while attrPrefablist does not hold five. After that the same
        // rows are reused, so later calls add no objects.
        float power = 0;
        List<MysticalBookBaptiseRecordItem> items = ObjectManager.mRole.mysticalBookBaptiseData.GetMysticalBookBaptiseData(id);
        for (int i = 0; i < 5; i++)
        {
            GameObject attrGo = null;
            if (attrPrefablist.Count != 5)
            {
                attrGo = UnityEngine.Object.Instantiate(attrSubPrefab) as GameObject;
                attrGo.SetActive(true);
                attrGo.transform.AttachTo(oldAttrContainer, true);
            }
            else
            {
                attrGo = attrPrefablist[i];
            }
            Text attrValue = attrGo.FindChild<Text>("attrValue");
            Slider slider = attrGo.FindChild<Slider>("progressSlider");
            // Rows past the number of saved attributes show as locked, with an empty slider.
            if (i < items.Count)
            {
                attrGo.FindChild("Locked").SetActive(false);
                attrValue.gameObject.SetActive(true);
                attrValue.text = UtilTools.StringBuilder(TextManager.GetString(items[i].attrName), "+", items[i].attrValue);
                // The slider fill is the value over the maximum for that attribute, pack library
                // and slot. E.g. 30 of a 120 maximum gives 0.25.
                slider.value = (float)items[i].attrValue / UtilsProp.GetMaxAttrValue(items[i].attrName, tpldata.PackLibID, i);
                power += UtilsProp.BaseCalcPower(items[i].attrName, items[i].attrValue);
            }
            else
            {
                attrGo.FindChild("Locked").SetActive(true);
                attrValue.gameObject.SetActive(false);
                slider.value = 0;
            }
            if (!attrPrefablist.Contains(attrGo))
                attrPrefablist.Add(attrGo);
        }

        // Power is rounded up for display, but the raw float is kept in oldPower for the
        // comparison.
        subPower.text = Mathf.CeilToInt(power).ToString();
        oldPower = power;
        // The totals are refreshed too, since the saved attributes feed them.
        ShowAllAttr();
    }


    /// <summary>
    /// 玄书洗髓属性
    /// </summary>
    private void ShowResultAttr(int id)
    {
        // Result rows are always destroyed and rebuilt, unlike the reused saved rows.
        newPower = 0;
        RecycleAttrResultList();
        List<MysticalBookBaptiseRecordItem> items = ObjectManager.mRole.mysticalBookResultBaptiseData.GetMysticalBookBaptiseData(id);

        // With a pending result, Save appears and the two buttons move apart to x 80 and -80.
        // Without one, Save hides and Baptise moves back to x 0.
        if (items.Count > 0)
        {
            saveBtn.gameObject.SetActive(true);
            saveBtn.GetComponent<RectTransform>().DOAnchorPosX(80, 0.2f);
            baptiseBtn.GetComponent<RectTransform>().DOAnchorPosX(-80, 0.2f);
            emptyTipGo.SetActive(false);
        }
        else
        {
            saveBtn.gameObject.SetActive(false);
            baptiseBtn.GetComponent<RectTransform>().DOAnchorPosX(0, 0.2f);
            emptyTipGo.SetActive(true);
        }

        for (int i = 0; i < items.Count; i++)
        {
            GameObject attrGo = UnityEngine.Object.Instantiate(attrSubPrefab) as GameObject;
            attrGo.transform.AttachTo(newAttrContainer, true);
            Text attrValue = attrGo.FindChild<Text>("attrValue");
            Slider slider = attrGo.FindChild<Slider>("progressSlider");
            attrGo.SetActive(true);
            attrGo.FindChild("Locked").SetActive(false);
            attrValue.gameObject.SetActive(true);
            attrValue.text = UtilTools.StringBuilder(TextManager.GetString(items[i].attrName), "+", items[i].attrValue);
            slider.value = (float)items[i].attrValue / UtilsProp.GetMaxAttrValue(items[i].attrName, tpldata.PackLibID, i);
            newPower += UtilsProp.BaseCalcPower(items[i].attrName, items[i].attrValue);
            attrResultList.Add(attrGo);
        }
        // Zero result power hides both arrows. Equal power counts as up, e.g. 50 against 50 shows
        // powerUp.
        if (newPower == 0)
        {
            powerUp.SetActive(false);
            powerDown.SetActive(false);
        }
        else
        {
            powerUp.SetActive(newPower >= oldPower);
            powerDown.SetActive(oldPower > newPower);
        }
    }


    /// <summary>
    /// 回收预制
    /// </summary>
    private void RecycleAttrPrefab()
    {
        // Destroys the saved-attribute rows. With the list emptied, ShowSelfAttr would build five
        // new rows.
        for (int i = 0; i < attrPrefablist.Count; i++)
        {
            UnityEngine.Object.Destroy(attrPrefablist[i]);
        }
        attrPrefablist.Clear();
    }


    /// <summary>
    /// 回收属性对象
    /// </summary>
    private void RecycleAttrResultList()
    {
        // Destroys every pending-result row and empties the list.
        for (int i = 0; i < attrResultList.Count; i++)
        {
            UnityEngine.Object.Destroy(attrResultList[i]);
        }
        attrResultList.Clear();
    }


    /// <summary>
    /// costNormalItem is set to null after recycling, so ShowBookInfo will not return it to the
    /// pool a second time.
    /// </summary>
    public void OnCloseSubPanel()
    {
        if (costNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                                                               costNormalItem.gameObject);
            costNormalItem = null;
        }
        RecycleEffect();
        ObjectManager.mRole.mysticalBookRecordData.UnRegisBookItemCallBack(MysticalBookChanged);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(BagItemCallBack);
        ObjectManager.mRole.mysticalBookResultBaptiseData.mysticalBookResultChangedCallBack.RemoveCalls(MysticalBookResultChangedCallBack);
        ObjectManager.mRole.mysticalBookBaptiseData.mysticalBookChangedCallBack.RemoveCalls(MysticalBookChangedCallBack);
    }

    #endregion 窥见


    /// <summary>
    /// 构造unlock提示
    /// </summary>
    public void InitTipPanel()
    {
        // The tip panel's widgets live under NotOpenSkillPanel and are found once, during OnInit.
        closeTipBtn = gameObject.FindChild<Button>("closeTipBtn");
        unLockTipCondition = gameObject.FindChild<Text>("unLockTipCondition");
        tipSkillIcon = gameObject.FindChild<UGUISprite>("tipSkillIcon");
        tipSkillName = gameObject.FindChild<Text>("tipSkillName");
        tipSkillDes = gameObject.FindChild<Text>("tipSkillDes");
        tipBookIcon = gameObject.FindChild<UGUISprite>("tipBookIcon");
        tipBookName = gameObject.FindChild<UGUISprite>("tipBookName");
        tipPanel = gameObject.FindChild("NotOpenSkillPanel");
        goBtn = gameObject.FindChild<Button>("goBtn");
        imageTipBookDesc = gameObject.FindChild<UGUISprite>("NotOpenSkillPanel/tipBookIcon/bookDes");

        BindButton(closeTipBtn, () =>
        {
            tipPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake, true, 0, 118);

        BindButton(goBtn, () =>
        {
            // Reads curSelectData, which ShowTipInfo sets before the tip panel is shown. The task
            // type only shows a message, and each other listed type opens a panel.
            switch ((TplMysticalBookActivity.MysticalBookType)curSelectData.ActivityType)
            {
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_TASK:
                    SystemText.ShowNoneSystemText(UIHelp.GetLimitLevelText(curSelectData.ActivityValue, false, curSelectData.OpenCondition, curSelectData.ActivityType == 1), true);
                    break;
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_LEVEL:
                    UIManager.CreatePanel<ActivityPanel>();
                    break;
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_ABILITY:
                    UIManager.CreatePanel<PromotePowerPanel>();
                    break;
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_MERIDIAN:
                    // The meridian panel opens only when the role level reaches the MeridianLevel
                    // config value. Otherwise a message is shown.
                    if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("MeridianLevel"))
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("MeridianNotOpen"), true);
                        return;
                    }
                    UIManager.CreatePanel<SkillUsePanel>();
                    break;
                case TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_ORANGE_EQUIPMENT:
                    UIManager.CreatePanel<ForgePanel>();
                    break;
                default:
                    break;
            }
        }, UIBase.ButtonAniType.shake, true, 0, 118);
    }


    /// <summary>
    /// 显示tip信息
    /// </summary>
    /// <param name="data"></param>
    private void ShowTipInfo(TplMysticalBookActivity data)
    {
        // Stored first, so goBtn always acts on the template whose tip is on screen.
        curSelectData = data;
        tipBookIcon.spriteName = data.BookIcon;
        tipBookName.spriteName = data.BookName;
        // Task-type and level-type conditions show a level limit, and all others format the
        // condition text with the value.
        if (data.ActivityType == (int)TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_TASK)
        {
            UIHelp.ShowLimitLevel(unLockTipCondition, data.ActivityValue, true, data.OpenCondition, true);
        }
        else if (data.ActivityType == (int)TplMysticalBookActivity.MysticalBookType.MYSTICAL_BOOK_ACTIVITY_BY_LEVEL)
        {
            UIHelp.ShowLimitLevel(unLockTipCondition, data.ActivityValue, true, data.OpenCondition, true);
        }
        else
        {
            unLockTipCondition.text = System.SystemEx.FormatEx(TextManager.GetUIString(data.OpenCondition), data.ActivityValue);
        }
        tipSkillIcon.spriteName = data.SkillIcon;
        tipSkillName.text = TextManager.GetUIString(data.SkillName);
        tipSkillDes.text = TextManager.GetUIString(data.SkillDes);
        imageTipBookDesc.spriteName = data.BookDes;
    }
    /// <summary>
    /// Loads the book's level-1 template through GetTpl and passes it to the overload above.
    /// </summary>
    private void ShowTipInfo(int id)
    {
        TplMysticalBookActivity data = TemplateManager.GetTemplateData<MysticalBookActivityData>().
            GetTpl(UtilTools.StringBuilder(id, "_", 1));
        ShowTipInfo(data);
    }
}
