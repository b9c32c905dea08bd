/*
 * Shows the camp selection screen and sends the player's choice. OnOpen asks for camp data.
 * RefreshCampInfo then greys out camps that cannot be picked, shows each camp's share of players
 * and binds the choose buttons of the pickable ones. A binding on the role's Nation property
 * reacts once a camp is set, showing the matching nation view and closing the panel after five
 * seconds. OnClose removes that binding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static MessageDefine;

public class CampChoosePanel : PanelLogic
{
    #region 页面控件
    GameObject nation1;
    GameObject nation2;

    Image ImgLeft;
    Image ImgLeft2;
    Image ImgRight;
    Image ImgRight2;

    Text lblLeft;
    Text lblRight;

    Text lblLeft2;
    Text lblRight2;

    Button btnChoose1;
    Button btnChoose2;
    #endregion

    public CampChoosePanel() : base("CampChoosePanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();

        // Camp 3 is sent straight away, while camps 1 and 2 go through a confirmation box in
        // OnChooseCamp.
        BindButton("Camp3", () =>
        {
            OnChooseCamp(3);
        }, UIBase.ButtonAniType.shake, false, false);

        BindButton("backBtn", () =>
        {
            HideSelf();
        }, UIBase.ButtonAniType.shake, false, false);

        // Tapping the Root area closes the panel, just like the back button.
        BindButton("Root", () =>
        {
            HideSelf();
        }, UIBase.ButtonAniType.shake, false, false);

        nation1 = gameObject.FindChild("Nation1");
        nation2 = gameObject.FindChild("Nation2");

        ImgLeft = gameObject.FindChild<Image>("Root/ChooseCamp/Camp1/Bg02");
        ImgRight = gameObject.FindChild<Image>("Root/ChooseCamp/Camp2/Bg02");
        ImgLeft2 = gameObject.FindChild<Image>("Root/ChooseCamp/Camp1/Bg01");
        ImgRight2 = gameObject.FindChild<Image>("Root/ChooseCamp/Camp2/Bg01");

        lblLeft = gameObject.FindChild<Text>("Root/ChooseCamp/Camp1/Num");
        lblRight = gameObject.FindChild<Text>("Root/ChooseCamp/Camp2/Num");

        lblLeft2 = gameObject.FindChild<Text>("Root/ChooseCamp/Camp1/Desc10");
        lblRight2 = gameObject.FindChild<Text>("Root/ChooseCamp/Camp2/Desc10");

        btnChoose1 = gameObject.FindChild<Button>("Root/ChooseCamp/Camp1/ChooseBtn");
        btnChoose2 = gameObject.FindChild<Button>("Root/ChooseCamp/Camp2/ChooseBtn");

        BindPropManager.BindProp(ObjectManager.mRole, "Nation", OnNationChanged);
    }

    void OnNationChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        int nation = 0;
        // nation stays 0 if the query leaves it unchanged, and then neither nation view is shown.
        sceneObj.QueryPropInt("Nation", ref nation);
        nation1.SetActive(nation == 1);
        nation2.SetActive(nation == 2);

        if (nation != 0)
        {
            // Once a nation is set, the choice area is hidden and the panel closes itself after
            // five seconds.
            gameObject.FindChild("Root").SetActive(false);
            TimerManager.AddDelayTimer("CampChoosePanelClose", 5f, t => { HideSelf(); });
        }
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        MessageHandler.OnLogicQueryCampChoose();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Nation", OnNationChanged);
    }

    #region 接口

    public void RefreshCampInfo(Dictionary<int, CampChoose> campRatioDic)
    {
        // Nothing is updated unless both camp 1 and camp 2 are present.
        if (campRatioDic.ContainsKey(1) && campRatioDic.ContainsKey(2))
        {
            ImgLeft.Grey(!campRatioDic[1].bChoose);
            ImgRight.Grey(!campRatioDic[2].bChoose);

            ImgLeft2.Grey(!campRatioDic[1].bChoose);
            ImgRight2.Grey(!campRatioDic[2].bChoose);

            // The Desc10 label appears only on a camp that cannot be chosen.
            lblLeft2.gameObject.SetActive(!campRatioDic[1].bChoose);
            lblRight2.gameObject.SetActive(!campRatioDic[2].bChoose);

            // When both ratios are 0, each side shows 50%, so an empty count still reads as an
            // even split.
            if (campRatioDic[1].ratio == 0 && campRatioDic[2].ratio == 0)
            {
                lblLeft.text = string.Format("{0}%", 50);
                lblRight.text = string.Format("{0}%", 50);
            }
            else
            {
                lblLeft.text = string.Format("{0}%", campRatioDic[1].ratio);
                lblRight.text = string.Format("{0}%", campRatioDic[2].ratio);
            }

            // Choose buttons are bound here only for camps whose bChoose is true.
            if (campRatioDic[1].bChoose)
            {
                BindButton(btnChoose1, () =>
                {
                    OnChooseCamp(1);
                });
            }

            if (campRatioDic[2].bChoose)
            {
                BindButton(btnChoose2, () =>
                {
                    OnChooseCamp(2);
                });
            }
        }
    }
    #endregion

    #region 事件

    private void OnChooseCamp(int camp)
    {
        // Camps 1 and 2 need confirmation before CLIENT_CUSTOMMSG_SELECT_CAMP is sent. Any other
        // number is sent at once.
        if (camp == 1 || camp == 2)
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("CampChoosePanel_SelectNation"), PromptType.Style.CANCEL_OK, (PromptType data) =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SELECT_CAMP, camp);
            });
        }
        else
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SELECT_CAMP, camp);
        }
    }

    #endregion
}
