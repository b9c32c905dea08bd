/*
 * Lists passive skill attributes for one type, passed as the first open parameter: the bonuses
 * from the current record and the role's totals. Rows come from a pool created at init and are
 * tracked in propItemList. They go back to the pool before each rebuild and on close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// 天赋属性界面
/// </summary>
[Logic]
public class MeridianPropPanel : PanelLogic {

    private Button closePropPanelBtn;

    /// <summary>
    /// 当前加成属性  tiems
    /// </summary>
    private Transform curPropItemContainer;

    /// <summary>
    /// 现有属性 items
    /// </summary>
    private List<GameObject> propItemList;

    /// <summary>
    /// 总属性  items
    /// </summary>
    private Transform totalPropItemContainer;

    private int type;

    private GameObject propPrefab;
    private GameObject noAttrObj;

    public MeridianPropPanel(string name) : base("MeridianPropPanel") { }
    protected override void OnInit() {
        base.OnInit();
        propItemList = new List<GameObject>();
        propPrefab = gameObject.FindChild("PropPrefab");
        noAttrObj = gameObject.FindChild("noHaveAttr");
        totalPropItemContainer = gameObject.FindChild<Transform>("totalPropItemContainer");
        curPropItemContainer = gameObject.FindChild<Transform>("curPropItemContainer");
        closePropPanelBtn = gameObject.FindChild<Button>("ExtraBackBtn");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PropPrefab, propPrefab);

        BindButton(closePropPanelBtn, () => { HideSelf(); }, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] showParams) {
        base.OnOpen(showParams);
        // The first open parameter must be an int, or the cast throws.
        type = (int)showParams[0];
        OpenPropPanel();
    }

    protected override void OnClose(bool pushSelf) {
        base.OnClose(pushSelf);
        // Rows go back to the pool before the pool itself is torn down.
        RecyclePropItem();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PropPrefab);
    }

    private void OpenPropPanel() {
        RecyclePropItem();
        //当前提供属性
        Dictionary<string, int> propDic = ObjectManager.mRole.passiveSkillRecordData.GetProp(type);
        // The no-attribute notice only reflects the current bonuses, not the totals.
        noAttrObj.SetActive(propDic.Count <=0);
        for (int i = 0; i < propDic.Count; i++)  {
            GameObject propItemObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PropPrefab);
            propItemObj.SetActive(true);
            propItemObj.transform.AttachTo(curPropItemContainer);
            Text propText = propItemObj.GetComponent<Text>();
            // A Dictionary's Keys and Values enumerate in matching order, so index i pairs a name
            // with its value.
            string nameKey = propDic.Keys.ToList()[i];
            int numValue = propDic.Values.ToList()[i];
            if (nameKey.Contains("Rate")){
                // Rate values are divided by 100 before the % sign, so 250 shows as "+2.5%".
                propText.text = TextManager.GetString(nameKey) + "  +" + (numValue * 1F / 100) + "%";
            }else{
                propText.text = TextManager.GetString(nameKey) + "  +" + numValue;
            }
            
            propItemList.Add(propItemObj);
        }

        //总属性
        propDic = ObjectManager.mRole.GetTotalPassiveSkillProp(type);
        // The totals reuse the same formatting and pool but go into the second container.
        for (int i = 0; i < propDic.Count; i++) {
            GameObject propItemObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PropPrefab);
            propItemObj.SetActive(true);
            propItemObj.transform.AttachTo(totalPropItemContainer);
            Text propText = propItemObj.GetComponent<Text>();
            string nameKey = propDic.Keys.ToList()[i];
            int numValue = propDic.Values.ToList()[i];
            if (nameKey.Contains("Rate")) {
                propText.text = TextManager.GetString(nameKey) + "  +" + (numValue * 1F / 100) + "%";
            } else {
                propText.text = TextManager.GetString(nameKey) + "  +" + numValue;
            }
            
            propItemList.Add(propItemObj);
        }
    }


    private void RecyclePropItem() {
        // Pushed rows are not deactivated here; each one is set active again when popped.
        for (int i = 0; i < propItemList.Count; i++) {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PropPrefab, propItemList[i]);
        }
        propItemList.Clear();
    }
}
