/*
 * Shows the chapter-opening banner. On open it plays a sound and loads two materials whose names
 * come from the chapter number. When the second load callback finds its material, it starts the
 * Animator, schedules the panel to hide after 5 seconds, and briefly turns UIDepth off and back
 * on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterOpenPanel : PanelLogic
{
	Transform EffectRoot;
	MeshRenderer chapterTitle;
	MeshRenderer chapterDesc;
    public ChapterOpenPanel(string name) : base(name)
    {

    }

	protected override void OnInit()
	{
		EffectRoot = this.gameObject.FindChild<Transform>("EffectRoot");
		chapterTitle = this.gameObject.FindChild<MeshRenderer>("diyizhang");
		chapterDesc = this.gameObject.FindChild<MeshRenderer>("diyizhang (1)");
	}

	protected override void OnOpen(object[] showParams)
	{
		int chap = (int)showParams[0];

		// Shared by both load callbacks. Whichever callback runs first only sets it. The second
		// runs OnLoadCompleted if its own material arrived, even when the first load returned
		// nothing.
		bool bLoad = false;

		Instance.Get<SoundControl>().PlayObjectAudio(Camera.main.gameObject, "Snd_UI_27", false);

		// D2 pads the chapter to two digits, so chapter 3 gives ChapterPicPath + "zj_03" and
		// chapter 12 gives "zj_12". The description material uses the same path with "_1"
		// appended.
		string path = string.Format("{0}zj_{1}", ResourceDefine.ChapterPicPath, chap.ToString("D2"));
		ResourceManagerEx.LoadRes(path, (param) =>
		{
			if (param != null && param.Length > 0)
			{
				chapterTitle.material = param[0] as Material;
				if (bLoad)
				{
					OnLoadCompleted();
				}
			}

			bLoad = true;
		}, LoadedWeight.Low, TYPERES.ETE_MAT);

		ResourceManagerEx.LoadRes(path + "_1", (param) =>
		{
			if (param != null && param.Length > 0)
			{
				chapterDesc.material = param[0] as Material;
				if (bLoad)
				{
					OnLoadCompleted();
				}
			}

			bLoad = true;
		}, LoadedWeight.Low, TYPERES.ETE_MAT);
	}

	void OnLoadCompleted()
	{
        this.GetComponent<Animator>().enabled = true;
		TimerManager.AddDelayTimer("ChapterOpenPanelDoClose", 5f, HidePanel);

		GetComponent<UIDepth>().enabled = false;
		// UIDepth stays disabled for 0.1 seconds, then this timer re-enables it.
		TimerManager.AddDelayTimer("ChangeUIDepth", 0.1f, delegate (object[] args)
		{
			GetComponent<UIDepth>().enabled = true;
		});
	}


	/// <summary>
	/// Parents the effect passed as the first argument under EffectRoot. It then schedules the same
	/// 5-second close timer as OnLoadCompleted.
	/// </summary>
	void PlayerEffect2(object[] args)
	{
		GameObject effect = args[0] as GameObject;

		effect.transform.AttachTo(EffectRoot, true);

		TimerManager.AddDelayTimer("ChapterOpenPanelDoClose", 5f, HidePanel);
	}



	public void HidePanel(object[] args)
	{
        HideSelf();
	}
}
