/*
 * Lists dancer reward options, cloning one row per entry in the GuildDineAwardDancingGirlData
 * template. Each row shows a currency icon, an exp bonus, a cost and a frame. Tapping a row checks
 * the player's funds in the currency chosen by SpendType and requests that row's AwardType from
 * the server. The panel then closes. Rows are generated on every open from the hidden RewardItem
 * prototype.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildDancerPanel : PanelLogic
{
    GameObject rewardItem;
    Transform rewardItemParent;

    protected GuildDancerPanel():base("GuildDancerRewardPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        rewardItemParent = gameObject.FindChild<Transform>("MaskBG/BG/Types");
        rewardItem = gameObject.FindChild("RewardItem", rewardItemParent.gameObject);
        BindButton("btnClose", () => HideSelf(), UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        GenerateDancerAwardItems();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }

    private void GenerateDancerAwardItems()
    {
        GuildDineAwardDancingGirlTpl[] tempDatas = TemplateManager.GetTemplateData<GuildDineAwardDancingGirlData>().data;
        for (int index = 0; index < tempDatas.Length; index++)
        {
            GameObject tempGo = GameObject.Instantiate(rewardItem) as GameObject;
            // Each clone is configured before it is activated and attached to the Types container.
            int _index = index;
            UpdateDancerAwardItemInfo(_index, tempGo, tempDatas[index]);
            tempGo.SetActive(true);
            tempGo.transform.AttachTo(rewardItemParent);
        }
    }

    void UpdateDancerAwardItemInfo(int index, GameObject go, GuildDineAwardDancingGirlTpl data)
    {
        // The lambda captures this row's template, so each row requests its own award type.
        BindButton(go.GetComponent<Button>(), () => OnClickDancerAwardItem(data), UIBase.ButtonAniType.shake);
        string iconpath = string.Empty;
        // Only SpendType 0, 1 and 7 set an icon. Any other value leaves the prototype's image as
        // it was.
        if (data.SpendType == 0)
        {
            iconpath = UtilsProp.GetItemIconPath(UtilsProp.GetItemInfo("CapitalCopper"));
            BindImage(go.FindChild <Image>("Image"), iconpath);
        }
        else if (data.SpendType == 1)
        {
            iconpath = UtilsProp.GetItemIconPath(UtilsProp.GetItemInfo("CapitalSilver"));
            BindImage(go.FindChild<Image>("Image"), iconpath);
        }
        else if (data.SpendType == 7)
        {
            iconpath = UtilsProp.GetItemIconPath(UtilsProp.GetItemInfo("CapitalTradeSilver"));
            BindImage(go.FindChild<Image>("Image"), iconpath);
        }
        BindText(go.FindChild<Text>("Upgrade"), string.Format(TextManager.GetUIString("GuildDancerPanel_ExpAdd"), data.AddExpPercent));
        BindText(go.FindChild<Text>("Cost"), data.SpendValue);
        // The frame sprite path is IconFramePath with AwardType appended.
        BindImage(go.FindChild<Image>("Bg"), ResourceDefine.IconFramePath + data.AwardType);
    }

    private void OnClickDancerAwardItem(GuildDineAwardDancingGirlTpl data)
    {
        if(ObjectManager.mRole == null)
            return;

        if(data.SpendType == 0)
        {
            // The request is sent directly only when the check returns true. The lambda handed to
            // HaveEnoughMoney sends the same request from within that call's own flow.
            bool b = ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, UtilTools.IntParse(data.SpendValue), true,
                                                          () => {
                                                              MessageHandler.OnLogicRequestGuildAwardDancer(data.AwardType);
                                                          }, true);

            if(b)
            {
                MessageHandler.OnLogicRequestGuildAwardDancer(data.AwardType);
            }
        }
        else if(data.SpendType == 1)
        {
            bool b = ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, UtilTools.IntParse(data.SpendValue), true, 
                                                          () => {
                                                              MessageHandler.OnLogicRequestGuildAwardDancer(data.AwardType);
                                                          }, true);

            if(b)
            {
                MessageHandler.OnLogicRequestGuildAwardDancer(data.AwardType);
            }
            else
            {
                // Only this currency branch hides the panel on a failed check. The final HideSelf
                // below still runs afterwards.
                HideSelf(true);
            }
        }
        else if(data.SpendType == 7)
        {
            bool b = ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, UtilTools.IntParse(data.SpendValue), true,
                                                          () => {
                                                              MessageHandler.OnLogicRequestGuildAwardDancer(data.AwardType);
                                                          }, true);
            if(b)
            {
                MessageHandler.OnLogicRequestGuildAwardDancer(data.AwardType);
            }
        }
        
        // Reached after every tap, including unknown SpendType values, so the panel always closes.
        HideSelf();
    }
}
