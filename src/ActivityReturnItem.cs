 /*
  * Shows one compensation entry inside the return panel: a title, a row of reward icons and two
  * claim buttons. ActivityReturnPanel builds an ActivityReturnInfo and passes it through Open, and
  * OnOpen fills the row from it with NormalItem icons drawn from a shared pool. OnClose hands
  * those icons back, and so does every reopen. Each button stores this row in the panel's static
  * curSelectItem and clears isOneKeyReturn. It then asks for confirmation with the total cost and,
  * on confirm, sends the claim command with the row's type and a mode flag: 0 for copper, 1 for
  * trade silver.
  */
 using System.Collections.Generic;
 using Galletro.Client.Core;
 using UnityEngine;
 using UnityEngine.UI;

 public class ActivityReturnItem : SubPanelLogic
 {
     private Text title;
     private Button returnBtn;
     private Button perfectBtn;
     private Transform awardContainer;

     public ActivityReturnInfo info;

     /// <summary>
     /// Icons lent from the NormalItem pool, kept so RecycleItem can return each one before the row
     /// is rebuilt or closed.
     /// </summary>
     private List<GameObject> itemList;

     protected override void OnInit()
     {
         itemList = new List<GameObject>();
         title = gameObject.FindChild<Text>("title");
         returnBtn = gameObject.FindChild<Button>("returnBtn");
         perfectBtn = gameObject.FindChild<Button>("perfectReturnBtn");
         awardContainer = gameObject.FindChild<Transform>("awardContainer");

         BindButton(returnBtn, () =>
         {
             ActivityReturnPanel.isOneKeyReturn = false;
             ActivityReturnPanel.curSelectItem = this;
             // The shown price is the per-run copper cost times the run count, e.g. costCopper 500
             // with num 3 gives 1500.
             SystemPrompt.ShowMsgBox(TextManager.GetUIString("CommonReturn"),
                 string.Format(TextManager.GetUIString("CommonReturnContent"), info.costCopper*info.num),
                 PromptType.Style.CANCEL_OK, 
                 (data) =>
                 {
                     // The balance check reads the cost through the static selection, which was
                     // pointed at this row just above, so it checks the same amount the box
                     // showed.
                     if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER,
                         (int)ActivityReturnPanel.curSelectItem.info.costCopper*ActivityReturnPanel.curSelectItem.info.num))
                     {
                         GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_REWARD,
                             (int) info.type, 0);
                     }
                 });
         }, ButtonAniType.shake);

         BindButton(perfectBtn, () =>
         {
             ActivityReturnPanel.curSelectItem = this;
             ActivityReturnPanel.isOneKeyReturn = false;
             SystemPrompt.ShowMsgBox(TextManager.GetUIString("PerfectReturn"),
                 string.Format(TextManager.GetUIString("PerfectReturnContent"),info.silverCost*info.num),
                 PromptType.Style.CANCEL_OK, (data) =>
                 {
                     if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER,
                         ActivityReturnPanel.curSelectItem.info.silverCost*ActivityReturnPanel.curSelectItem.info.num))
                     {
                         // Same command as the copper button; only the last argument differs, 1
                         // here instead of 0.
                         GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_REWARD,
                             (int) info.type, 1);
                     }
                 });
         }, ButtonAniType.shake);
     }

     protected override void OnOpen(params object[] args)
     {
         base.OnOpen(args);
         // With no info the row keeps whatever it showed before.
         if (args == null || args[0] == null)
             return;

         info = args[0] as ActivityReturnInfo;
         title.text = info.GetTitleByType();

         // Clears icons from an earlier open so reopening with new info does not stack two reward
         // sets in awardContainer.
         RecycleItem();
         for (int i = 0; i < info.itemList.Count; i++)
         {
             NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
             normalItem.transform.AttachTo(awardContainer);
             normalItem.gameObject.SetActive(true);
             normalItem.Open(info.itemList[i]);
             itemList.Add(normalItem.gameObject);
         }
     }

     void RecycleItem()
     {
         for (int i = 0; i < itemList.Count; i++)
         {
             UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemList[i]);
         }
         itemList.Clear();
     }

     protected override void OnClose()
     {
         base.OnClose();
         RecycleItem();
     }
 }
