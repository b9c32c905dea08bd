/*
 * Drives the marriage tab of the friend panel. The role's Lovers and LoversState props give a
 * MarriageState, which maps to a ShowType that decides which middle section and which bottom
 * button group are visible. ShowOtherInfo refreshes that layout and sends a request for the other
 * player's data; UpdatePlayerInfo takes a VarList of that player's data and builds the second
 * model and name. The role's confessList is rebuilt on open and patched by the confession change
 * callback, and the agree and refuse buttons act on its first entry. OnClose destroys both
 * render-texture models and removes the LoversState binding and the confession callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Module.Log;
using GameLogic.Sworn;
using UnityEngine.UI;
using System.Linq;
using Galletro.CustomData;

public class SubMarriagePanel : SubPanelLogic
{
    /// <summary>
    /// Values are implicit, 0 to 4 in declared order (Confessing 0, Married 3, Single 4); curState
    /// casts the stored LoversState int straight to this enum, so reordering members changes how
    /// stored numbers are read.
    /// </summary>
    public enum MarriageState
    {
        Confessing,//表白中
        Loving,//恋爱中
        BeforeMarry,//结婚前
        Married,//已经结婚
        Single,//单身
    }

    /// <summary>
    /// Numbered explicitly, so Type3, though declared before Type2, has value 3; this class
    /// compares these only by name.
    /// </summary>
    enum ShowType
    {
        Type1 = 1,//单身
        //MarriageState.Single + ConfessRecordData 不为空
        Type3 = 3,//有人向我表白
        Type2 = 2,//我向对方表白
        Type4 = 4,//恋爱中
        Type5 = 5,//结婚前
        Type6 = 6,//已经结婚
    }
    #region UIField
    UnityEngine.UI.Button helpBtn;

    UnityEngine.UI.Button cancelBtn;
    UnityEngine.UI.Button agreeConfessBtn;
    UnityEngine.UI.Button refuseConfessBtn;
    UnityEngine.UI.Button proposeBtn;
    UnityEngine.UI.Button goMarry;
    UnityEngine.UI.Button divorceBtn1;
    UnityEngine.UI.Button divorceBtn2;
    UnityEngine.UI.RawImage modelImage1;
    UnityEngine.UI.RawImage modelImage2;
    UnityEngine.UI.Text name1;
    UnityEngine.UI.Text name2;

    GameObject cancel;
    GameObject confessReply;
    GameObject propose;
    GameObject divorce;

    GameObject info2;
    GameObject noInfo;
    #endregion
    #region data
    public ModelUIFactory.UIModelInfo model1;
    public ModelUIFactory.UIModelInfo model2;

    public FriendPanel friendPanel;//父控件

    ThirdRoleBaseInfo otherInfo;
    #endregion

    MarriageState curState
    {
        get
        {
            string loverDBID = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("Lovers", ref loverDBID);
            // No lover id means Single whatever LoversState holds; otherwise the stored int
            // becomes the state, e.g. 1 gives Loving.
            if(string.IsNullOrEmpty(loverDBID))
            {
                return MarriageState.Single;
            }
            // Seeded with Married, which is what comes back if the query leaves the ref value
            // unchanged.
            int state = (int)MarriageState.Married;
            ObjectManager.mRole.mDataObject.QueryPropInt("LoversState", ref state);
            return (MarriageState)state;
        }
    }

    ShowType showType
    {
        get
        {
            // Single splits on pending confessions: at least one entry in confessList gives Type3,
            // none gives Type1. Example: a lover id with LoversState 3 gives Married and so Type6.
            switch (curState)
            {
                case MarriageState.Single:
                    if(ObjectManager.mRole.confessList.Count > 0)
                    {
                        return ShowType.Type3;
                    }
                    return ShowType.Type1;
                case MarriageState.Confessing:
                    return ShowType.Type2;
                case MarriageState.Loving:
                    return ShowType.Type4;
                case MarriageState.BeforeMarry:
                    return ShowType.Type5;
                case MarriageState.Married:
                    return ShowType.Type6;
                default:
                    return ShowType.Type1;
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        helpBtn = gameObject.FindChild<UnityEngine.UI.Button>("Top/HelpBtn");

        cancel = gameObject.FindChild("Bottom/BtnState/Cancel");
        confessReply = gameObject.FindChild("Bottom/BtnState/ConfessReply");
        propose = gameObject.FindChild("Bottom/BtnState/Propose");
        info2 = gameObject.FindChild("Middle/Info2");
        noInfo = gameObject.FindChild("Middle/NoInfo");
        divorce = gameObject.FindChild("Bottom/BtnState/Divorce");

        cancelBtn = gameObject.FindChild<UnityEngine.UI.Button>("Bottom/BtnState/Cancel/Button1");
        agreeConfessBtn = gameObject.FindChild<UnityEngine.UI.Button>("Bottom/BtnState/ConfessReply/Button1");
        refuseConfessBtn = gameObject.FindChild<UnityEngine.UI.Button>("Bottom/BtnState/ConfessReply/Button2");
        proposeBtn = gameObject.FindChild<UnityEngine.UI.Button>("Bottom/BtnState/Propose/Button1");
        goMarry = gameObject.FindChild<UnityEngine.UI.Button>("Middle/NoInfo/GoMarry");
        divorceBtn1 = gameObject.FindChild<UnityEngine.UI.Button>("Bottom/BtnState/Propose/Button2");
        divorceBtn2 = gameObject.FindChild<UnityEngine.UI.Button>("Bottom/BtnState/Divorce/Button1");

        modelImage1 = gameObject.FindChild<RawImage>("Middle/Info1/modelImage");
        modelImage2 = gameObject.FindChild<RawImage>("Middle/Info2/modelImage");
        name1= gameObject.FindChild<Text>("Middle/Info1/Name/Text");
        name2 = gameObject.FindChild<Text>("Middle/Info2/Name/Text");

        otherInfo = new ThirdRoleBaseInfo();

        // Registered here; OnClose removes this callback together with the LoversState binding
        // below.
        ObjectManager.mRole.confessRecordData.confessRecordChange.AppendCalls(ConfessRecordCallBack);
        BindAllButtons();

        // Any LoversState change reruns ShowOtherInfo, so the layout and the partner query follow
        // the stored state.
        BindPropManager.BindProp(ObjectManager.mRole, "LoversState", ShowOtherInfo);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // The list is rebuilt before ShowOtherInfo because showType reads its count to choose
        // Type3.
        UpdateConfessRecord();
        ShowMyModel();
        ShowOtherInfo(ObjectManager.mRole.mDataObject);
    }

    void BindAllButtons()
    {
        if (helpBtn != null)
        {
            BindButton(helpBtn, OnHelpBtnClick);
        }
        if(cancelBtn!=null)
        {
            BindButton(cancelBtn, MessageHandler.OnLogicCancelConfess);
        }
        if (agreeConfessBtn != null)
        {
            // Agree and refuse read confessList[0] at click time; their group is visible only in
            // Type3, which requires a non-empty list.
            BindButton(agreeConfessBtn, () =>
            {
                MessageHandler.OnLogicAgreeConfess(ObjectManager.mRole.confessList[0].playerId);
            });
        }
        if (refuseConfessBtn != null)
        {
            BindButton(refuseConfessBtn, () =>
            {
                MessageHandler.OnLogicRefuseConfess(ObjectManager.mRole.confessList[0].playerId);
            });
        }
        if (proposeBtn != null)
        {
            BindButton(proposeBtn, () =>
            {
                UIManager.CreatePanel<MarryTypePanel>();
            });
        }
        if (divorceBtn1 != null)
        {
            // Both divorce buttons open the same confirm dialog; its cost depends on whether the
            // role is already married.
            BindButton(divorceBtn1, DivorceConfirmTips);
        }
        if (divorceBtn2 != null)
        {
            BindButton(divorceBtn2, DivorceConfirmTips);
        }
        if (goMarry != null)
        {
            BindButton(goMarry, () =>
            {
                UIManager.CreatePanel<MarryListPanel>();
            });
        }
    }

    /// <summary>
    /// 查询对方的信息
    /// </summary>
    void QueryOtherInfo()
    {
        string dbId = string.Empty;
        switch (showType)
        {
            // Single with no confessions has nobody to show, so no request is sent.
            case ShowType.Type1:
                return;
            case ShowType.Type2:
            case ShowType.Type4:
            case ShowType.Type5:
            case ShowType.Type6:
                // Every paired state looks up the partner by loverName.
                dbId = ObjectManager.mRole.loverName;
                break;
            case ShowType.Type3:
                // With pending confessions, the first sender's name is queried.
                dbId = ObjectManager.mRole.confessList[0].playerName;
                break;
        }

        // An empty name skips the request.
        if(!string.IsNullOrEmpty(dbId))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, new object[]
                {
                    9,
                    Galletro.Client.Core.WideStr.Make(dbId)
                });
        }
    }

    void ShowMyModel()
    {
        CRoleObject role = ObjectManager.mRole;
        // The model is built only while model1 is null; the creation callback stores the result,
        // and OnClose nulls it so the next open builds it again.
        if(model1==null)
        {
            RoleModel model = new RoleModel();
            model.gender = role.sex;
            model.modelId = role.mstrModel;
            model.path = ResourceDefine.ObjectPath;
            // Cloth and weapon are read from the role's props, so the preview uses the role's
            // stored equipment models.
            role.mDataObject.QueryPropString("Cloth", ref model.clothModel);
            role.mDataObject.QueryPropString("Weapon", ref model.weapenModel);
            ModelUIFactory.CreateUIModel("RenderTextureModel_Marry", modelImage1.gameObject, modelImage1.gameObject, model, false, model1, (uInfo) =>
                {
                    model1 = uInfo;
                });
        }
        if(name1!=null)
        {
            name1.text = role.Name;
        }
    }

    void ShowOtherModel()
    {
        // Same rule as ShowMyModel: built once while model2 is null, using the appearance held in
        // otherInfo.
        if (model2 == null)
        {
            RoleModel model = new RoleModel();
            model.gender = otherInfo.mRoleModel.gender;
            model.modelId = otherInfo.mRoleModel.modelId;
            model.path = ResourceDefine.ObjectPath;
            model.clothModel = otherInfo.mRoleModel.clothModel;
            model.weapenModel = otherInfo.mRoleModel.weapenModel;
            ModelUIFactory.CreateUIModel("RenderTextureModel_Marry", modelImage2.gameObject, modelImage2.gameObject, model, false, model2, (uInfo) =>
            {
                model2 = uInfo;
            });
        }
        if(name2!=null)
        {
            name2.text = otherInfo.mRoleInfo.name;
        }
    }

    public void UpdatePlayerInfo(Galletro.Client.Core.Util.VarList vars)
    {
        // otherInfo parses the VarList and then calls ShowOtherModel to display the result.
        otherInfo.UpdataInfo(vars, ShowOtherModel);
    }

    void ShowState()
    {
        // Type1 shows NoInfo and no bottom group; Type2 shows Cancel, Type3 ConfessReply, Type4
        // Propose, and Type5 and Type6 Divorce. Info2 shows in every type except Type1.
        info2.SetActive(showType != ShowType.Type1);
        noInfo.SetActive(showType == ShowType.Type1);
        cancel.SetActive(showType == ShowType.Type2);
        confessReply.SetActive(showType == ShowType.Type3);
        propose.SetActive(showType == ShowType.Type4);
        divorce.SetActive(showType == ShowType.Type5 ||showType==ShowType.Type6);
    }

    void ShowOtherInfo(Galletro.Client.Core.IGameSceneObject sceneObject)
    {
        // The argument is unused; state is read from the role each time.
        ShowState();
        QueryOtherInfo();
    }

    void OnHelpBtnClick()
    {
        UIManager.CreatePanel<SystemTips>(true, new object[]
        {
            TextManager.GetUIString("SwornPanel_HelperTitle"),
            TextManager.GetUIString("FriendPanel_Marry_explain").ToString()
        });
    }

    /// <summary>
    /// 表白删除增加的时候变动UI的回调
    /// </summary>
    /// <param name="vars"></param>
    void ConfessRecordCallBack(params object[] vars)
    {
        // Calls with fewer than two arguments are ignored; vars[0] is the record mode as an int
        // and vars[1] the record item.
        if(vars.Length>1)
        {
            RecordMode recordMode = (RecordMode)(int)vars[0];
            ConfessRecordItem confessRecordItem = (ConfessRecordItem)vars[1];
            switch(recordMode)
            {
                case RecordMode.ADD:
                    // ADD skips items already in the list, so repeated notices add no duplicates.
                    if(!ObjectManager.mRole.confessList.Contains(confessRecordItem))
                    {
                        ObjectManager.mRole.confessList.Add(confessRecordItem);
                    }
                    break;
                case RecordMode.REMOVE:
                    // REMOVE takes the record out of the list whenever it is present, however many
                    // entries there are.
                    if(ObjectManager.mRole.confessList.Contains(confessRecordItem))
                    {
                        ObjectManager.mRole.confessList.Remove(confessRecordItem);
                    }
                    break;
            }
            // After either change the layout and query are redone, since a first or last
            // confession switches Single between Type1 and Type3.
            ShowOtherInfo(ObjectManager.mRole.mDataObject);
        }
    }

    /// <summary>
    /// 更新自身表白信息
    /// </summary>
    void UpdateConfessRecord()
    {
        // The old list object is emptied before the field points at a fresh list of all stored
        // records, so any holder of the old reference sees it empty.
        ObjectManager.mRole.confessList.Clear();
        ObjectManager.mRole.confessList = ObjectManager.mRole.confessRecordData.GetAllData().Values.ToList();
    }

    #region 离婚二次确认
    void DivorceConfirmTips()
    {
        // Only the first MarrySetData entry is read.
        var tempData = TemplateManager.GetTemplateData<MarrySetData>().GetAll()[0];
        string[] strs;

        string itemName = string.Empty;
        MoneyRecordData.CapitalType moneyType = MoneyRecordData.CapitalType.CAPITAL_COPPER;
        int moneyNum = 0;

        // Any marryState other than Married uses the give-up cost; Married uses the divorce cost.
        if (ObjectManager.mRole.marryState != (int)MarriageState.Married)//当前处于恋爱阶段
        {
            // The cost string splits on commas into an item id (used for the name and currency)
            // and an integer amount, e.g. an amount part of 500 gives moneyNum 500. With fewer
            // than two parts the dialog shows 0 and an empty name; int.Parse throws on a
            // non-integer amount.
            strs = tempData.GiveUpItem.Split(',');
            if(strs.Length>1)
            {
                itemName = TextManager.GetNameString(strs[0]);
                moneyType = UtilsProp.GetCapitalTypeByItemId(strs[0]);
                moneyNum = int.Parse(strs[1]);
            }
        }
        else
        {
            strs = tempData.DivorceItem.Split(',');
            if (strs.Length > 1)
            {
                itemName = TextManager.GetNameString(strs[0]);
                moneyType = UtilsProp.GetCapitalTypeByItemId(strs[0]);
                moneyNum = int.Parse(strs[1]);
            }
        }

        SystemPrompt.ShowMsgBox(TextManager.GetUIString("FriendPanel_Marry_DivorceTips_Title"),
            string.Format(TextManager.GetUIString("FriendPanel_Marry_DivorceTips_Content"), moneyNum, itemName),
            PromptType.Style.CANCEL_OK, data =>
            {
                // Money is checked only on confirm; if there is not enough of that currency,
                // nothing is sent.
                if (ObjectManager.mRole.HaveEnoughMoney(moneyType, moneyNum))
                {
                    MessageHandler.OnLogicDivorce();
                }
            }
            , null, null, null, TextManager.GetUIString("FriendPanel_Marry_DivorceTips_ConfirmBtn"), TextManager.GetUIString("FriendPanel_Marry_DivorceTips_CancelBtn"));
    }
    #endregion

    protected override void OnClose()
    {
        base.OnClose();

        // Both models are destroyed and cleared so ShowMyModel and ShowOtherModel rebuild them on
        // the next open.
        ModelUIFactory.DestroryUIModel(model1);
        model1 = null;
        ModelUIFactory.DestroryUIModel(model2);
        model2 = null;

        BindPropManager.UnBindProp(ObjectManager.mRole, "LoversState", ShowOtherInfo);

        ObjectManager.mRole.confessRecordData.confessRecordChange.RemoveCalls(ConfessRecordCallBack);
    }
}
