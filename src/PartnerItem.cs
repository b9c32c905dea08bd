/*
 * A pooled partner tile for the partner panel. It shows the head, quality frame and unlock, fight
 * or help state, plus a star row or a fight value depending on ItemType. OnOpen needs exactly two
 * arguments, the ItemType and a PartnerRecordItem, and hides the tile otherwise. OnClose destroys
 * the partner's countdown timer, returns the star row and the tile to their pools, and clears the
 * selection. A click passes the record and the tile to the panel's choose callback, and the
 * inherited mask countdown runs only while a record with view data is bound.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class PartnerItem : PartnerPanelLogic
{
    /// <summary>
    /// In RefreshUI, Normal shows stars and Array shows the fight value; Help and None show
    /// neither.
    /// </summary>
    public enum ItemType
    {
        Normal = 0,
        Help,
        Array,
        None,
    }
    UGUISprite imageHead = null;//伙伴头像
    Image imageQuality = null;//品阶
    GameObject selectGo = null;//选中标志
    GameObject unActiveState = null;//未解封状态
    GameObject fightState = null;//出站状态
    GameObject helpState = null;//助战状态

    Transform starParent = null;//星星父节点
    GameObject stars = null;//星级
    Text textTimeDown = null;

    GameObject redPointGo = null;
    Text textFightValue = null;

    PartnerRecordItem data = null;

    /// <summary>
    /// Stays None until opened and is reset on close.
    /// </summary>
    ItemType curItemType = ItemType.None;
    protected override void OnInit()
    {
        base.OnInit();
        imageHead = FindChild<UGUISprite>(gameObject, "RoleIconImageMask/RoleIconImage");
        imageQuality = FindChild<Image>(gameObject, "RoleIconBG");
        selectGo = FindChild(gameObject, "Selected");
        unActiveState = FindChild(gameObject, "StateImage2");
        fightState = FindChild(gameObject, "StateImage1");
        helpState = FindChild(gameObject, "StateImage3");
        textTimeDown = FindChild<Text>(gameObject, "CountDownTimeText");
        starParent = FindChild<Transform>(gameObject, "Stars");

        redPointGo = FindChild(gameObject, "RedPoint");
        textFightValue = FindChild<Text>(gameObject, "Fight");

        BindButton(this.gameObject.GetComponent<Button>(), OnClickSelf, ButtonAniType.shake, true, 0f, 118);

        // The mask starts from the current partner state cooldown and uses the partner panel's
        // uiFlag.
        MaskInit(FindChild(gameObject, "mask"), partnerPublicData.PartnerPanel.uiFlag, ObjectManager.mRole.GetCurPartnerStateCD());
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (args.Length != 2)
        {
            LogSystem.Log("PartnerItem OpenParam Error");
            this.Hide();
            return;
        }
        // If the second argument is not a PartnerRecordItem, data is null and RefreshUI returns
        // without drawing.
        curItemType = (ItemType)args[0];
        data = args[1] as PartnerRecordItem;
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (data != null)
        {
            // The timer key is the partner id plus a fixed suffix, so it matches only that
            // partner's countdown.
            TimerManager.Destroy(data.id + "PartnerItemFightTimeDown");
        }
        if (stars != null)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelStar, stars);
        }
        data = null;
        stars = null;
        selectGo.SetActive(false);//默认不选中
        curItemType = ItemType.None;
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelItem, this.gameObject);
    }

    void RefreshUI()
    {
        if (data == null)
            return;
        imageHead.spriteName = data.id;
        if (data.GetTpl() != null)
        {
            BindImage(imageQuality, ObjectManager.mRole.GeneratePartnerFrameStrSquare(data.GetTpl().activeItemID));
        }
        else
        {
            imageQuality.gameObject.SetActive(false);
        }

        // A state of 2 is unlocked and shows fight (fightState 1) and help markers. States 1 and 0
        // both show the locked marker and hide the other two.
        if (data.state == 2)//已解封
        {
            //显示出战状态
            fightState.SetActive(data.GetPartnerVo().fightState == 1 ? true : false);
            helpState.SetActive(ObjectManager.mRole.partnerHelpRecordData.CheckPartnerIsHelping(data.id));
            //不显示解封状态
            unActiveState.SetActive(false);
        }
        else if (data.state == 1)//可以解封
        {
            //显示解封状态
            unActiveState.SetActive(true);
            //隐藏出战状态
            fightState.SetActive(false);
            helpState.SetActive(false);

        }
        else//不可解封
        {
            //显示解封状态
            unActiveState.SetActive(true);
            //隐藏出战状态
            fightState.SetActive(false);
            helpState.SetActive(false);
        }

        //显示星级 位于右下角

        textFightValue.gameObject.SetActive(false);
        // The fight value starts hidden and is shown only for Array tiles whose partner has view
        // data.
        switch (curItemType)
        {
            case ItemType.Normal:
                RefreshStarPart();
                break;
            case ItemType.Array:
                if (data.GetPartnerVo() != null)
                {
                    float fightValue = ObjectManager.mRole.GetFightValueByPetInfo(data.GetPartnerVo(), PartnerAwakePropAdd.Add);
                    textFightValue.gameObject.SetActive(true);
                    textFightValue.text = fightValue.ToString();
                }
                break;
        }
    }

    void RefreshStarPart()
    {
        if (stars == null)
        {
            // The star row is popped once and kept until close, so a refresh reuses it.
            stars = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelStar);
            Extensions.AttachTo(stars.transform, starParent, true);
            stars.gameObject.SetActive(true);
        }
        if (data.GetPartnerVo() == null)
        {
            stars.SetActive(false);
        }
        else if (data.GetPartnerVo().starLevel == 0)
        {
            stars.SetActive(false);
        }
        else
        {
            stars.SetActive(true);
            //显示
            for (int i = 0; i < stars.transform.childCount; i++)
            {
                // Shows one child per star level. For example, starLevel 3 with 5 children shows
                // the first three.
                if (i < data.GetPartnerVo().starLevel)
                {
                    stars.transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    stars.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
    void OnClickSelf()
    {
        if (partnerPublicData.PartnerPanel != null)
        {
            partnerPublicData.PartnerPanel.ExcuteChoosePartnerCallBack(data, this);
            SetSelectState(true);
        }
    }


    public void SetSelectState(bool b)
    {
        if (selectGo != null)
        {
            selectGo.SetActive(b);
        }
    }

    public void StartFightTimeDown(int time)
    {
        if (textTimeDown != null)
        {
            textTimeDown.gameObject.SetActive(true);
            // The text shows the time in minutes only while it is positive; 0 or less hides it.
            if (time > 0)
            {
                BindText(textTimeDown, UtilTools.ConvertSecsToMinute(time));
            }
            else
            {
                textTimeDown.gameObject.SetActive(false);
            }

        }
    }

    public void SetRedPoint(bool b)
    {
        if (redPointGo != null)
        {
            redPointGo.SetActive(b);
        }
    }

    public override void StartTimeDown(int value)
    {
        // Skips the countdown while no record or view data is bound, such as on an unopened or
        // closed tile.
        if (data != null && data.GetPartnerVo() != null) {
            base.StartTimeDown(value);
        }
    }
}
