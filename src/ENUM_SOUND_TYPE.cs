/// <summary>
/// SoundTpl.type: 0 is an ordinary sound, 1 a UI sound.
/// </summary>
public enum ENUM_SOUND_TYPE
{
    ST_UI = 1,
}
