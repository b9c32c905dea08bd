/*
 * Shows the soul bonuses of the equipped meridian stones. On open it groups the stones by the
 * SoulType of their template, sorts the groups by stone count and builds one block per group. Each
 * block lists the bonus at 2, 4 and 6 stones, green when the group already has that many stones
 * and grey otherwise, with the text read from the soul package templates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

[Logic]
public class MerdianSoulPanel : PanelLogic{
    private Button closeBtn;
    private Button bgCloseBtn;

    private GameObject soulPrefab;
    private GameObject soulAttrPrefab;
    private Transform soulPrefabContainer;
    /// <summary>
    /// Maps a soul type to the stones that carry it. InitSoulMeridainDic fills it and ShowSoulAttr
    /// reads it.
    /// </summary>
    private Dictionary<int, List<MeridianItem>> soulMeridainDic;
    public MerdianSoulPanel(string name) : base("MerdianSoulPanel") {

    }
    protected override void OnInit() {
        soulMeridainDic = new Dictionary<int, List<MeridianItem>>();
        base.OnInit();
        closeBtn = gameObject.FindChild<Button>("awardBackBtn");
        soulPrefab = gameObject.FindChild("soulPrefab");
        soulAttrPrefab = gameObject.FindChild("soulAttrPrefab");
        soulPrefabContainer = gameObject.FindChild<Transform>("SoulPrefabContainer");
        bgCloseBtn = gameObject.FindChild<Button>("bgCloseBtn");

        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake);
        BindButton(bgCloseBtn, HideSelf, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] showParams) {
        base.OnOpen(showParams);
        InitSoulMeridainDic();
        ShowSoulAttr();
    }
    private void ShowSoulAttr() {
        foreach(var meridainSoulItem in soulMeridainDic) {
            // Groups are only created with at least one stone, so every entry InitSoulMeridainDic
            // makes passes this check.
            if(meridainSoulItem.Value.Count>=1) {
                GameObject soulPrefabObj = GameObject.Instantiate(soulPrefab);
                soulPrefabObj.SetActive(true);
                soulPrefabObj.transform.AttachTo(soulPrefabContainer);
                Text soulName = soulPrefabObj.FindChild<Text>("soulName");
                soulName.text = TextManager.GetNameString("SoulType"+ meridainSoulItem.Key);
                Transform soulAttrPrefabContainer = soulPrefabObj.FindChild<Transform>("soulAttrPrefabContainer");
                // Three tiers at 2, 4 and 6 stones. A group of 3 shows tier 2 green and tiers 4
                // and 6 grey.
                for(int i=0; i<3;i++) {
                    GameObject soulAttrPrefabObj = GameObject.Instantiate(soulAttrPrefab);
                    soulAttrPrefabObj.SetActive(true);
                    soulAttrPrefabObj.transform.AttachTo(soulAttrPrefabContainer);
                    Text soulAttrText = soulAttrPrefabObj.GetComponent<Text>();
                    // Format argument 0 is the stone threshold and argument 1 is the bonus text
                    // from GetSoulAttr.
                    soulAttrText.text = string.Format(TextManager.GetUIString("MeridianSoulAttr"), 2* (i+1), GetSoulAttr(meridainSoulItem.Key, 2* (i + 1)));
                    if (meridainSoulItem.Value.Count >= 2 * (i + 1)) {
                        soulAttrText.text = LabelTool.GreenString(soulAttrText.text);
                    }else {
                        soulAttrText.text = LabelTool.WhiteGrey(soulAttrText.text);
                    }
                }
            }      
        }
    }

    private string GetSoulAttr(int soulType,int stoneCount) {
        string attrDesc=string.Empty;
        // The template key is type, underscore, count, so type 2 at 4 stones reads "2_4". A
        // package id of 0 or below yields an empty string.
        int soulPackID= TemplateManager.GetTemplateData<BianstoneSoulData>().GetTemplate(soulType + "_" + stoneCount).SoulPackageId;
        if(soulPackID>0) {
            PropPackNew soulPack = PropManager.GetMeridianPack(soulPackID);
            for (int i = 0; i < UtilsProp.GetPropList(soulPack).Count; i++) {
                BasePackInfo soulAttr = UtilsProp.GetPropList(soulPack)[i] as BasePackInfo;
                // Each entry adds two spaces, the localized attribute name, ":+" and the value.
                // Names containing "Rate" get a "%" suffix, so a rate of 5 reads "+5%".
                attrDesc = attrDesc+"  "+ TextManager.GetUIString(soulAttr.ValueName) + ":+" + ((soulAttr.ValueName.Contains("Rate")) ? (object)(soulAttr.ValueNum + "%") : soulAttr.ValueNum);
            }
            return attrDesc;
        }
        return attrDesc;
    }
    private void InitSoulMeridainDic() {
        List<MeridianItem> meridainItemList = Instance.Get<MeridianDataView>().meridianPosItemDic.Values.ToList<MeridianItem>();
        for(int i=0; i<meridainItemList.Count;i++) {
            // The stone template key is the item id with the colour appended as text. Stones whose
            // SoulType is 0 or below join no group.
            TplBianStoneMain meridianInfo = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(meridainItemList[i].itemID.ToString() + meridainItemList[i].color);
            if(meridianInfo.SoulType<=0) {
                continue;
            }
            if(soulMeridainDic.ContainsKey(meridianInfo.SoulType)) {
                soulMeridainDic[meridianInfo.SoulType].Add(meridainItemList[i]);
            }else {
                List<MeridianItem> meridianItemList = new List<MeridianItem>();
                meridianItemList.Add(meridainItemList[i]);
                soulMeridainDic[meridianInfo.SoulType] = meridianItemList;
            }
        }
        DictonarySort(ref soulMeridainDic);
        
    }
    /// <summary>
    /// 把Dictionary按值大小排序
    /// </summary>
    /// <param name="dic">将要排序的Dictionary</param>
    public static void DictonarySort(ref Dictionary<int, List<MeridianItem>> dic) {
        if(dic.Count>0) {
            // Sorts a copy of the pairs by list size, largest first, then rebuilds the dictionary
            // from it. List.Sort is not stable, so groups of equal size may come out in any order.
            List<KeyValuePair<int, List<MeridianItem>>> myList = new List<KeyValuePair<int, List<MeridianItem>>>(dic);
            myList.Sort(delegate (KeyValuePair<int, List<MeridianItem>> s1, KeyValuePair<int, List<MeridianItem>> s2) {
                if (s1.Value.Count > s2.Value.Count) {
                    return -1;
                } else if (s1.Value.Count == s2.Value.Count) {
                    return 0;
                } else if (s1.Value.Count < s2.Value.Count) {
                    return 1;
                }
                return 0;
            });
            dic.Clear();

            foreach (KeyValuePair<int, List<MeridianItem>> pair in myList) {
                dic.Add(pair.Key, pair.Value);
            }
        }
    }
    protected override void OnClose(bool pushSelf) {
        base.OnClose(pushSelf);
    }
}
