/*
 * Fills one buff detail row with an icon, a name and a description, taking either a buffer entry
 * or an event buff. An event buff also starts a countdown whose timer key comes from a static
 * counter shared by all rows, so each open gets a new key such as "buffprefab1" or "buffprefab2".
 * At a count of 1 or below, that timer is destroyed and the main panel recycles event buffs.
 * BuffRemainTimeCountDown is the countdown handler for buffer entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffPrefabInfo : SubPanelLogic
{
	private UGUISprite buffIcon;

	private Text buffName;

	/// <summary>
	/// Shared by every row and only ever incremented; this class never resets it.
	/// </summary>
	private static int index = 0;

	private Text remainTimeText;

	private Text buffDes;

	public BufferDataViewObjectItem buffInfo;

	protected override void OnInit()
	{
		base.OnInit();
		this.buffIcon = base.gameObject.FindChild<UGUISprite>("BuffIcon", null);
		this.buffName = base.gameObject.FindChild<Text>("BuffName", null);
		this.remainTimeText = base.gameObject.FindChild<Text>("remainTime", null);
		this.buffDes = base.gameObject.FindChild<Text>("BuffEffect", null);
	}

	protected override void OnOpen(params object[] args)
	{
		base.OnOpen(args);
		if (args[0] is BufferDataViewObjectItem)
		{
			this.buffInfo = (BufferDataViewObjectItem)args[0];
			this.buffIcon.spriteName = this.buffInfo.bufferClient.Icon;
			this.buffName.text = TextManager.GetNameString(this.buffInfo.bufferClient.ID);
			this.buffDes.text = TextManager.GetUIString(this.buffInfo.bufferClient.Des);
		}
		else if (args[0] is EventBuffRecordItem)
		{
			// The counter is static and Refresh reads it again, so after another row opens,
			// Refresh uses the newest key, not the one this row started with.
			BuffPrefabInfo.index++;
			// Held in a local so the callback below always destroys the timer that this open
			// created.
			string timerKey = "buffprefab" + BuffPrefabInfo.index;
			EventBuffRecordItem eventBuff = (EventBuffRecordItem)args[0];
			this.buffIcon.spriteName = eventBuff.buffClient.Icon;
			this.buffName.text = TextManager.GetNameString(eventBuff.buffClient.ID);
			this.buffDes.text = TextManager.GetUIString(eventBuff.buffClient.Des);
			TimerManager.AddTimerCount(timerKey, eventBuff.remianTime, delegate(int count, object[] data)
			{
				if (count > 0 && this.remainTimeText != null)
				{
					this.remainTimeText.text = UtilTools.ConvertCountDown(count);
				}
				if (count <= 1)
				{
					if (TimerManager.IsHaveTimer(timerKey))
					{
						TimerManager.Destroy(timerKey);
					}
					ObjectManager.mRole.mPlayerMainPanel.RecycleEventBuff();
				}
			}, new object[0]);
		}
	}

	public override void Refresh(params object[] args)
	{
		base.Refresh(args);
		// Only event buffs are restarted; a buffer-entry payload leaves the row as it was, apart
		// from the base refresh.
		if (args[0] is EventBuffRecordItem)
		{
			EventBuffRecordItem eventBuff = (EventBuffRecordItem)args[0];
			if (TimerManager.IsHaveTimer("buffprefab" + BuffPrefabInfo.index))
			{
				TimerManager.Destroy("buffprefab" + BuffPrefabInfo.index);
			}
			TimerManager.AddTimerCount("buffprefab" + BuffPrefabInfo.index, eventBuff.remianTime, delegate(int count, object[] data)
			{
				if (count > 0 && this.remainTimeText != null)
				{
					this.remainTimeText.text = UtilTools.ConvertCountDown(count);
				}
				if (count <= 1)
				{
					if (TimerManager.IsHaveTimer("buffprefab" + BuffPrefabInfo.index))
					{
						TimerManager.Destroy("buffprefab" + BuffPrefabInfo.index);
					}
					ObjectManager.mRole.mPlayerMainPanel.RecycleEventBuff();
				}
			}, new object[0]);
		}
	}

	public void BuffRemainTimeCountDown(int count, object[] args)
	{
		// There are three cases: above 86400 the row shows the "Buff_Forever" text, from 1 to
		// 86400 a formatted countdown, and at 0 or below the buff is removed through the main
		// panel; for example, 90000 shows the forever text and 60 shows a countdown.
		if (count > 86400)
		{
			this.remainTimeText.text = TextManager.GetUIString("Buff_Forever");
		}
		else if (count > 0)
		{
			this.remainTimeText.text = UtilTools.ConvertCountDown(count);
		}
		else
		{
			ObjectManager.mRole.mPlayerMainPanel.OnBufferRemove(new object[]
			{
				this.buffInfo
			});
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
	}
}
