/// <summary>UI sounds played by SoundControl.PlayUIAudio.</summary>
public enum UIAudioType
{
    upgrade_success,
    upgrade_step_success,
    upgrade_fail,
}
