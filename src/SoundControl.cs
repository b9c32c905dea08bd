/*
 * Plays and tracks sounds for a Unity scene, and maps on-screen skill keys to cooldown widgets and
 * skill casts. SoundControl keeps, for each GameObject, the AudioSources it added to it. Clips
 * load asynchronously through SetAudioPlay, PlayAudio limits how many objects may sound at once by
 * their distance to the player's role, and Update sweeps finished sources every 30 frames,
 * destroying clip assets not flagged for caching. Volume and on/off changes arrive through
 * SystemSetting callbacks registered in Awake and removed in OnDestroy, and are applied to looping
 * sources already tracked. VirtualKeyControl keeps three maps (key to FreezeUI, bound GameObject
 * to key, key to VirtualKeyInfo) that binding calls fill and that key presses, lock changes and
 * cooldown calls read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Registered through Instance in Awake; the static UI methods look it up there and do nothing when
/// it is absent. The main camera's GameObject is the background-music slot: BackMusicChange touches
/// only its sources, BackSoundChange and ClearAudios skip it, and the distance limit never evicts
/// it.
/// </summary>
public class SoundControl : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class assigns this constant to a volume; it is only compared against in
    /// ClearAudios.
    /// </summary>
    const float mfUnLoadSoundFlag = 0.123456f;
    /// <summary>
    /// Shared source for task-dialogue sounds, added lazily to the main camera's object and kept
    /// apart from mUIAudioSource, so neither kind of sound replaces the other's clip.
    /// </summary>
    private static AudioSource mUIAudioSource_TaskDialogue = null;
    /// <summary>
    /// Shared source for indexed UI sounds, so each new UI sound replaces the previous clip.
    /// Neither static source is entered in mDicAudio, so the sweep and the volume-change loops
    /// never visit them.
    /// </summary>
    private static AudioSource mUIAudioSource = null;
    /// <summary>
    /// Music volume saved when a type 4 sound ducks the music; RecoverBGVolume restores from it.
    /// </summary>
    private float mLastVolume;
    /// <summary>
    /// For each GameObject, every AudioSource component this class added to it. mList holds the
    /// keys; the loops index it, and PlayAudio sorts it by distance.
    /// </summary>
    private DictionaryEx<GameObject, List<AudioSource>> mDicAudio = new DictionaryEx<GameObject, List<AudioSource>>();
    /// <summary>
    /// For each AudioSource, the NeedCache flag of the first template played on it; DelCache reads
    /// it to decide whether the clip asset is destroyed along with the source.
    /// </summary>
    private Dictionary<AudioSource, bool> mCacheAudio = new Dictionary<AudioSource, bool>();

    /// <summary>
    /// Most GameObjects mDicAudio may hold before PlayAudio starts evicting; replaced by
    /// SystemSetting.soundNum in Awake and on each quality change.
    /// </summary>
    private int miTotalMax = 8;

    /// <summary>
    /// File part of the clip path last started by PlayObjectAudio4UI, used to stop that sound
    /// before the next one starts.
    /// </summary>
    string curPlayingSound = string.Empty;

    private void Awake()
    {
        Instance.Set<SoundControl>(this);
        // Routes scene and lightning-effect sound requests into this instance through static
        // delegates.
        SceneSoundPlay.PlayObjectAudio = PlayObjectAudio;
        LightningCurve.PlayerSound = PlayObjectAudio;
        LightningCurve.StopSound = StopObjectAudio;
        SystemSetting.imageQualityCallback.AppendCalls(this.UpdateSoundQuality);
        SystemSetting.musicCallback.AppendCalls(this.OnMusicEvent);
        SystemSetting.musicVoiceCallback.AppendCalls(this.OnMusicVoiceEvent);
        SystemSetting.soundCallback.AppendCalls(this.OnSoundEvent);
        SystemSetting.soundVoiceCallback.AppendCalls(this.OnSoundVoiceEvent);
        // Applies the current quality setting at once instead of waiting for the callback.
        UpdateSoundQuality(SystemSetting.ImageQuality);
    }

    /// <summary>
    /// Turning music on asks GameSceneManager to start background music; turning it off destroys
    /// every tracked source on the main camera's object.
    /// </summary>
    void OnMusicEvent(params object[] args)
    {
        if (SystemSetting.Music)
        {
            GameSceneManager.PlayBgSound(false);
        }
        else
        {
            StopMusicBack();
        }
    }

    void OnMusicVoiceEvent(params object[] args)
    {
        BackMusicChange(SystemSetting.MusicVoice);
    }

    /// <summary>
    /// When sound is switched off, zero is passed. BackSoundChange also forces zero on its own
    /// whenever Sound is off, so either path silences tracked loops without destroying them.
    /// </summary>
    void OnSoundEvent(params object[] args)
    {
        if (SystemSetting.Sound)
        {
            BackSoundChange(SystemSetting.SoundVoice);
        }
        else
        {
            BackSoundChange(0);
        }
    }

    void OnSoundVoiceEvent(params object[] args)
    {
        BackSoundChange(SystemSetting.SoundVoice);
    }

    void OnDestroy()
    {
        SystemSetting.imageQualityCallback.RemoveCalls(this.UpdateSoundQuality);
        SystemSetting.musicCallback.RemoveCalls(this.OnMusicEvent);
        SystemSetting.musicVoiceCallback.RemoveCalls(this.OnMusicVoiceEvent);
        SystemSetting.soundCallback.RemoveCalls(this.OnSoundEvent);
        SystemSetting.soundVoiceCallback.RemoveCalls(this.OnSoundVoiceEvent);
    }

    private void UpdateSoundQuality(params object[] args)
    {
        miTotalMax = SystemSetting.soundNum;
    }

    /// <summary>
    /// Does nothing when sound is off, when there is no main camera, when the controller is not
    /// registered, or when index is not in UISounds. The volume is the template volume times
    /// MusicVoice, not SoundVoice.
    /// </summary>
    static public void PlayUIAudio(int index)
    {
        if (!SystemSetting.Sound)
        {
            return;
        }

        if (Camera.main == null)
        {
            return;
        }

        // A destroyed component compares equal to null in Unity, so a new main camera gets a fresh
        // source.
        if (mUIAudioSource == null)
        {
            mUIAudioSource = Camera.main.gameObject.AddComponent<AudioSource>();
        }

        SoundTpl info = null;
        SoundControl ctrl = Instance.Get<SoundControl>();
        if (ctrl != null && TemplateManager.GetTemplateData<SoundsData>().UISounds.TryGetValue(index, out info))
        {
            ctrl.SetAudioPlay(info, mUIAudioSource, SystemSetting.MusicVoice);
        }
    }

    /// <summary>
    /// Same flow as PlayUIAudio, but the template is looked up by string id and played on its own
    /// source.
    /// </summary>
    static public void PlayUIAudio_TaskDialogue(string id)
    {
        if (!SystemSetting.Sound)
        {
            return;
        }

        if (Camera.main == null)
        {
            return;
        }

        if (mUIAudioSource_TaskDialogue == null)
        {
            mUIAudioSource_TaskDialogue = Camera.main.gameObject.AddComponent<AudioSource>();
        }

        SoundTpl info = TemplateManager.GetTemplateData<SoundsData>().GetTemplate(id);
        SoundControl ctrl = Instance.Get<SoundControl>();
        if (ctrl != null && info != null)
        {
            ctrl.SetAudioPlay(info, mUIAudioSource_TaskDialogue, SystemSetting.MusicVoice);
        }
    }

    /// <summary>
    /// Sets a new music volume on the looping type 0 sources of the main camera's object, each
    /// scaled by its template volume, or zero when music is off. Example: volume 0.1 with template
    /// volume 0.5 gives 0.05; RecoverBGVolume with a saved 0.8 then gives 0.4. Sources whose clip
    /// name is not an OtherSounds key are left unchanged.
    /// </summary>
    public void BackMusicChange(float volume)
    {
        if (Camera.main == null)
        {
            return;
        }

        List<AudioSource> audioList = null;
        if (mDicAudio.TryGetValue(Camera.main.gameObject, out audioList))
        {
            for (int i = audioList.Count - 1; i >= 0; i--)
            {
                AudioSource audio = audioList[i];
                if (audio != null && audio.loop && audio.clip != null)
                {
                    SoundTpl info;
                    if (TemplateManager.GetTemplateData<SoundsData>().OtherSounds.TryGetValue(audio.clip.name, out info))
                    {
                        if (info.type == 0)
                        {
                            float audioVolume = volume * info.volume;
                            if (!SystemSetting.Music)
                            {
                                audioVolume = 0;
                            }
                            // A source raised from zero is disabled and enabled again before its
                            // new volume is set.
                            if (audio.volume == 0 && audioVolume != 0)
                            {
                                audio.enabled = false;
                                audio.enabled = true;
                            }
                            audio.volume = audioVolume;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets a sound volume on the looping, loaded sources of every tracked object except the main
    /// camera's, scaled by template volume. Type 4 templates are skipped; every other type, type 0
    /// included, is set. Non-looping sources keep the volume they started with.
    /// </summary>
    public void BackSoundChange(float volume)
    {
        int iCount = mDicAudio.mList.Count;
        for (int i = iCount - 1; i >= 0; i--)
        {
            GameObject go = mDicAudio.mList[i];

            List<AudioSource> audioList = null;
            if (go != null && Camera.main.gameObject != go && mDicAudio.TryGetValue(go, out audioList))
            {
                int iG0Count = audioList.Count;
                for (int j = iG0Count - 1; j >= 0; j--)
                {
                    AudioSource audio = audioList[j];
                    if (audio != null && audio.loop && audio.clip != null)
                    {
                        SoundTpl info;
                        if (TemplateManager.GetTemplateData<SoundsData>().OtherSounds.TryGetValue(audio.clip.name, out info))
                        {
                            if (info.type != 4)
                            {
                                float audioVolume = volume * info.volume;
                                if (!SystemSetting.Sound)
                                {
                                    audioVolume = 0;
                                }
                                audio.volume = audioVolume;
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Loads the template's clip asynchronously and configures the source only in the callback, so
	/// the source can stay clipless for a while after this returns. The final volume is info.volume
	/// times the volume argument, for example 0.5 × 0.6 = 0.3. Types 0, 1 and 4 play as 2D; other
	/// types play as 3D with the template's distance range.
	/// </summary>
	public void SetAudioPlay(SoundTpl info, AudioSource audio, float volume)
	{
        if (info == null || audio == null)
        {
            return;
        }
		ResourceManagerEx.LoadRes(info.clip, (object[] args)=> {
            if (args != null)
            {
                AudioClip clip = args[0] as AudioClip;
                // The source may have been destroyed while the clip loaded.
                if (audio != null && clip != null)
                {
                    audio.clip = clip;
                    audio.loop = info.Loop;
                    float audioVolume = info.volume * volume;
                    audio.volume = audioVolume;
                    if (info.type == 0 || info.type == 1 || info.type == 4)
                    {
                        audio.spatialBlend = 0;
                    }
                    else
                    {
                        audio.spatialBlend = 1;
                        audio.maxDistance = info.maxDistance;
                        audio.minDistance = info.minDistance;
                    }
                    // Recorded before playing so that DelCache can later decide what happens to
                    // the clip.
                    AddCache(audio, info);
                    audio.Play();
                }
                else if (audio != null)
                {
                    // A failed load sets volume 0, which lets ClearAudios sweep the clipless
                    // source.
                    audio.volume = 0;
                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_MUSIC_OGG);
	}

    /// <summary>
    /// Looks up strAudioId in OtherSounds and passes it to PlayAudio. While a sequence is playing,
    /// only calls with bCGAudio set get through; PlayMusicBg passes true. A thrown exception is
    /// logged and then also reported as a missing sound, returning false.
    /// </summary>
    public bool PlayObjectAudio(GameObject oSource, string strAudioId, bool bCGAudio = false)
    {
        if (oSource == null || string.IsNullOrEmpty(strAudioId))
        {
            return false;
        }
        else if (Instance.Get<SequenceControl>().isTotlePlaying && !bCGAudio)
        {
            return false;
        }
        
        try
        {
            if (TemplateManager.GetTemplateData<SoundsData>().OtherSounds != null)
            {
                SoundTpl info;
                if (TemplateManager.GetTemplateData<SoundsData>().OtherSounds.TryGetValue(strAudioId, out info))
                {
                    return PlayAudio(info, oSource);
                }
            }
        }
        catch (System.Exception e)
        {
            LogSystem.LogError(e.ToString());
        }

        LogSystem.LogWarning("not found sound file : ", strAudioId);
        return false;
    }

    /// <summary>
    /// Plays a sound and stops the one this method started last. Unlike PlayObjectAudio, there is
    /// no CG bypass while a sequence plays.
    /// </summary>
    public bool PlayObjectAudio4UI(GameObject oSource, string strAudioId)
    {
        if (oSource == null || string.IsNullOrEmpty(strAudioId))
        {
            return false;
        }

        else if (Instance.Get<SequenceControl>().isTotlePlaying)
        {
            return false;
        }

        try
        {
            if (!string.IsNullOrEmpty(curPlayingSound))
            {
                // The stop always targets the main camera's object, whichever oSource the earlier
                // call used, and matches by clip name; it also removes any clipless sources there.
                StopObjectAudio(Camera.main.gameObject, curPlayingSound);
            }
			SoundTpl info = null;
            if (TemplateManager.GetTemplateData<SoundsData>().OtherSounds != null)
            {
				
                if (TemplateManager.GetTemplateData<SoundsData>().OtherSounds.TryGetValue(strAudioId, out info))
                {
					// Keeps the text after the last backslash: "a\\b\\c" yields "c", and with no
					// backslash idx is -1 so the whole string is kept. It is stored before
					// PlayAudio runs, so it is set even when that call refuses to play.
					int idx = info.clip.LastIndexOf("\\");
					curPlayingSound = info.clip.Substring(idx+1, info.clip.Length - idx - 1);
					
                    return PlayAudio(info, oSource);
                }
            }
        }
        catch (System.Exception e)
        {
			LogSystem.LogError(e.ToString());
        }

        LogSystem.LogWarning("not found sound file : ", strAudioId);
        return false;
    }
	
	/// <summary>
	/// Plays on a source the caller owns, which is not entered in mDicAudio, so the sweep and
	/// volume loops never see it. If a clip of the same name is already playing, it keeps running
	/// and true is returned; otherwise the source is stopped and the new clip is loaded with
	/// SoundVoice. True means a load was started, not that playback began.
	/// </summary>
	public bool PlayObjectFootAudio(AudioSource audio, string strAudioId)
	{
		if (!SystemSetting.Sound)
		{
            return false;
        }
		
		if (audio == null || string.IsNullOrEmpty(strAudioId))
		{
			return false;
        }
		
		if (audio.isPlaying && audio.clip != null && audio.clip.name == strAudioId)
        {
			return true;
        }
		audio.Stop();
		
		SoundTpl info;
		if (TemplateManager.GetTemplateData<SoundsData>().OtherSounds.TryGetValue(strAudioId, out info))
		{
			SetAudioPlay(info, audio, SystemSetting.SoundVoice);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Clearing the clip makes the next PlayObjectFootAudio fail its same-clip check and load
	/// afresh.
	/// </summary>
	public void StopObjectFootAudio(AudioSource audio)
	{
		if (audio == null)
		{
			return;
		}
		audio.Stop();
		audio.clip = null;
	}

    /// <summary>
    /// Decides whether a template may play on oSource, makes room under miTotalMax, and adds a new
    /// AudioSource component for it. It also returns true when a looping sound of that id is
    /// already on the object and nothing new is added.
    /// </summary>
    bool PlayAudio(SoundTpl info, GameObject oSource)
    {
        if (info == null || oSource == null)
        {
            return false;
        }

        if (!SystemSetting.Music && info.type == 0)
        {
            return false;
        }

        // With sound off, only non-looping type 1 and 2 sounds are refused. Looping ones still
        // start, at volume zero because soundVoice is zeroed below, so a later BackSoundChange can
        // raise them.
        if (!SystemSetting.Sound)
        {
            if (info.type == 2 || info.type == 1)
            {
                if (!info.Loop)
                {
                    return false;
                }
            }
        }
        
        if (!SystemSetting.RoleSound)
        {
            if (info.type == 4)
            {
                return false;
            }
        }

        // Sets music loops to 0.1 times their template volume for a type 4 sound and saves the
        // current MusicVoice for RecoverBGVolume. This runs before the limit check, so it also
        // happens when the sound is then refused.
        if (info.type == 4)
        {
            mLastVolume = SystemSetting.MusicVoice;
            BackMusicChange(0.1F);
        }

        List<AudioSource> audioList = null;
        if (!mDicAudio.TryGetValue(oSource, out audioList))
        {
            // Sorting by distance to the role puts the farthest object last, which is where
            // GetAudionSource looks.
            mDicAudio.mList.Sort(Comparison);
            // Example: with a limit of 8 and 8 objects tracked, a new object farther from the role
            // than the farthest non-camera object is refused, and a nearer one evicts that object
            // with all its sources. With no candidate or no role, the new object is added beyond
            // the limit.
            if (mDicAudio.Count >= miTotalMax)
            {
                GameObject goUsing = GetAudionSource();
                if (goUsing != null && ObjectManager.mRole != null)
                {
                    Vector3 vecMe = ObjectManager.mRole.Position;
                    Vector3 vecCur = oSource.transform.position;
                    Vector3 vecPlaying = goUsing.transform.position;
                    float fCurDistance = MathUtils.SqrMagnitude2D(vecMe.x, vecMe.z, vecCur.x, vecCur.z);
                    float fPlayDistance = MathUtils.SqrMagnitude2D(vecMe.x, vecMe.z, vecPlaying.x, vecPlaying.z);
                    if (fCurDistance > fPlayDistance)
                    {
                        return false;
                    }

                    RemoveAudio(goUsing);
                }
            }

            audioList = new List<AudioSource>();
            mDicAudio.Add(oSource, audioList);
        }

        // Non-looping sounds always get a fresh component, so repeated one-shots overlap. A
        // looping sound gets one only if no source on the object already holds a clip named
        // info.Id.
        if (!info.Loop || !Isplaying(audioList, info.Id))
        {
            AudioSource audio = oSource.AddComponent<AudioSource>();
            audioList.Add(audio);

            float musicVoice = SystemSetting.MusicVoice;
            float soundVoice = SystemSetting.SoundVoice;
            if (!SystemSetting.Sound)
            {
                soundVoice = 0f;
            }
            if (!SystemSetting.Music)
            {
                musicVoice = 0f;
            }
            // Type 0 takes the music volume, type 4 full volume, and all other types the sound
            // volume; SetAudioPlay then scales each by the template volume.
            float volume = info.type == 0 ? musicVoice : soundVoice;
			if(info.type == 4)
			{
			volume = 1f;
			}
            SetAudioPlay(info, audio, volume);
        }
        return true;
    }

    /// <summary>
    /// Returns the last key in mList that is not the main camera's object, or null. Called right
    /// after the sort in PlayAudio, this is the tracked object farthest from the role.
    /// </summary>
    GameObject GetAudionSource()
    {
        int iCount = mDicAudio.mList.Count;
        for (int i = iCount - 1; i >= 0; i--)
        {
            if (mDicAudio.mList[i] != Camera.main.gameObject)
            {
                return mDicAudio.mList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Orders objects by squared XZ distance to the role, nearest first. The float difference is
    /// truncated to int, so pairs whose squared distances differ by less than 1 compare equal. With
    /// no role or a null object, every pair compares equal.
    /// </summary>
    int Comparison(GameObject go1, GameObject go2)
    {
        if (go1 == null || go2 == null || ObjectManager.mRole == null)
        {
            return 0;
        }
        Vector3 vecMe = ObjectManager.mRole.Position;
        Vector3 vecFirst = go1.transform.position;
        Vector3 vecSecond = go2.transform.position;
        float fFirstDistance = MathUtils.SqrMagnitude2D(vecMe.x, vecMe.z, vecFirst.x, vecFirst.z);
        float fSecondDistance = MathUtils.SqrMagnitude2D(vecMe.x, vecMe.z, vecSecond.x, vecSecond.z);
        return (int)(fFirstDistance - fSecondDistance);
    }

    public bool Isplaying(GameObject oSource, String strAudioId)
    {
        if (oSource == null || string.IsNullOrEmpty(strAudioId))
        {
            return false;
        }

        List<AudioSource> audioList = null;
        if (mDicAudio.TryGetValue(oSource, out audioList))
        {
            return Isplaying(audioList, strAudioId);
        }

        return false;
    }

    /// <summary>
    /// Checks only that some source holds a clip with this name, not that it is playing. A stopped
    /// source not yet swept still counts; a source whose clip is still loading does not.
    /// </summary>
    public bool Isplaying(List<AudioSource> audioList, String strAudioId)
    {
        if (audioList == null || audioList.Count == 0 || string.IsNullOrEmpty(strAudioId))
        {
            return false;
        }

        for (int i = 0; i < audioList.Count; i++)
        {
            if (audioList[i] != null && audioList[i].clip != null && audioList[i].clip.name == strAudioId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Restarts only the first matching source; nothing happens if the object is not tracked.
    /// </summary>
    public void PlayExistAudioSource(GameObject oSource, String strAudioId)
    {
        List<AudioSource> audioList = null;
        if (mDicAudio.TryGetValue(oSource, out audioList))
        {
            for (int i = 0; i < audioList.Count; i++)
            {
                if (audioList[i].clip != null && audioList[i].clip.name == strAudioId)
                {
                    audioList[i].Play();
                    break;
                }
            }
        }
    }

    public bool StopObjectAudio(GameObject oSource, String strAudioId)
    {
        return RemoveAudio(oSource, strAudioId);
    }
	
	/// <summary>
	/// Keeps a background track that is already loaded instead of restarting it. Otherwise it
	/// clears the camera's sources and starts the new track with the CG bypass, so music can change
	/// during a sequence.
	/// </summary>
	public bool PlayMusicBg(String strId)
    {
		if (Camera.main == null || string.IsNullOrEmpty(strId))
        {
            return false;
        }
		
		if (Isplaying(Camera.main.gameObject, strId))
        {
            return true;
        }
		
		StopMusicBack();
		return PlayObjectAudio(Camera.main.gameObject, strId, true);
	}
	
	/// <summary>
	/// Destroys every tracked source on the main camera's object, background music included.
	/// </summary>
	public bool StopMusicBack()
    {
        return RemoveAudio(Camera.main.gameObject);
    }

    /// <summary>
    /// Destroys looping sources and sources whose clip has not arrived, keeps one-shots, and drops
    /// the object from mDicAudio once its list is empty. Returns true whenever the object was
    /// tracked, even if nothing was removed.
    /// </summary>
    public bool StopLoopSound(GameObject oSource)
    {
        if (oSource == null)
        {
            return false;
        }
        List<AudioSource> audioList = null;
        if (mDicAudio.TryGetValue(oSource, out audioList))
        {
            int iCount = audioList.Count;
            for (int i = iCount - 1; i >= 0; i--)
            {
                if (audioList[i] != null)
                {
                    if (audioList[i].clip == null || audioList[i].loop)
                    {
                        DelCache(audioList[i]);
                        GameObject.Destroy(audioList[i]);
                        audioList.RemoveAt(i);
                    }
                }
            }

            if (audioList.Count == 0)
            {
                audioList = null;
                mDicAudio.Remove(oSource);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same pattern as StopLoopSound, but it picks sources whose clip name equals strAudioId, plus
    /// clipless ones.
    /// </summary>
    public bool RemoveAudio(GameObject oSource, String strAudioId)
    {
        if (oSource == null || string.IsNullOrEmpty(strAudioId))
        {
            return false;
        }

        List<AudioSource> audioList = null;
        if (mDicAudio.TryGetValue(oSource, out audioList))
        {
            int iCount = audioList.Count;
            for (int i = iCount - 1; i >= 0; i--)
            {
                if (audioList[i] != null)
                {
                    if (audioList[i].clip == null || audioList[i].clip.name == strAudioId)
                    {
                        DelCache(audioList[i]);
                        GameObject.Destroy(audioList[i]);
                        audioList.RemoveAt(i);
                    }
                }
            }

            if (audioList.Count == 0)
            {
                audioList = null;
                mDicAudio.Remove(oSource);
            }
            return true;
        }
        return false;
    }

	/// <summary>
	/// Meaningful once a type 4 sound in PlayAudio has saved mLastVolume; before that the field
	/// holds its default of zero.
	/// </summary>
	public void RecoverBGVolume()
	{
		BackMusicChange(mLastVolume);
	}

    /// <summary>
    /// Destroys every tracked source on the object and forgets the object; PlayAudio uses this to
    /// evict, and StopMusicBack uses it to clear music.
    /// </summary>
    public bool RemoveAudio(GameObject oSource)
    {
        if (oSource == null)
        {
            return false;
        }

        List<AudioSource> audioList = null;
        if (mDicAudio.TryGetValue(oSource, out audioList))
        {
            int iCount = audioList.Count;
            for (int i = iCount - 1; i >= 0; i--)
            {
                if (audioList[i] != null)
                {
                    DelCache(audioList[i]);
                    GameObject.Destroy(audioList[i]);
                }
            }
            audioList.Clear();
            audioList = null;
            mDicAudio.Remove(oSource);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called from Update. Removes finished sources from every tracked object except the main
    /// camera's, then drops objects left with none. An exception is logged and ends the sweep for
    /// that pass.
    /// </summary>
    void ClearAudios(params object[] args)
    {
        try
        {
            int iCount = mDicAudio.mList.Count;
            bool isNeedDel = true;
            for (int i = iCount - 1; i >= 0; i--)
            {
                GameObject go = mDicAudio.mList[i];
                if (go == Camera.main.gameObject)
                {
                    continue;
                }
                List<AudioSource> audioList = null;
                if (go != null && mDicAudio.TryGetValue(go, out audioList))
                {
                    int iG0Count = audioList.Count;
                    for (int j = iG0Count - 1; j >= 0; j--)
                    {
                        // A source is swept when it was destroyed or has stopped, unless its
                        // volume equals mfUnLoadSoundFlag; that exact volume keeps a stopped
                        // source alive across sweeps. A source with no clip and a nonzero volume
                        // is still loading and is kept.
                        if (audioList[j] == null ||
                  (!audioList[j].isPlaying && audioList[j].volume != mfUnLoadSoundFlag &&
                   (audioList[j].clip != null || audioList[j].volume == 0)))
                        {
                            if (audioList[j] != null)
                            {
                                DelCache(audioList[j]);
                                GameObject.Destroy(audioList[j]);
                            }
                            audioList.RemoveAt(j);
                        }
                    }

                    if (audioList.Count > 0)
                    {
                        isNeedDel = false;
                    }
                }

                // The cast compares the C# reference, so an object Unity has destroyed, which
                // compares equal to null, is still removed from the map, skipping the TryGetValue
                // branch above.
                if (isNeedDel && (object)go != null)
                {
                    mDicAudio.Remove(go);
                }
                // Reset for the next object.
                isNeedDel = true;
            }
        }
        catch (System.Exception e)
        {
            LogSystem.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Only the first registration of a source counts. Later templates played on the same source,
    /// such as a reused footstep source, keep the first NeedCache flag.
    /// </summary>
    void AddCache(AudioSource source, SoundTpl info)
    {
        if (source == null)
        {
            return;
        }
        if (!mCacheAudio.ContainsKey(source))
        {
            mCacheAudio.Add(source, info.NeedCache);
        }
    }

    /// <summary>
    /// When the source was registered with NeedCache false, its clip asset is destroyed too;
    /// unregistered sources leave their clip alone. It reads source.clip, so callers run it before
    /// destroying the source.
    /// </summary>
    void DelCache(AudioSource source)
    {
        if (source == null)
        {
            return;
        }
        bool needCache = false;
        if (mCacheAudio.TryGetValue(source, out needCache))
        {
            if (!needCache)
            {
                if (source.clip != null)
                {
                    DestroyUtils.AssetDestroy(source.clip);
                }
            }
            mCacheAudio.Remove(source);
        }
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // Sweeps on every 30th frame, about twice a second at 60 frames per second.
        if (Time.frameCount % 30 == 0)
        {
            ClearAudios(null);
        }
    }
}

/// <summary>
/// Pairs a skill id with a lock state. Every new instance starts locked until UnLockSkillCode or
/// UnLockSkillCodeByID changes it.
/// </summary>
public class VirtualKeyInfo
{
    public string mSkillID;
    public VirtualKeyLock mLock;

    public VirtualKeyInfo(string sid)
    {
        mSkillID = sid;
        mLock = VirtualKeyLock.Lock;
    }
}

/// <summary>
/// A key's widget reaches _uiMap either through OnKeyBinding, when the bound object already has a
/// FreezeUI, or through OnKeyCodeBinding, which adds one for the skill. OnKeyCodeBinding finds that
/// object through _goMap, so OnKeyBinding for the key needs to have run first, or a null object is
/// passed on.
/// </summary>
public class VirtualKeyControl
{
    public bool initTime;
    private DictionaryEx<CustomKeyCode, FreezeUI> _uiMap = new DictionaryEx<CustomKeyCode, FreezeUI>();
    private DictionaryEx<GameObject, CustomKeyCode> _goMap = new DictionaryEx<GameObject, CustomKeyCode>();
    private DictionaryEx<CustomKeyCode, VirtualKeyInfo> _KeyCodeMap = new DictionaryEx<CustomKeyCode, VirtualKeyInfo>();
    /// <summary>
    /// Casts the key's skill unless the public cooldown is running. While the skill's own cooldown
    /// runs, the key acts as a press of Attack1 instead. Both early returns skip the block at the
    /// end, so movement is interrupted only when the cast line was reached.
    /// </summary>
    public void OnKeyDown(CustomKeyCode keyCode)
    {
        FreezeUI freeze = null;
        try
        {
            freeze = GetFreezeByKeyCode(keyCode);
            if (freeze != null)
            {
                if (Instance.Get<SkillControl>().GetbPublicCD() > 0)
                {
                    return;
                }

                if (SkillControl.GetSkillCD(freeze.mstrSkillID) > 0)
                {
                    OnKeyPress(CustomKeyCode.Attack1);
                    return;
                }
                Instance.Get<SkillControl>().CastSkill(freeze.mstrSkillID);
            }
            else
            {
				LogSystem.Log("not find skillid by keyCode:", keyCode);
            }
        }
        catch (Exception e)
        {
			LogSystem.Log("[skill]",e.ToString());
        }
        if (freeze != null)
        {
            // Skill id "10000" is exempt from breaking auto-move and convoy following and from
            // ArtificialSleep.
            if (!"10000".Equals(freeze.mstrSkillID))
            {
                FindRoadTool.BreakAutoMove();
				ObjectManager.mRole.BreakFollowConvoy();
                HangUpManager.ArtificialSleep();
            }
        }
    }

    /// <summary>
    /// Forwards a press to PressSkill for the bound skill. Unlike OnKeyDown, ArtificialSleep runs
    /// on every call, even with no binding; only the movement interruptions depend on the skill id.
    /// </summary>
    public void OnKeyPress(CustomKeyCode keyCode)
    {
        FreezeUI freeze = null;
        try
        {
            freeze = GetFreezeByKeyCode(keyCode);
            if (freeze != null)
            {
                Instance.Get<SkillControl>().PressSkill(freeze.mstrSkillID);
            }
            else
            {
				LogSystem.Log("not find skillid by keyCode:",keyCode);
            }
        }
        catch (Exception e)
        {
			LogSystem.Log("[skill]",e.ToString());
        }

        HangUpManager.ArtificialSleep();
        if (freeze != null)
        {
            if (!"10000".Equals(freeze.mstrSkillID))
            {
                FindRoadTool.BreakAutoMove();
				ObjectManager.mRole.BreakFollowConvoy();
            }
        }
    }

    /// <summary>
    /// Requires a widget bound to Skill6 but casts through the role without using that widget's
    /// skill id.
    /// </summary>
    public void OnKeyQinggong(BtnEventType btnEvent)
    {
        FreezeUI freeze = null;
        try
        {
            freeze = GetFreezeByKeyCode(CustomKeyCode.Skill6);
            if (freeze != null)
            {
                ObjectManager.mRole.CastQinggong(btnEvent);
            }
            else
            {
                LogSystem.Log("not find skillid by keyCode:", CustomKeyCode.Skill6);
            }
        }
        catch (Exception e)
        {
            LogSystem.Log("[skill]", e.ToString());
        }
    }

    /// <summary>
    /// Rebinding a key to another object that has a FreezeUI replaces the key's widget. The old
    /// object's _goMap entry stays, so GetGoByKeyCode returns whichever matching object comes first
    /// in _goMap.mList. An object without a FreezeUI is still mapped to the key.
    /// </summary>
    public void OnKeyBinding(CustomKeyCode keyCode, GameObject binder)
    {
        if (binder == null)
        {
            return;
        }

        FreezeUI freeze = binder.GetComponent<FreezeUI>();
        if (freeze != null)
        {
            if (!_uiMap.ContainsKey(keyCode))
            {
                _uiMap.Add(keyCode, freeze);
            }
            else
            {
                _uiMap[keyCode] = freeze;
            }
        }

        if (!_goMap.ContainsKey(binder))
        {
            _goMap.Add(binder, keyCode);
        }
        else
        {
            _goMap[binder] = keyCode;
        }
    }

    public FreezeUI GetFreezeByKeyCode(CustomKeyCode keyCode)
    {
        FreezeUI freeze = null;
        _uiMap.TryGetValue(keyCode, out freeze);
        return freeze;
    }

    //call FreezeUI`s SynTimeCallBack in this function
    public void SynTimeCallBack()
    {
        // Runs at most once; only clearing the public initTime field allows another pass, and
        // ClearDic leaves it as it is.
        if (!initTime)
        {
            foreach (KeyValuePair<CustomKeyCode, FreezeUI> var in _uiMap)
            {
                var.Value.SynTimeCallBack();
            }
            initTime = true;
        }
    }

    /// <summary>
    /// Linear search over _goMap; returns null if no object is bound to the key.
    /// </summary>
    public GameObject GetGoByKeyCode(CustomKeyCode keyCode)
    {
        int len = _goMap.Count;
        for (int i = 0; i < len; i++)
        {
            if (_goMap[_goMap.mList[i]] == keyCode)
            {
                return _goMap.mList[i];
            }
        }
        return null;
    }

    public CustomKeyCode GetKeyCodeByGo(GameObject binder)
    {
        if (binder == null)
        {
            return CustomKeyCode.None;
        }

        CustomKeyCode kc = CustomKeyCode.None;
        if (_goMap.ContainsKey(binder))
        {
            kc = _goMap[binder];
        }
        return kc;
    }

    /// <summary>
    /// Overwrites any earlier info for the key; the new info keeps its own lock state.
    /// </summary>
    public void OnKeyCodeBinding(CustomKeyCode keyCode, VirtualKeyInfo info)
    {
        if (info == null)
        {
            return;
        }

        if (!_KeyCodeMap.ContainsKey(keyCode))
        {
            _KeyCodeMap.Add(keyCode, info);
        }
        else
        {
            _KeyCodeMap[keyCode] = info;
        }
        GameObject obj = GetGoByKeyCode(keyCode);
        FreezeUI freeze = FreezeUI.AddFreezeUI(obj, info.mSkillID);
        if (freeze != null)
        {
            if (!_uiMap.ContainsKey(keyCode))
            {
                _uiMap.Add(keyCode, freeze);
            }
            else
            {
                _uiMap[keyCode] = freeze;
            }
        }
    }

    public string GetSkillNameByKeyCode(CustomKeyCode keyCode)
    {
        VirtualKeyInfo info;
        if (_KeyCodeMap.TryGetValue(keyCode, out info))
        {
            return info.mSkillID;
        }
        return string.Empty;
    }

    /// <summary>
    /// An unknown skill resolves to CustomKeyCode.None, and then to an object bound to None, if
    /// there is one.
    /// </summary>
    public GameObject GetGoBySkillName(string skillName)
    {
        CustomKeyCode kc = GetKeyCodeBySkillName(skillName);
        return GetGoByKeyCode(kc);
    }

    public VirtualKeyLock GetSkillLockStateByKeyCode(CustomKeyCode keyCode)
    {
        VirtualKeyInfo info;
        if (_KeyCodeMap.TryGetValue(keyCode, out info))
        {
            return info.mLock;
        }
        return VirtualKeyLock.None;
    }

    /// <summary>
    /// If no key holds this skill, the lookup uses CustomKeyCode.None, so an info stored under None
    /// would be unlocked.
    /// </summary>
    public void UnLockSkillCodeByID(string skillId)
    {
        VirtualKeyInfo info;
        if (_KeyCodeMap.TryGetValue(GetKeyCodeBySkillName(skillId), out info))
        {
            info.mLock = VirtualKeyLock.UnLock;
        }
    }

    public void UnLockSkillCode(CustomKeyCode keyCode)
    {
        VirtualKeyInfo info;
        if (_KeyCodeMap.TryGetValue(keyCode, out info))
        {
            info.mLock = VirtualKeyLock.UnLock;
        }
    }
    public void LockSkillCode(CustomKeyCode keyCode)
    {
        VirtualKeyInfo info;
        if (_KeyCodeMap.TryGetValue(keyCode, out info))
        {
            info.mLock = VirtualKeyLock.Lock;
        }
    }

    public VirtualKeyLock GetLockState(CustomKeyCode keyCode)
    {
        VirtualKeyInfo info;
        if (_KeyCodeMap.TryGetValue(keyCode, out info))
        {
            return info.mLock;
        }
        return VirtualKeyLock.None;
    }

    /// <summary>
    /// Returns the first key in _KeyCodeMap.mList order whose skill id matches; None when skillName
    /// is empty or has no match.
    /// </summary>
    public CustomKeyCode GetKeyCodeBySkillName(string skillName)
    {
        if (string.IsNullOrEmpty(skillName))
        {
            return CustomKeyCode.None;
        }

        int len = _KeyCodeMap.Count;
        for (int i = 0; i < len; i++)
        {
            if (_KeyCodeMap[_KeyCodeMap.mList[i]] != null)
            {
                if (!String.IsNullOrEmpty(_KeyCodeMap[_KeyCodeMap.mList[i]].mSkillID))
                {
                    if (_KeyCodeMap[_KeyCodeMap.mList[i]].mSkillID.Equals(skillName))
                    {
                        return _KeyCodeMap.mList[i];
                    }
                }
            }
        }
        return CustomKeyCode.None;
    }

    /// <summary>
    /// First widget in _uiMap.mList order with this cooldown category; FreezeKey starts only that
    /// one, even when several share the category.
    /// </summary>
    public FreezeUI GetFreezeByCoolDownCategory(int iCoolDownCategory)
    {
        int iCount = _uiMap.Count;
        for (int i = 0; i < iCount; i++)
        {
            FreezeUI freeze = _uiMap[_uiMap.mList[i]];
            if (freeze != null)
            {
                if (freeze.miCoolDownCategory == iCoolDownCategory)
                {
                    return freeze;
                }
            }
        }
        return null;
    }

    public void FreezeKey(int iCoolDownCategory, float time)
    {
        FreezeUI freeze = GetFreezeByCoolDownCategory(iCoolDownCategory);
        if (freeze != null)
        {
            freeze.StartFn(time);
        }
    }

    /// <summary>
    /// Starts the public cooldown on the widget of every unlocked key; locked keys and keys without
    /// a widget are skipped.
    /// </summary>
    public void FreezePublicCDKey(float time, string strSkillID)
    {
        int iCount = _KeyCodeMap.Count;
        for (int i = 0; i < iCount; i++)
        {
            if (_KeyCodeMap[_KeyCodeMap.mList[i]] != null)
            {
                VirtualKeyInfo info = _KeyCodeMap[_KeyCodeMap.mList[i]];
                if (info.mLock == VirtualKeyLock.UnLock)
                {
                    FreezeUI freeze = GetFreezeByKeyCode(_KeyCodeMap.mList[i]);
                    if (freeze != null)
                    {
                        freeze.StartPublicCD(time, strSkillID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears all three maps but leaves initTime unchanged.
    /// </summary>
    public void ClearDic()
    {
        _uiMap.Clear();
        _goMap.Clear();
        _KeyCodeMap.Clear();
    }
}
