/// <summary>Whether a scene CG loops.</summary>
public enum SCENE_CG : byte
{
    SCR_NOT_LOOP_CG = 0,
    SCR_IS_LOOP_CG = 1,
}
