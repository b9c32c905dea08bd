/*
 * Shows the reward from a boss invasion: a description filled with a count, plus item entries
 * built from an experience amount and a reward string read from a VarList. Confirming tells the
 * server to remove the award and then hides the panel. Closing returns the item entries to the
 * NormalItem pool.
 */
using System.Collections.Generic;
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using UnityEngine;
using Galletro.CommonValueDefine;

public class InvadeAwardPanel : PanelLogic
{
    Button closeBtn;
    Text des;
    Transform awardContainer;
    List<GameObject> itemList;
    public InvadeAwardPanel(string name) : base("InvadeAwardPanel")
    {
    }

    protected override void OnInit()
    {
        itemList = new List<GameObject>();
        base.OnInit();
        closeBtn = base.gameObject.FindChild<Button>("ConfirmBtn");
        des = base.gameObject.FindChild<Text>("des");
        awardContainer = base.gameObject.FindChild<Transform>("Awards");

        BindButton(closeBtn, () =>
        {
            // This message is sent only from the confirm button, not from OnClose.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BOSS_INVADE,
            new object[] { (int)BossInvadeFunType.RemoveAward });
            HideSelf();
        }, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        VarList list = showParams[0] as VarList;
        // The offset is the VarList index where the count field begins.
        int offset = (int)showParams[1];
        ShowAwardInfo(list, offset);
    }

    void ShowAwardInfo(VarList list, int index)
    {
        // Fields are read in this order: count, reward string, experience.
        int mastercount = list.GetInt32(index++);
        string reward = list.GetString(index++);
        int exp = list.GetInt32(index++);
        des.text = string.Format(TextManager.GetUIString("BossInvadeAward_Des"), mastercount);
        // Experience becomes an "Exp:<amount>" entry passed with the reward string, so it appears
        // among the item entries.
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(UtilTools.StringBuilder("Exp:", exp), reward);
        for (int i = 0; i < items.Count; i++)
        {
            NormalItem item = UIManager.CreateNormalItem(items[i].itemInfo
                , items[i].StackNumber);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(awardContainer);
            itemList.Add(item.gameObject);
        }
    }


    void RecycleNormalItem()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemList[i]);
        }
        itemList.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleNormalItem();
    }
}
