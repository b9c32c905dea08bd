/*
 * Displays one buff icon in a strip and raises the static ClickBuffCallBack with true when tapped.
 * Open accepts either a buffer entry, which only sets the icon, or an event buff, which also
 * starts a countdown under the fixed timer key "eventBuff". Because the key is fixed, only one
 * event-buff countdown runs at a time, and Refresh replaces it. When the countdown reaches 1, the
 * timer is destroyed and the main panel recycles the event buff.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuffItemInfo : SubPanelLogic
{
	private Text remainTime;

	public BufferDataViewObjectItem data;

	private UGUISprite icon;

	private Button btn;

	public static Action<bool> ClickBuffCallBack;

	protected override void OnInit()
	{
		this.btn = base.gameObject.GetComponent<Button>();
		this.icon = base.GetComponent<UGUISprite>();
		this.remainTime = base.gameObject.FindChild<Text>("buffRemainTime", null);
		base.BindButton(this.btn, delegate
		{
			if (BuffItemInfo.ClickBuffCallBack != null)
			{
				BuffItemInfo.ClickBuffCallBack(true);
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
	}

	protected override void OnOpen(object[] showParams)
	{
		if (showParams == null)
		{
			return;
		}
		if (showParams[0] is BufferDataViewObjectItem)
		{
			this.data = (showParams[0] as BufferDataViewObjectItem);
			this.icon.spriteName = this.data.bufferClient.Icon;
		}
		else if (showParams[0] is EventBuffRecordItem)
		{
			EventBuffRecordItem eventBuff = (EventBuffRecordItem)showParams[0];
			this.icon.spriteName = eventBuff.buffClient.Icon;
			// The timer passes the seconds left; the label updates while count is positive, and
			// cleanup runs once count is 1 or less.
			TimerManager.AddTimerCount("eventBuff", eventBuff.remianTime, delegate(int count, object[] data)
			{
				if (count > 0 && this.remainTime != null)
				{
					this.remainTime.text = UtilTools.ConvertCountDown(count);
				}
				if (count <= 1)
				{
					if (TimerManager.IsHaveTimer("eventBuff"))
					{
						TimerManager.Destroy("eventBuff");
					}
					ObjectManager.mRole.mPlayerMainPanel.RecycleEventBuff();
				}
			}, new object[0]);
		}
	}

	public override void Refresh(params object[] args)
	{
		base.Refresh(args);
		// args[0] must be an EventBuffRecordItem; the cast throws for a buffer entry.
		EventBuffRecordItem eventBuff = (EventBuffRecordItem)args[0];
		// The old countdown is removed first so the new one starts from the fresh remianTime.
		if (TimerManager.IsHaveTimer("eventBuff"))
		{
			TimerManager.Destroy("eventBuff");
		}
		TimerManager.AddTimerCount("eventBuff", eventBuff.remianTime, delegate(int count, object[] data)
		{
			if (count > 0 && this.remainTime != null)
			{
				this.remainTime.text = UtilTools.ConvertCountDown(count);
			}
			if (count <= 1)
			{
				if (TimerManager.IsHaveTimer("eventBuff"))
				{
					TimerManager.Destroy("eventBuff");
				}
				ObjectManager.mRole.mPlayerMainPanel.RecycleEventBuff();
			}
		}, new object[0]);
	}

	/// <summary>
	/// Timer handler for buffer entries: a count above zero updates the label, and zero or less
	/// removes this item's buff through the main panel.
	/// </summary>
	public void BufferTimer(int count, object[] args)
	{
		if (count > 0)
		{
			this.remainTime.text = UtilTools.ConvertCountDown(count);
		}
		else
		{
			ObjectManager.mRole.mPlayerMainPanel.OnBufferRemove(new object[]
			{
				this.data
			});
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
	}
}
