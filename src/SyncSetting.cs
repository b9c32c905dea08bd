/*
 * Global movement and synchronization tuning values, held in static fields that can be changed at
 * runtime rather than in constants.
 */
using UnityEngine;

public class SyncSetting
{
    public SyncSetting()
    {
    }
    public static float joyStep = 1;
    public static float clientMoveSpd = 6;
    public static float clientThirdMoveSpd = 4;
    public static float normalizeddashSpeed = 20;
    public static float serverMoveSpd = 8;//8m/s
    public static float normalizedRunSpd = 4f;
    public static float clientSkillMoveSpd = 2;
    public static float offest = 0.2f;
    public static float frameTime = 0.033f;
    public static float SyncDistance = 0.5f;
    public static float normalDistance = 4f;
    public static float dashDistance = 8;
}
