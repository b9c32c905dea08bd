/*
 * Builds a picker of hang-up spots from a settings table filtered by the role's nation, listing
 * the spots that match the role's level first, and lets the player travel to one and start hanging
 * up. OnInit creates the pools and lists, reads the table through GetFinalInfo, then builds one
 * pooled tab per spot and keeps the tab actions so that OnOpen can select the first tab a frame
 * later. Selecting a tab loads the region map, refills the award icons, binds the go button to
 * that spot and places map markers. ClearPool recycles awards and markers before each refill and
 * on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HangUpSettingPanel : PanelLogic
{
    #region Private Property

    //去挂机按钮
    private Button _mGoBtn;

    //关闭面板按钮
    private Button _mCloseBtn;

    //地图图片
    private Image _mShowImage;

    //奖励
    private GameObject _mAwardsParent;

    //挂机地点父级
    private GameObject _mHangUpParent;

    //挂机地点Prefab
    private GameObject _mHangUpItem;

    //标点Prefab
    private GameObject _mPointItem;

    //标点父级
    private GameObject _mPointParent;

    //推荐信息
    private List<HangUpSettingTpl> _mRecommendInfos;

    //挂机详细信息
    private List<HangUpSettingTpl> _mHangUpInfos;

    //缓存对象
    private List<NormalItem> _mNormalList;

    //标点
    private List<GameObject> _mPointList;

    //挂机地点Tab点击事件
    private List<System.Action> _mAddressTab;

    //挂机地点对象
    private List<GameObject> _mTabList;

    #endregion

    public HangUpSettingPanel():base("HangUpSettingPanel"){}

    protected override void OnInit()
    {
        base.OnInit();
        _mShowImage = gameObject.FindChild<Image>("Root/Right/Middle/Image");
        _mAwardsParent = gameObject.FindChild("Right/Awards/Viewport/Content");
        _mGoBtn = gameObject.FindChild<Button>("Root/Right/GoTo");
        _mHangUpItem = gameObject.FindChild("Root/Left/Viewport/AddList/HangUpItem");
        _mPointItem = gameObject.FindChild("Root/Right/Middle/Image/PointItem");
        _mHangUpParent = gameObject.FindChild("Root/Left/Viewport/AddList");
        _mPointParent = gameObject.FindChild("Root/Right/Middle/Image");
        _mCloseBtn = gameObject.FindChild<Button>("Root/BG/CloseBtn");
        // Both templates become pool sources here; tabs and markers are later taken from these
        // pools and returned to them under the same keys.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HangUpItem,_mHangUpItem,false);
        PoolManagerUtils.CreatePrefabPool("PointItem",_mPointItem,false);
        // The lists exist before GetFinalInfo adds to _mRecommendInfos and before InitTabs adds
        // tab objects.
        _mNormalList = new List<NormalItem>();
        _mTabList = new List<GameObject>();
        _mPointList = new List<GameObject>();
        _mRecommendInfos = new List<HangUpSettingTpl>();
        _mHangUpInfos = new List<HangUpSettingTpl>();
        GetFinalInfo();
        BindButton(_mCloseBtn, HideSelf);
        // Runs after GetFinalInfo because one tab is built per entry of _mHangUpInfos.
        _mAddressTab = InitTabs();

    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        StartCoroutine(SetSelect());
    }

    /// <summary>
    /// 初始化状态栏
    /// </summary>
    /// <returns></returns>
    private List<System.Action> InitTabs()
    {
        ToggleTab[] tab = new ToggleTab[_mHangUpInfos.Count];
        for (int i = 0, count = _mHangUpInfos.Count; i < count; i++)
        {
            ToggleTab mTab = new ToggleTab();
            GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_HangUpItem);
            // Tab i shows _mHangUpInfos[i], and its pooled object is named with that index.
            obj.name = i.ToString();
            obj.SetActive(true);
            //赋值
            var info = _mHangUpInfos[i];
            //是否为推荐
            GameObject recommend = obj.FindChild("recommend");
            //地点名称
            Text sceneName = obj.FindChild<Text>("Name");
            //推荐等级
            Text recommendLevel = obj.FindChild<Text>("Level");
            // Monster level and the min/max range are multiplied by UIHelp.UIShowLevelTimes for
            // display only; the name line is the monster name followed by its scaled level in
            // parentheses.
            sceneName.text = TextManager.GetNameString(info.MonsterId)+"("+TextManager.GetUIString("BossPanel_BossItem_Level").FormatEx(info.MonsterLevel*UIHelp.UIShowLevelTimes)+")";
            recommendLevel.text = TextManager.GetUIString("HangUpSettingPanel_LevelText").FormatEx(info.MinLevel*UIHelp.UIShowLevelTimes, info.MaxLevel*UIHelp.UIShowLevelTimes);
            // The recommend badge shows only for spots that GetFinalInfo picked as matching the
            // role's level at init.
            recommend.SetActive(_mRecommendInfos.Contains(info));
            mTab.m_ActiveObj = obj.FindChild("Select");
            mTab.m_TabBtn = obj.GetComponent<Button>();
            // Each tab's action captures its own info, so the go button and markers refer to the
            // last selected spot.
            mTab.m_ToggleAction = ()=>
            {
                SceneIdComparision senceConfig = MapConfigManager.GetSceneIDComparisionData(info.SeceneId);
                // With no scene mapping, the previous map image stays while the awards and markers
                // still update.
                if (senceConfig != null)
                {
                    BindImage(_mShowImage, UtilTools.StringBuilder(ResourceDefine.MapTexPath,"Regionmap/",senceConfig.RegionId), null);
                }
                // ShowAwards returns old awards and markers to their pools through ClearPool, so
                // it runs before the new markers below are added; otherwise they would be recycled
                // at once.
                ShowAwards(info.Award);
                BindButton(_mGoBtn, () =>
                {
                    // Hang-up is stopped before travel and turned back on only by the arrival
                    // callback, and the panel hides without waiting for arrival.
                    HangUpManager.CloseHangup();
                    //设置导航并且打开挂机
                    FindRoadTool.FindPath(info.SeceneId.ToString(),info.Position,2,()=>
                    {
                        HangUpManager.SetHangUp();
                    },null);
                    HideSelf();
                },UIBase.ButtonAniType.shake);
                // One pooled marker per IconPosition, placed in the map image's local space and
                // tracked in _mPointList so ClearPool can return it.
                foreach (var position in info.IconPosition)
                {
                    var point = PoolManagerUtils.PopPrefab("PointItem");
                    point.SetActive(true);
                    point.transform.AttachTo(_mPointParent.transform);
                    point.transform.localPosition = position;
                    _mPointList.Add(point);
                }
            };
            tab[i] = mTab;
            obj.transform.AttachTo(_mHangUpParent.transform);
            _mTabList.Add(obj);
        }
        return BindTab(tab);
    }

    /// <summary>
    /// 显示奖励
    /// </summary>
    /// <param name="awards"></param>
    private void ShowAwards(string awards)
    {
        // Previous award icons and markers go back to their pools first; if the award string isn't
        // parsed, no award is shown.
        ClearPool();
        Dictionary<ItemInfo, int> dic = new Dictionary<ItemInfo, int>();
        if (UtilsProp.GetItemInfoByStr(awards,ref dic))
        {
            foreach (var keyValue in dic)
            {
                // One NormalItem per parsed item, with the dictionary value as its count.
                NormalItem item = UIManager.CreateNormalItem(keyValue.Key,keyValue.Value);
                item.gameObject.SetActive(true);
                item.transform.AttachTo(_mAwardsParent.transform);
                _mNormalList.Add(item);
            }
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Recycles awards and markers, then returns the tab objects built in OnInit to their pool.
        ClearPool();
        if (_mTabList != null)
        {
            foreach (var obj in _mTabList)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_HangUpItem,obj);
            }
            _mTabList.Clear();
        }
    }

    private void ClearPool()
    {
        // The null checks guard against lists that have not been created yet.
        if (_mNormalList != null)
        {
            foreach (var item in _mNormalList)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,item.gameObject);
            }
            _mNormalList.Clear();
        }

        if (_mPointList != null)
        {
            foreach (var item in _mPointList)
            {
                PoolManagerUtils.PushPrefab("PointItem",item);
            }
            _mPointList.Clear();
        }
    }

    /// <summary>
    /// 读表封装
    /// </summary>
    private void GetFinalInfo()
    {
        // Keeps rows whose Nation equals NationType.None, which pass for any role, or equals the
        // role's nation.
        var mBaseDatas = (TemplateManager.GetTemplateData<HangUpSettingData>().QueryAll(h => h.Nation == (int)NationType.None || h.Nation == ObjectManager.mRole.Nation)).ToList();
        int level = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("Level", ref level);
        // A row is recommended when the role's level lies within MinLevel and MaxLevel, with both
        // ends inclusive.
        for (int i = 0; i < mBaseDatas.Count; i++)
        {
            if (level >= mBaseDatas[i].MinLevel && level <= mBaseDatas[i].MaxLevel)
            {
                _mRecommendInfos.Add(mBaseDatas[i]);
            }
        }
        
        // Recommended rows are removed from the base list so that none appears twice in the final
        // order.
        foreach (var recommend in _mRecommendInfos)
        { 
            mBaseDatas.Remove(recommend); 
        }
        _mRecommendInfos = _mRecommendInfos.OrderBy(r => r.MinLevel).ToList();
        mBaseDatas = mBaseDatas.OrderBy(r => r.MinLevel).ToList();
        // The result is the recommended rows sorted by MinLevel, followed by the rest sorted the
        // same way. For example, at level 30 the rows A(20-40), B(1-10) and C(25-35) give A, C, B.
        _mHangUpInfos = _mRecommendInfos.Concat(mBaseDatas).ToList();
    }

    /// <summary>
    /// 设置默认选中为第一个挂机地点
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetSelect()
    {
        // Yielding a plain value makes Unity resume the coroutine on the next frame, so the first
        // tab's action runs one frame after opening.
        yield return 1;
        _mAddressTab[0]();
    }

    private enum NationType
    {
        /// <summary>
        /// Rows with this value, 0 as an int, pass the nation filter for every role.
        /// </summary>
        None,
        JiangHu,
        ChaoTing,
    }
}
