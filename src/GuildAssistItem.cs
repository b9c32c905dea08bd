/*
 * Shows one guild member's assistance request: requester name, rank, the requested item's icon,
 * how many of that item the local player holds, and progress toward the request's cap. RefreshUI
 * picks one state for the row: cap reached, already helped today, donate button, or no item to
 * give. It then hides both the state and the button on the player's own request. Donating checks
 * today's mutual count against the template for the guild's level, then sends the request index.
 * OnRefresh advances the local count by one and redraws using a flag passed in by the caller. Rows
 * and their icons are pooled and returned in OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

public class GuildAssistItem : SubPanelLogic
{
    Text textPlayerName;
    Text textPosition;
    Text textItemCount;
    Transform itemIconParent;
    Slider sliderAssistProcess;
    Text textState;
    Button btnDonate;

    Text textSlider;
    GuildAssistInfo data;
    NormalItem itemIcon;

    /// <summary>
    /// Returns 0 while no data is bound.
    /// </summary>
    public int Index
    {
        get
        {
            int index = 0;
            if(data != null)
            {
                index = data.index;
            }
            return index;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        textPlayerName = gameObject.FindChild<Text>("NameStr");
        textPosition = gameObject.FindChild<Text>("PositionStr");
        textItemCount = gameObject.FindChild<Text>("HaveStr/Value");
        sliderAssistProcess = gameObject.FindChild<Slider>("Slider");
        textSlider = sliderAssistProcess.gameObject.FindChild<Text>("Text");
        textState = gameObject.FindChild<Text>("StateStr");
        btnDonate = gameObject.FindChild<Button>("DonateBtn");
        itemIconParent = gameObject.FindChild<Transform>("Icon");
        
        BindButton(btnDonate, OnClickDonateBtn, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if(args.Length != 1)
        {
            LogSystem.Log("GuildAssistItem OpenParam Error");
            Hide();
            return;
        }
        data = (GuildAssistInfo)args[0];
        // Whether the player has already helped is looked up in guildMutualRecordData by request
        // index.
        bool isHasAssist = ObjectManager.mRole.guildMutualRecordData.HasKey(data.index);
        RefreshUI(isHasAssist);
    }

    protected override void OnClose()
    {
        base.OnClose();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildAssistItem, gameObject);
        if(itemIcon)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemIcon.gameObject);
            itemIcon = null;
        }
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
        if(args.Length != 1)
        {
            LogSystem.Log("GuildAssistItem RefreshParam Error");
            Hide();
            return;
        }

        // Unlike OnOpen, the single argument here is the already-assisted flag; the data object is
        // reused. The count is capped: curGetCount 3 with max 5 becomes 4, and 4 or 5 becomes 5.
        data.curGetCount = data.curGetCount + 1 >= data.maxGetCount ? data.maxGetCount : data.curGetCount + 1;
        bool isHasAssist = (bool)args[0];
        RefreshUI(isHasAssist);
    }

    void RefreshUI(bool b)
    {
        BindText(textPlayerName, data.playerName);
        BindText(textPosition, string.Format(TextManager.GetUIString("GuildInfoPanel_Memeber_Position" + data.position)));
        // The icon is created once and reopened on every refresh. The 0.5 scale is applied to the
        // parent container, not to the icon.
        if(!itemIcon)
        {   
            itemIcon = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            itemIcon.transform.AttachTo(itemIconParent);
            var rectTran = itemIconParent.GetComponent<RectTransform>();
            rectTran.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        ItemInfo tempItem = UtilsProp.GetItemInfo(data.itemID);
        var iconParam = new NormalItem.NormalItemParam()
        {
            itemInfo = tempItem,
            showTip = true,
        };

        itemIcon.Open(iconParam);
        // The float cast avoids integer division. For example, 3 of 5 gives 0.6 instead of 0.
        sliderAssistProcess.value = ((float)data.curGetCount / data.maxGetCount);
        BindText(textSlider, UtilTools.BuildConsumeString(data.curGetCount, data.maxGetCount));
        int itemCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(data.itemID);
        BindText(textItemCount, itemCount.ToString());
        
        // The branch order sets priority: a full request outranks already helped, which outranks
        // having the item.
        if(data.curGetCount >= data.maxGetCount)//次数已满
        {
            BindText(textState, TextManager.GetUIString("GuildEndAssistState"));
            textState.gameObject.SetActive(true);
            btnDonate.gameObject.SetActive(false);
        }
        else if(b)//今天已经帮助过
        {
            BindText(textState, TextManager.GetUIString("GuildHasAssistState"));
            textState.gameObject.SetActive(true);
            btnDonate.gameObject.SetActive(false);
        }
        else if(itemCount > 0)//可以助力
        {
            textState.gameObject.SetActive(false);
            btnDonate.gameObject.SetActive(true);
        }
        else//没有助力物品
        {
            textState.gameObject.SetActive(true);
            btnDonate.gameObject.SetActive(false);
            BindText(textState, TextManager.GetUIString("GuildCantAssistState"));
        }

        // The requester is matched by name. A match hides both the state text and the button
        // whichever branch ran above.
        if(ObjectManager.mRole != null && ObjectManager.mRole.Name == data.playerName)
        {
            textState.gameObject.SetActive(false);
            btnDonate.gameObject.SetActive(false);
        }
    }

    private void OnClickDonateBtn()
    {
        // The limit check runs only when a template exists for the guild's level. For example,
        // MutualTimes 3 with 3 already used leaves 0, so the tip is shown and nothing is sent.
        var mutuaTimesTpl = TemplateManager.GetTemplateData<GuildMutualTimesData>().GetTemplate(ObjectManager.mRole.guildInfo.level);
        if (mutuaTimesTpl != null)
        {
            int curDayMutualTimes = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("GuildMutualTimes", ref curDayMutualTimes);
            if (mutuaTimesTpl.MutualTimes - curDayMutualTimes <= 0)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_AssistTimesMaxTips"));
                return;
            }
        }

        if(data != null)
        {
            MessageHandler.OnLogicGuildAssist(data.index);
        }
    }

    public void ShowSystemTips()
    {
        // The message combines the item's name with the Donate value from the mutual-item template
        // for the same item ID.
        GuildMutualItemTpl guildMutualItemTpl = TemplateManager.GetTemplateData<GuildMutualItemData>().GetTemplate(data.itemID);
        SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("GuildInfoAssistSuccess"), TextManager.GetNameString(data.itemID),guildMutualItemTpl.Donate));
    }
}
