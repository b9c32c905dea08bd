/*
 * Holds the callbacks that other code registers so that a story sequence can show and hide named
 * panels, play or stop background music and sounds, play effects and movies, and show dialogue or
 * word text. Each slot is a public field that callers assign and invoke directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class SequenceDelegate
{
	//wants showPanel
	public delegate void ShowPanelDelegate(params object[] param);

	//wants hidePanel
	public delegate void HidePanelDelegate(string panelName);

	//wants playBGSound
	public delegate void PlayBGSoundDelegate(string soundID);

	//wants StopBGSound
	public delegate void StopBGSoundDelegate(string soundID);

	//wants playSound
	public delegate void PlaySoundDelegate(bool bSex, string [] soundIds);

	//wants StopSound
	public delegate void StopSoundDelegate(bool bSex, string[] soundIds);

	//wants playSpine
	public delegate void PlayEffectDelegate(AnimationEvent evt);

	//wants playMovie
	public delegate void PlayMovieDelegate(string movie, bool bClickSkip);


	/// <summary>
	/// Panel handlers are looked up by panel name, so each name holds at most one handler, and
	/// assigning through the indexer replaces an earlier one.
	/// </summary>
	public Dictionary<string, ShowPanelDelegate> mShowPanelDelegate = new Dictionary<string,ShowPanelDelegate>();
	public Dictionary<string,HidePanelDelegate> mHidePanelDelegate =new Dictionary<string, HidePanelDelegate>();

	/// <summary>
	/// These single-delegate fields stay null until assigned, so invoking one before then throws a
	/// NullReferenceException.
	/// </summary>
	public PlayBGSoundDelegate mPlayBGSoundDelegate;
	public StopBGSoundDelegate mStopBGSoundDelegate;

	public PlaySoundDelegate mPlaySoundDelegate;
	public StopSoundDelegate mStopSoundDelegate;

	public PlayEffectDelegate mPlayEffectDelegate;

	public PlayMovieDelegate mPlayMovieDelegate;

	public System.Action< string > ShowDailogPanel; //显示剧情内容的面板 传入参数为对话内容
	public System.Action< string > ShowWordPanel; //显示剧情文字的面板 传入参数为要显示的文本
	public System.Action HideDailogPanel; //隐藏剧情内容面板
}
