/*
 * Handles the mail tab of the same panel. OnOpenMailPanel, called from OnInit, binds the mail
 * buttons and either requests mail from the role or renders the cached dictionary through
 * UpdateMailData, while OnCloseMailPanel, called from OnClose, recycles the pooled rows and
 * attachment items. UpdateMailData keeps mailDatas, the scroll row count and the selected id sID
 * in step, auto-reading the first mail when nothing valid is selected. Clicking a row only sends a
 * read request; OnReadMail then fills the detail pane, moves the row highlight and lays out merged
 * attachments. Row refreshes also compute each mail's remaining lifetime from MailExistTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using Galletro.CustomPacket;

public partial class FriendPanel : PanelLogic {

	LoopVerticalScrollRect m_scrollRect;
	DictionaryEx<string, MailData> mailDatas;
	List<NormalItem> attachmentItems;
	Text sTitle;
	Text sTime;
	Text sDesc;
	GameObject haveAttachments;
	GameObject notHaveAttachments;
	GameObject mailDesc;
	GameObject noMailLeft;
	GameObject noMailRight;
	GameObject awards;
	string sID;
	/// <summary>
	/// queryCount, totleCount and removeMailCount together decide when a row refresh calls
	/// QueryMail; see FreshMailCallBack.
	/// </summary>
	int queryCount;
	int totleCount;
	int mailExistTime;
	/// <summary>
	/// Mail count at the last accepted update, used to ignore msgType 3 and 4 updates that did not
	/// change the count.
	/// </summary>
	int lastCount;
	string dayText;
	string hourText;
	int removeMailCount;
	/// <summary>
	/// Set when the get-all command is sent; reset on each open.
	/// </summary>
	public bool isAllBtnClick;
	List<PackDataViewBaseItem> awardslist;
	int weeklyCountDownday;
	int weeklyCountDownhour;
	int weeklyCountDownmin;
	/// <summary>
	/// Scratch outputs of ConvertSecondToDate shared by every SetBorderWeeklyCountDownTime call.
	/// </summary>
	int weeklyCountDowndaysec;

    public void AddRemoveMailCount(int count)
    {
        // Adds to the offset that the paging check in FreshMailCallBack uses.
        removeMailCount += count;
    }

	protected void OnOpenMailPanel()
	{
		awardslist = new List<PackDataViewBaseItem> ();
		isAllBtnClick = false;
        lastCount = 0;
        removeMailCount = 0;
		// The config value must be an integer number of seconds; int.Parse throws otherwise.
		mailExistTime = int.Parse(GameConfigManager.GetConfigDataById("MailExistTime"));
		queryCount = 0;
		// Starts at 1 until OnMailTotleCountReceive stores the real total.
		totleCount = 1;
		dayText = TextManager.GetString("MailPanel_LeftTimeDay");
		hourText = TextManager.GetString("MailPanel_LeftTimeHour");
		attachmentItems = new List<NormalItem>();


		m_scrollRect = FindChild<LoopVerticalScrollRect>("ScrollView");

		// The hidden "Mail" row is the pool template; OnCloseMailPanel destroys this pool.
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_MailListItem,FindChild("Mail"));
		
		sTitle = FindChild<Text>("STitle");
		sTime = FindChild<Text>("STime");
		sDesc = FindChild<Text>("SContant");

		haveAttachments = FindChild("HaveAttachments");
		notHaveAttachments = FindChild("NotHaveAttachments");
		mailDesc = FindChild("MailDesc");
		noMailLeft = FindChild ("LeftNull");
		noMailRight = FindChild ("RightNull");

		awards = FindChild ("Awards");

		BindButton("BtnGet", delegate
		{
			// Sends sub-command 5 with the selected mail id; nothing is sent before a mail is
			// selected.
			if (!string.IsNullOrEmpty(sID))
			{
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SYSTEM_MAIL, new object[] { 5, sID});
			}
		});

		BindButton("BtnDelete", delegate
		{
			if (!string.IsNullOrEmpty(sID))
			{
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SYSTEM_MAIL, new object[] { 3, sID });
			}
		});
		
		BindButton(FindChild<Button>("DeleteAll"), delegate 
		{
            // Refuses when every mail has an attachment not yet received; otherwise a confirm
            // dialog sends sub-command 4. For example 3 of 3 such mails shows the message, while 2
            // of 3 opens the dialog.
            if (mailDatas != null && mailDatas.Count > 0)
            {
                int count = 0;
                foreach (var obj in mailDatas)
                {
                    if (obj.Value.hasAttachment == 1 && obj.Value.isReceived == 0)
                    {
                        count++;
                    }
                }
                if (count >= mailDatas.Count)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetString("MailPanel_HasAttachmentCanNotDelete"));
                    return;
                }
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("MailPanel_DeleteAllTips"), PromptType.Style.CANCEL_OK, delegate
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SYSTEM_MAIL, new object[] { 4 });
                });
            }
		}, UIBase.ButtonAniType.shake, true, 1f);

		BindButton(FindChild<Button>("GetAllAttachment"), delegate
		{
            // Shows a message when no mail has an unreceived attachment; otherwise marks
            // isAllBtnClick and sends sub-command 6.
            if (mailDatas != null && mailDatas.Count > 0)
            {
                int count = 0;

                foreach (var obj in mailDatas)
                {
                    if (obj.Value.hasAttachment == 1 && obj.Value.isReceived == 0)
                    {
                        count++;
                    }
                }
                if (count == 0)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetString("MailPanel_NoAttachment"));
                    return;
                }
                isAllBtnClick = true;
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SYSTEM_MAIL, new object[] { 6 });
            }
		}, UIBase.ButtonAniType.shake, true, 1f);
		// Starts with the detail pane hidden and both empty placeholders shown until data arrives.
		mailDesc.SetActive(false);
		noMailLeft.SetActive(true);
		noMailRight.SetActive(true);
		// Requests mail when the role has none cached; otherwise renders the cache at once with
		// msgType 2.
		if (ObjectManager.mRole.mMailsData == null || ObjectManager.mRole.mMailsData.Count == 0)
		{
			ObjectManager.mRole.RequestMailData();
		}
		else
		{
			UpdateMailData(ObjectManager.mRole.mMailsData, 2);
		}

		BindButton(FindChild<Button>("CloseBtn"), HideSelf);
	}

	public void OnMailTotleCountReceive (int _totleCount)
	{
		// Stores the total used by the paging check, then calls QueryMail.
		totleCount = _totleCount;
		QueryMail ();

	}

	void QueryMail ()
	{
	}


	protected void OnCloseMailPanel()
	{
		// Attachment items go back to their pool before the mail row pool is destroyed.
		RecycleAttachments();
		LoopScrollManager.Clear(m_scrollRect);
		PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_MailListItem);
	}

	/// <summary>
	/// 刷新邮件
	/// </summary>
	/// <param name="_mailData">邮件内容</param>
	public void UpdateMailData(DictionaryEx<string, MailData> _mailData, int msgType)
	{
		// Visibility follows the count even when the update is skipped just below.
		mailDesc.SetActive(_mailData.Count != 0);
		noMailLeft.SetActive(_mailData.Count == 0);
		noMailRight.SetActive(_mailData.Count == 0);

        // For msgType 3 and 4 an unchanged count means nothing to redraw, so the rest is skipped.
        if (msgType == 3 || msgType == 4)
        {
            if (lastCount == _mailData.Count)
            {
                return;
            }
        }

		mailDatas = _mailData;
        lastCount = mailDatas.Count;
		if (_mailData.Count == 0){
			LoopScrollManager.Clear(m_scrollRect);
			return;
		}
		// A running scroll with a new count only gets its totalCount changed; a stopped scroll, or
		// one with an unchanged count, is restarted.
		if (m_scrollRect.totalCount != 0 && m_scrollRect.totalCount != _mailData.Count)
		{
			m_scrollRect.totalCount = _mailData.Count;
		}
		else 
		{
			InitLoopScroll();
        }

        
		if (mailDatas != null && mailDatas.mList.Count > 0)
		{
			
			// When the selected id is gone or none was selected, the first mail is read and the
			// scroll restarted so highlights are redrawn.
			if (!string.IsNullOrEmpty(sID)&&!mailDatas.ContainsKey(sID))
			{
				OnClickReadMail(mailDatas[mailDatas.mList[0]].index);
				InitLoopScroll();
			}
			else if(string.IsNullOrEmpty(sID))
			{
				OnClickReadMail(mailDatas[mailDatas.mList[0]].index);
				InitLoopScroll();
			}
		}
		// Redraws visible rows so read and attachment flags reflect the new data.
		LoopScrollManager.RefreshData(m_scrollRect);
	}

	private void InitLoopScroll()
	{
		LoopScrollManager.Start (m_scrollRect, 
			mailDatas.Count, 
			FreshMailCallBack,
			(item, index) => 
			{
				PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_MailListItem,item.gameObject);
			},
			() => 
			{
				return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_MailListItem);
			},
			null);
	}

	void FreshMailCallBack(GameObject mailItem, int index, bool bRefresh)
	{
		
		// Skips indexes past the count and null entries left by a shrinking dictionary.
		if (index >= mailDatas.Count || mailDatas[mailDatas.mList[index]] == null)
			return;
		var tempdata = mailDatas[mailDatas.mList[index]];
		mailItem.SetActive(true);
		mailItem.FindChild<Text>("MailTitle").text = TextManager.GetSysString(tempdata.title);
		mailItem.FindChild("status").SetActive(tempdata.isRead == 0);
		mailItem.FindChild("HasItem").SetActive(tempdata.isReceived != 1 && tempdata.hasAttachment == 1);
		mailItem.FindChild<Text>("From").text = string.Format(TextManager.GetString("MailPanel_From"), tempdata.sender);
		mailItem.FindChild<Text>("Time").text = UtilTools.ConvertSecsToDay(tempdata.sendTime);
		// Stored so OnReadMail can toggle this row's highlight and flags without a scroll refresh.
		tempdata.mailGameObject = mailItem;
		mailItem.FindChild("Selected").SetActive(tempdata.index.Equals(sID));

		// Remaining lifetime = MailExistTime minus seconds since sending; for example 604800 −
		// 90000 = 514800 seconds, which SetBorderWeeklyCountDownTime turns into text.
		TimeSpan ts = UtilTools.GetLocalDataTime() - UtilTools.ConvertSecsToDateTime(tempdata.sendTime);
		int m_leftTime = mailExistTime - (int)ts.TotalSeconds;
		mailItem.FindChild<Text>("Prompt").text = SetBorderWeeklyCountDownTime(m_leftTime);

		BindButton(mailItem.GetComponent<Button>(), delegate {
			OnClickReadMail(tempdata.index);
		}, UIBase.ButtonAniType.none);
		// Calls QueryMail when this row is not the last by total and its position plus removed
		// mails equals queryCount; for example queryCount 20, removeMailCount 2 and index 17 give
		// 18 + 2 = 20.
		if (index + 1 != totleCount && index + 1 + removeMailCount == queryCount)
		{
			QueryMail();
		}
	}
		
	void OnBorderCountDownHandler(int count, params object[] args)
	{
		// Only a Text passed as args[0] is updated; any other argument is ignored.
		var objText = args[0] as Text;
		if (objText != null)
			objText.text = SetBorderWeeklyCountDownTime (count);
	}

	//获取选择的邮件id
	public void OnClickReadMail(string index)
	{
		// Old attachment items are returned before sub-command 7 is sent with the mail's index.
		RecycleAttachments();
		GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SYSTEM_MAIL, new object[] { 7, index});
	}

	//选中某个邮件
	public void OnReadMail(MailData mailData)
	{
		sTitle.text = TextManager.GetSysString(mailData.title);
		sTime.text = UtilTools.ConvertSecsToSecend(mailData.sendTime);
		// The mail text is a comma list: the first part is a text key, the rest are format
		// arguments. For example "key,a,b" becomes GetString("key", "a", "b").
		var mailParts = mailData.text.Split(',');
		var namekey = mailParts[0];
		object[] objArr = new object[mailParts.Length - 1];
		for (int i = 1; i < mailParts.Length; i++)
			objArr[i - 1] = mailParts[i];
		sDesc.text = TextManager.GetString(namekey, objArr);

		//取消之前选择的邮件
		MailData tempMData = null;
		// The previous row loses its highlight before sID changes; rows not currently bound have
		// no GameObject and are skipped.
		if (!string.IsNullOrEmpty(sID) && mailDatas.TryGetValue(sID, out tempMData) && tempMData.mailGameObject != null)
			tempMData.mailGameObject.FindChild("Selected").SetActive(false);

		sID = mailData.index;
		//选中新的邮件
		if (mailData.mailGameObject != null)
		{
			GameObject mailItem = mailData.mailGameObject;
			mailItem.FindChild("Selected").SetActive(true);
			mailItem.FindChild("status").SetActive(mailData.isRead == 0);
			mailItem.FindChild("HasItem").SetActive(mailData.isReceived != 1 && mailData.hasAttachment == 1);
		}

		// Attachments show only while unreceived and present; they are merged by item id before
		// items are loaded from the pool.
		if (mailData.isReceived == 0 && CheckHaveAttachments(mailData))
		{
			haveAttachments.SetActive(true);
			notHaveAttachments.SetActive(false);

			RecycleAttachments();
			// The merge list is rebuilt from scratch for every read, so counts never carry over
			// between mails.
			awardslist.Clear ();
			CombineAward (GetAttachments (mailData));
			foreach(var attachment in awardslist)
			{
				var _info = attachment;

				NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
				NormalItem.NormalItemParam param = new NormalItem.NormalItemParam () 
				{
					itemInfo = _info.itemInfo,
					num = _info.StackNumber,
					name = ObjectManager.mRole.GetColorName (_info.itemInfo),
					showTip = true,
				};
				item.Open(param);
				item.m_itemCount.text = _info.StackNumber.ToString();
				item.transform.AttachTo(awards.transform);
				item.gameObject.SetActive(true);
				attachmentItems.Add(item);
			}
		}
		else
		{
			haveAttachments.SetActive(false);
			notHaveAttachments.SetActive(true);
		}
	}

	private void CombineAward(List<PackDataViewBaseItem> awards)
	{
		for ( int i = 0;i < awards.Count;i++ )
		{
			// Duplicates are folded into the first entry with the same strID; for example stacks
			// of 5 and 3 of one item become a single entry of 8.
			PackDataViewBaseItem sameItem = CheckItemHave (awards [i]);
			if (sameItem != null) 
			{
				sameItem.stackNumber += awards [i].StackNumber;
			} 
			else 
			{
				awardslist.Add(awards[i]);
			}
		}
	}

	private PackDataViewBaseItem CheckItemHave(PackDataViewBaseItem award){
		// Linear search over the merged list by strID; returns null when the item is new.
		foreach( var defaultItem in awardslist){
			if(defaultItem.itemInfo.strID.Equals(award.itemInfo.strID))
				return defaultItem;
		}
		return null;
	}
	//设置邮件保存时长
	public string SetBorderWeeklyCountDownTime(int count)
	{
		string countdownText = string.Empty;
		// Days above 0 show dayText with days and hours; otherwise hours above 0 show hourText
		// with hours and minutes; anything less shows the under-one-hour text.
		UtilTools.ConvertSecondToDate(count, ref weeklyCountDownday, ref weeklyCountDownhour, ref weeklyCountDownmin, ref weeklyCountDowndaysec);
		if (weeklyCountDownday > 0)
		{
			countdownText = string.Format(dayText, weeklyCountDownday, weeklyCountDownhour);
		}
		else if (weeklyCountDownhour > 0)
		{
			countdownText = string.Format(hourText, weeklyCountDownhour, weeklyCountDownmin);
		}
		else
		{
			countdownText = TextManager.GetString("MailPanel_LessThenOneHour");
		}
		return countdownText;
	}

	/// <summary>
	/// 检查邮件中是否有附件
	/// </summary>
	/// <param name="mailData"></param>
	/// <returns></returns>
	public bool CheckHaveAttachments(MailData mailData)
	{
		// False only when both capital and items are null or empty.
		if (string.IsNullOrEmpty(mailData.capital) && string.IsNullOrEmpty(mailData.items))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 获取邮件附件
	/// </summary>
	/// <param name="mailData"></param>
	/// <returns></returns>
	public List<PackDataViewBaseItem> GetAttachments(MailData mailData)
	{
		return AwardManager.ConvertToList(mailData.capital, mailData.items);
	}

	private void RecycleAttachments()
	{
		// Every shown attachment goes back to the NormalItem pool and the list is emptied, so
		// repeated reads do not stack items under awards.
		foreach (var item in attachmentItems)
		{
			UIManager.RecycleCommonUI (PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
		}
		attachmentItems.Clear();
	}
}
