/*
 * Shows the role's master-apprentice members as pooled rows keyed by member name, with one row
 * selected and a graduation button on the right. OnOpen expects exactly one argument, the member
 * to select. While isOpened is false it reads the MasterName property and the relation flag and
 * subscribes to the role's master-apprentice record; it then builds or refreshes rows and selects
 * the argument. The record's add, remove and update callbacks keep the rows in step and move the
 * selection when the selected member goes away. OnClose unsubscribes and closes the rows, while
 * OnHide only clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubMALifePanel : SubPanelLogic
{
    private string masterName = string.Empty;
    private GameObject masterPart;
    private GameObject apprenticePart;
    private Transform masterItemParent;
    private Transform apprenticeItemParent;
    private Button btnGraduation;

    /// <summary>
    /// Rows keyed by member name. AddItem, DelItem and the selection code all look rows up by name,
    /// so the name is each row's identity.
    /// </summary>
    private DictionaryEx<string, SubMALifeItem> dicSubMaLifeItems;
    private MAMemberInfoItem curSelectItem;
    /// <summary>
    /// Relation flag read during setup. TEACHER or NO_TEACHER shows the apprentice part, and any
    /// other value shows the master part.
    /// </summary>
    private MasterApprenticeCondition mFlag;

    protected override void OnInit()
    {
        base.OnInit();

        if (dicSubMaLifeItems == null)
        {
            dicSubMaLifeItems = new DictionaryEx<string, SubMALifeItem>();
        }

        masterPart = this.gameObject.FindChild("Root/All/Left/MasterPart");
        apprenticePart = this.gameObject.FindChild("Root/All/Left/ApprenticePart");
        masterItemParent = masterPart.FindChild<Transform>("Master");
        apprenticeItemParent = apprenticePart.FindChild<Transform>("Apprentice");

        btnGraduation = this.gameObject.FindChild<Button>("Root/All/Right/Bg/ChuShiBtn");
        BindButton(btnGraduation, OnClickGraduateBtn, ButtonAniType.none, true, 0.0f);

        BindButton("CloseBtn", Hide);
        BindButton(this.gameObject.FindChild<Button>("BG"), Hide);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (args.Length != 1)
        {
            LogSystem.Log("SubMALifePanel OpenParam Error");
            Hide();
            return;
        }

        // The master name and relation flag are read and the callbacks registered only here, so
        // later opens with isOpened set reuse the stored values.
        if (!isOpened)
        {
            if (ObjectManager.mRole == null)
            {
                LogSystem.Log("SubMALifePanel OpenParam Error");
                Hide();
                return;
            }

            masterName = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
            mFlag = ObjectManager.mRole.GetMasterPupilRela();
            RegistServerCallBack();
        }

        // Rows must exist before SelectLeftItem runs, because it indexes the dictionary by the
        // member's name without a check.
        RefreshUI();
        SelectLeftItem(args[0] as MAMemberInfoItem);
    }
    
    protected override void OnClose()
    {
        base.OnClose();
        UnRegistSeverCallBack();

        if (dicSubMaLifeItems != null && dicSubMaLifeItems.Count > 0)
        {
            // mList is indexed in step with Count and its entries serve as dictionary keys, so
            // each stored row is closed.
            for (int i = 0; i < dicSubMaLifeItems.Count; i++)
            {
                dicSubMaLifeItems[dicSubMaLifeItems.mList[i]].Close();
            }
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        // With the selection cleared, the next SelectLeftItem treats any member as new. Its row is
        // then highlighted and the button state recomputed, even if it is the same member.
        curSelectItem = null;
    }

    private void RefreshUI()
    {
        RefreshLeftPart();
    }

    private void RefreshLeftPart()
    {
        if (mFlag == MasterApprenticeCondition.TEACHER || mFlag == MasterApprenticeCondition.NO_TEACHER)
        {
            apprenticePart.SetActive(true);
            masterPart.SetActive(false);
        }
        else
        {
            apprenticePart.SetActive(false);
            masterPart.SetActive(true);
        }
        
        var tmpValueList = ObjectManager.mRole.masterApprenticeReccord.GetValueList();
        for (int i = 0; i < tmpValueList.Count; ++i)
        {
            // While isOpened is false, a row is created for every record except those with
            // relationShip 2 that are not the master. Such a record falls to RefreshItem, which
            // ignores it because no row exists for it.
            if (!isOpened && (tmpValueList[i].relationShip != 2 || tmpValueList[i].name == masterName))
            {
                AddItem(tmpValueList[i], masterName);   
            }
            else
            {
                RefreshItem(tmpValueList[i]);
            }
        }
    }

    private void RefreshRightPart()
    {
        // The graduation button is hidden when the selected member is the master and shown for
        // anyone else.
        if (masterName == curSelectItem.name)
        {
            btnGraduation.gameObject.SetActive(false);
        }
        else
        {
            btnGraduation.gameObject.SetActive(true);
        }
    }

    private void AddItem(MAMemberInfoItem data, string masterName)
    {
        // Rows come from a pool and are given this panel so they can call back into it. Each is
        // parented under the master or apprentice container by comparing its name with the master
        // name passed in.
        GameObject go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SocialMALifeItem);
        SubMALifeItem item = go.GetComponent<SubMALifeItem>();
        item.subMaLifePanel = this;
        item.Open(data);

        if (data.name == masterName)
        {
            item.transform.AttachTo(masterItemParent);
        }
        else
        {
            item.transform.AttachTo(apprenticeItemParent);
        }
        item.gameObject.SetActive(true);
        dicSubMaLifeItems.Add(data.name, item);
    }

    private void RefreshItem(MAMemberInfoItem data)
    {
        // Only rows that already exist are updated; records without a row are skipped.
        if (dicSubMaLifeItems.ContainsKey(data.name))
        {
            dicSubMaLifeItems[data.name].Open(data);
        }
    }

    private void DelItem(MAMemberInfoItem data)
    {
        if (dicSubMaLifeItems.ContainsKey(data.name))
        {
            dicSubMaLifeItems[data.name].Close();
            dicSubMaLifeItems.Remove(data.name);
        }
    }

    private void OnClickGraduateBtn()
    {
        if (curSelectItem != null)
        {
            // The threshold is a config string parsed to an int. For example, with a threshold of
            // 40, a level 40 member is sent as a removal request, while a level 39 member only
            // gets the message.
            if (curSelectItem.lv >= UtilTools.IntParse(GameConfigManager.GetConfigDataById("GraduationMinLevel")))
            {
                MessageHandler.OnLogicRemoveMA(curSelectItem.uid);
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("FriendPanelCantGraduation"));
            }
        }
    }

    private void RegistServerCallBack()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }

        // All three handlers go on the same record and each filters by RecordMode, so at most one
        // of them acts on a given change.
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordModify);
    }

    private void UnRegistSeverCallBack()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }

        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordAdd);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordDel);
        ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordModify);
    }

    private void OnMARecordAdd(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.ADD)
        {
            // The master name is read fresh into a local for row placement, while the field keeps
            // the value read during setup.
            string masterName = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
            AddItem(item, masterName);
        }
    }

    private void OnMARecordDel(RecordMode mode, string key, MAMemberInfoItem item)
    {
        if (mode == RecordMode.REMOVE)
        {
            DelItem(item);
            // If the removed member was selected, the first remaining record with a row is
            // selected; with none left, the panel hides.
            if (item == curSelectItem)
            {
                var tmpValueList = ObjectManager.mRole.masterApprenticeReccord.GetValueList();
                MAMemberInfoItem nextItem = null;
                for (int i = 0; i < tmpValueList.Count; ++i)
                {
                    if (dicSubMaLifeItems.ContainsKey(tmpValueList[i].name))
                    {
                        nextItem = tmpValueList[i];
                        break;
                    }
                }
                if (nextItem != null)
                {
                    RefreshUI();
                    SelectLeftItem(nextItem);
                }
                else
                {
                    Hide();
                }
            }
        }
    }

    private void OnMARecordModify(RecordMode mode, string key, MAMemberInfoItem item)
    {
        // Any update with relationShip 2 removes that member's row, the master's included.
        if (mode == RecordMode.UPDATE && item.relationShip == 2)
        {
            DelItem(item);
            if (item == curSelectItem)
            {
                string masterName = string.Empty;
                ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
                // The replacement selection is the first entry GetNotGList returns for the current
                // master name. An empty list hides the panel.
                var tmpValueList = ObjectManager.mRole.masterApprenticeReccord.GetNotGList(masterName);
                if (tmpValueList.Count > 0)
                {
                    RefreshUI();
                    SelectLeftItem(tmpValueList[0]);
                }
                else
                {
                    Hide();
                }
            }
        }
    }

    public void SelectLeftItem(MAMemberInfoItem data)
    {
        if (data != null)
        {
            if (curSelectItem != data)
            {
                // The previous row may already have been removed by DelItem, so it is deselected
                // only if it still exists.
                if (curSelectItem != null && dicSubMaLifeItems.ContainsKey(curSelectItem.name))
                {
                    dicSubMaLifeItems[curSelectItem.name].SetSelected(false);
                }

                // The new member must already have a row, because the dictionary is indexed here
                // without a check.
                dicSubMaLifeItems[data.name].SetSelected(true);

                curSelectItem = data;
                RefreshRightPart();
            }
        }
        else
        {
            Hide();
        }
    }
}
