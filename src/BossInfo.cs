/*
 * Holds one world boss's template, killer name, state and revive time.
 */
using UnityEngine;

public class BossInfo
{
    public BossClient tplBoss;
    public string killerName;
    public int state;
    public int remainTime;                          // 复活剩余时间（复活状态下） 
}
