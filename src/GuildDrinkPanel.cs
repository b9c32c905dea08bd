/*
 * Lets the player pick one of four wines and drink it over a 5-second progress bar. OnOpen shows
 * the remaining drink count and the wine list. Choosing a wine the player owns stores the first
 * matching item UID, starts the collection action, turns off the temporary mount and runs the
 * slider. When the slider finishes, if the panel is still present, the UID is sent in a tool-box
 * message, the dine reward is requested and the role's state is restored. While a drink is in
 * progress, Update cancels it when the role moves, casts a skill or jumps. OnClose also undoes a
 * pending drink and removes the pack-data callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class GuildDrinkPanel : PanelLogic
{
    Slider mSlider;
    GameObject mChooseWinePanel;
    Transform mWineItemParent;

    int curDrinkTimes;
    Text textDrinkTimesUI;

    string curSelectWine = string.Empty;
    /// <summary>
    /// Set only when drinking starts. It gates both the checks in Update and the role restore in
    /// OnClose.
    /// </summary>
    bool needCheckMove = false;
    Tweener t;

    public GuildDrinkPanel():base("GuildDrinkPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        needCheckMove = false;
        mChooseWinePanel = gameObject.FindChild("Root/ChooseWinePanel");
        mSlider = gameObject.FindChild<Slider>("Root/Slider");
        mWineItemParent = gameObject.FindChild<Transform>("Scroll View/Viewport/Content",mChooseWinePanel);
        textDrinkTimesUI = gameObject.FindChild<Text>("textDrinkTimes", mChooseWinePanel);
        BindButton("btnClose", () => HideSelf(), UIBase.ButtonAniType.shake);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        if(ObjectManager.mRole == null)
        {
            HideSelf();
            return;
        }

        mSlider.gameObject.SetActive(false);
        mChooseWinePanel.SetActive(true);
        curDrinkTimes = ObjectManager.mRole.GetSurplusDrinkTimes();
        BindText(textDrinkTimesUI, curDrinkTimes.ToString());
        RefreshWinesItem();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        mSlider = null;
        mChooseWinePanel = null;
        mWineItemParent = null;
        if (needCheckMove)
        {
            ObjectManager.mRole.SetTempMountState(true);
            ObjectManager.mRole.DoAction(ActionName.BreakCollection);
        }
        needCheckMove = false;
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
        // Killing without completing stops the slider without firing OnComplete, so closing early
        // sends no reward message.
        t.Kill(false);
    }

	void RefreshWinesItem()
    {
        int count = 0;
        
        // The first four entries of WINEIDS are matched by position to the first four children of
        // the content list.
        int len = 4;
        for (int i = 0; i < len; i++)
        {
            string _wineID = MessageDefine.WINEIDS[i];
            count = ObjectManager.mRole.GetItemCountByItemId(_wineID);
            GameObject itemObj = mWineItemParent.GetChild(i).gameObject;
            // _wineID is declared inside the loop, so each button captures its own ID.
            BindButton(itemObj.GetComponent<Button>(), () => OnChooseWineItem(_wineID), UIBase.ButtonAniType.shake);
            BindText(itemObj.FindChild<Text>("textName"), TextManager.GetNameString(_wineID));
            Button hcItemBtn = itemObj.FindChild<Button>("HCBtn");
            Button linkBg = itemObj.FindChild<Button>("LinkBG");
            BindText(hcItemBtn.gameObject.FindChild<Text>("Text"), string.Format(TextManager.GetUIString("GuildDrinkHC"), count));
            
            var _wineInfo = UtilsProp.GetItemInfo(_wineID);
            // When the player owns the wine, the compose button opens ComposePanel on the first
            // pack entry. Otherwise the link background opens the item tip.
            if (count > 0)//还有物品，显示合成按钮
            {
                hcItemBtn.interactable = true;
                linkBg.gameObject.SetActive(false);
                BindButton(hcItemBtn, () =>
                {
                    List<PackDataViewBaseItem> _l = Instance.Get<PackageDataView>().GetListByItemId(_wineInfo.strID);
                    if (_l != null && _l.Count > 0)
                    { UIManager.CreatePanel<ComposePanel>(true, _l[0], false); }
                }, UIBase.ButtonAniType.shake);
            }
            else//没有东西点击显示链接
            {
                hcItemBtn.interactable = false;
                linkBg.gameObject.SetActive(true);
                BindButton(linkBg, () => { UIManager.CreatePanel<ItemTipPanel>(true, _wineInfo, true); }, UIBase.ButtonAniType.shake);
            }
        }
    }

    void StartDrink()
    {
        mSlider.gameObject.SetActive(true);
        mChooseWinePanel.SetActive(false);
        mSlider.value = 0;
        // Fills from 0 to 1 over 5 seconds. The panel lookup skips the completion work when the
        // panel is no longer present.
        t = mSlider.DOValue(1f, 5f).OnComplete(()=> {
            if(UIManager.GetPanelScript<GuildDrinkPanel>() != null)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, 6, curSelectWine, 1, 17);
                MessageHandler.OnLogicRecieveGuildDineReward();
                ObjectManager.mRole.SetTempMountState(true);
                ObjectManager.mRole.DoAction(ActionName.BreakCollection);
                HideSelf();
            }
        });
    }

    void OnChooseWineItem(string itemID)
    {
        // The count is checked again at click time rather than trusting the value the list was
        // built with.
        bool b = ObjectManager.mRole.GetItemCountByItemId(itemID) > 0;
        if(b)
        {
            needCheckMove = true;
            curSelectWine = ObjectManager.mRole.GetFirstUIDByItemId(itemID);
            ObjectManager.mRole.DoAction(ActionName.COLLECTION);
            ObjectManager.mRole.SetTempMountState(false);
            StartDrink();
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildActivity_Err_DrinkNoWine"));
        }
    }

    void Update()
    {
        if(!needCheckMove)
        {
            return;
        }

        // Any one of moving, casting a skill or jumping ends the drink: the mount is restored,
        // collection is broken and the panel hides.
        bool canDrink = !ObjectManager.mRole.mMoveState &&
            !ObjectManager.mRole.IsPlaySkill &&
            !ObjectManager.mRole.bJumpFly;

        if(!canDrink)
        {
            ObjectManager.mRole.SetTempMountState(true);
            ObjectManager.mRole.DoAction(ActionName.BreakCollection);
            HideSelf();
        }
    }

    void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        // Only changes to items whose ID starts with the given prefix rebuild the wine list; other
        // pack changes are ignored.
        if(item != null && item.itemInfo.strID.StartsWith("Item21200"))
        {
            RefreshWinesItem();
        }
    }
}
