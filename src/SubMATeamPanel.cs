/*
 * Builds the master-apprentice team list from the role's master-apprentice record, giving each
 * member a pooled SubMATeamItem and keeping it current through record callbacks. Items are keyed
 * by member name in dicSubMaTeamItems, with each member's slot index in dicSubMaIndex. RefreshUI
 * creates items through AddItem while the panel is not yet marked open, and reopens the existing
 * items through RefreshItem after that. Insert, remove and update callbacks from both the member
 * record and the fight record feed back into AddItem, DelItem or RefreshUI. OnClose unregisters
 * the callbacks and closes every item, and closing an item sends it back to its pool.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Common.FunctionSwitch;
using Common.Structs;
using Common.ExtraLabel;

public class SubMATeamPanel : SubPanelLogic
{
    Transform masterItemParent;
    Transform apprenticeItemParent;
    Button btnHelp;
    GameObject masterTipsGo;
    GameObject apprenticeTipsGo;

    /// <summary>
    /// Member name to its row; names are the dictionary keys.
    /// </summary>
    DictionaryEx<string, SubMATeamItem> dicSubMaTeamItems;
    /// <summary>
    /// Member name to the slot index last passed to that row's Open, -1 for the master.
    /// </summary>
    DictionaryEx<string, int> dicSubMaIndex;
    /// <summary>
    /// Running apprentice counter, reset by each RefreshUI so apprentices are numbered 0, 1, 2 in
    /// record order.
    /// </summary>
    int index;

    protected override void OnInit()
    {
        base.OnInit();
        // The dictionaries are created only once, so the same instances outlive repeated
        // initialisation.
        if (dicSubMaTeamItems == null)
        {
            dicSubMaTeamItems = new DictionaryEx<string, SubMATeamItem>();
        }
        if (dicSubMaIndex == null)
        {
            dicSubMaIndex = new DictionaryEx<string, int>();
        }
        masterItemParent = gameObject.FindChild<Transform>("Root/All/Master");
        apprenticeItemParent = gameObject.FindChild<Transform>("Root/All/ApprenticeScroll/Viewport/Content");

        btnHelp = gameObject.FindChild<Button>("Root/All/BtnHelp");
        BindButton(btnHelp, () =>
        {
            FriendPanel panel = UIManager.GetPanelScript<FriendPanel>();
            if (panel != null)
                panel.ShowTips("Friendpanel_MATeamTips");
        });

        BindButton(gameObject.FindChild<Button>("Root/All/CloseBtn"), Hide, UIBase.ButtonAniType.shake);
        BindButton(gameObject.FindChild<Button>("BG"), Hide, UIBase.ButtonAniType.shake);
        masterTipsGo = gameObject.FindChild("Root/All/MasterTips");
        apprenticeTipsGo = gameObject.FindChild("Root/All/ApprenticeTips");
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // First open registers callbacks before building rows, then marks rows whose test reward
        // can be claimed from the testing red-point tipper's two name lists.
        if (!isOpened)
        {
            RegistServerCallBack();
            RefreshUI();
            //设置好友已获奖标记
            var testingRedPointTipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.MATestingRedPointTipper) as RedPoint.MATestingRedPointTipper;
            SetItemCanGetAward(testingRedPointTipper.fightList, testingRedPointTipper.figthedList);
        }
        else
        {
            RefreshUI();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        UnRegistSeverCallBack();

        if (dicSubMaTeamItems != null && dicSubMaTeamItems.Count > 0)
        {
            for (int i = 0; i < dicSubMaTeamItems.Count; i++)
            {
                // Keys are read by position from the dictionary's mList so that each row is
                // closed.
                dicSubMaTeamItems[dicSubMaTeamItems.mList[i]].Close();
            }
        }
    }

    #region 私有函数
    /// <summary>
    /// isOpened picks the path: before the panel counts as open each member gets a new row,
    /// afterwards existing rows are reopened with fresh data.
    /// </summary>
    void RefreshUI()
    {
        index = 0;
        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);

        var list = ObjectManager.mRole.masterApprenticeReccord.GetValueList();
        for (int i = 0; i < list.Count; i++)
        {
            if (!isOpened)
            {
                AddItem(list[i], masterName);
            }
            else
            {
                RefreshItem(list[i], masterName);
            }
        }
    }

    /// <summary>
    /// A member whose name equals masterName gets slot -1 under the master parent; every other
    /// member is numbered from the counter under the apprentice scroll content. For a list [M, A,
    /// B] with M the master, this gives M -1, A 0, B 1.
    /// </summary>
    void AddItem(MAMemberInfoItem data, string masterName)
    {
        SubMATeamItem item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMATeamItem).GetComponent<SubMATeamItem>();
        MAFightRecordItem fightData = ObjectManager.mRole.masterApprenticeFightReccord.GetFightRecordItemByName(data.name);
        // The row is parented under the master node first and moved to the apprentice content in
        // the else branch.
        item.transform.AttachTo(masterItemParent);
        if (data.name == masterName)
        {
            item.Open(data, fightData, -1);
            item.transform.AttachTo(masterItemParent);
            dicSubMaIndex.Add(data.name, -1);
        }
        else
        {
            item.Open(data, fightData, index);
            item.transform.AttachTo(apprenticeItemParent);
            dicSubMaIndex.Add(data.name, index);
            index++;
        }
        item.gameObject.SetActive(true);

        dicSubMaTeamItems.Add(data.name, item);
        // Placeholder tips show when their parent has no children, so the check runs after the new
        // row has been parented.
        apprenticeTipsGo.SetActive(apprenticeItemParent.childCount <= 0);
        masterTipsGo.SetActive(masterItemParent.childCount <= 0);
    }

    /// <summary>
    /// Names with no row are ignored; closing the row pushes it back to the pool.
    /// </summary>
    void DelItem(MAMemberInfoItem data)
    {
        if (dicSubMaTeamItems.ContainsKey(data.name))
        {
            dicSubMaTeamItems[data.name].Close();
            dicSubMaTeamItems.Remove(data.name);
            dicSubMaIndex.Remove(data.name);
        }
    }

    /// <summary>
    /// Only rows that already exist are reopened; members without a row get no row here and do not
    /// advance the counter.
    /// </summary>
    void RefreshItem(MAMemberInfoItem data, string masterName)
    {
        MAFightRecordItem fightData = ObjectManager.mRole.masterApprenticeFightReccord.GetFightRecordItemByName(data.name);
        if (data.name == masterName)
        {
            if (dicSubMaTeamItems.ContainsKey(data.name))
            {
                dicSubMaTeamItems[data.name].Open(data, fightData, -1);
                if (!dicSubMaIndex.ContainsKey(data.name))
                {
                    dicSubMaIndex.Add(data.name, -1);
                }
                else
                {
                    dicSubMaIndex[data.name] = -1;
                }
            }
        }
        else
        {
            if (dicSubMaTeamItems.ContainsKey(data.name))
            {
                // The row is reopened with its stored index, and the stored index is then set to
                // the current counter for the next refresh.
                dicSubMaTeamItems[data.name].Open(data, fightData, dicSubMaIndex[data.name]);
                if (!dicSubMaIndex.ContainsKey(data.name))
                {
                    dicSubMaIndex.Add(data.name, index);
                }
                else
                {
                    dicSubMaIndex[data.name] = index;
                }
                index ++;
            }
        }
    }
    #endregion

    #region 响应服务器回调
    /// <summary>
    /// Each Regist call here must be paired with the UnRegist in OnClose so callbacks stop reaching
    /// a closed panel.
    /// </summary>
    void RegistServerCallBack()
    {
        if (ObjectManager.mRole == null)
            return;
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordModify);
        ObjectManager.mRole.masterApprenticeFightReccord.RegistCallback(OnMAFightRecordModify);
    }

    void UnRegistSeverCallBack()
    {
        if (ObjectManager.mRole == null)
            return;
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordModify);
        ObjectManager.mRole.masterApprenticeFightReccord.UnRegistCallback(OnMAFightRecordModify);
    }

    void OnMARecordAdd(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.INSERT)
        {
            string masterName = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
            AddItem(item, masterName);
        }
    }

    void OnMARecordDel(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.REMOVE)
        {
            DelItem(item);
        }
    }

    void OnMARecordModify(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.UPDATE)
        {
            RefreshUI();
        }
    }

    /// <summary>
    /// Fight record changes redraw every row, so a started or finished test updates its button.
    /// </summary>
    void OnMAFightRecordModify(RecordMode mode, string key, MAFightRecordItem item)
    {
        if (mode == RecordMode.UPDATE || mode == RecordMode.INSERT)
        {
            RefreshUI();
        }
    }
    #endregion

    /// <summary>
    /// Names without a row are skipped; delNames run second, so a name in both lists ends with its
    /// red point off.
    /// </summary>
    public void SetItemCanGetAward(List<string> addNames,List<string> delNames) 
    {
        for(int i = 0 ;i< addNames.Count;i++)
        {
            if (dicSubMaTeamItems.ContainsKey(addNames[i]))
            {
                dicSubMaTeamItems[addNames[i]].ShowRedPoint(true);
            }
        }
        for (int i = 0; i < delNames.Count; i++)
        {
            if (dicSubMaTeamItems.ContainsKey(delNames[i]))
            {
                dicSubMaTeamItems[delNames[i]].ShowRedPoint(false);
            }
        }
    }
}
