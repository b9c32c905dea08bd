/*
 * Collects the animator tag strings and the Animator.StringToHash ids for character states,
 * attacks, jumps, mounts, gathering and results, plus a reverse table from id back to a name.
 * Static field initializers run in textual order before the static constructor body, so every hash
 * field already holds its value when the constructor fills clipNames. GetClipName reads that
 * table. Ids that are never registered there, such as AC_ReadyRide, the mount ids,
 * CompleteCollection or RunSpeed, resolve to an empty string after an error is logged.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 动画名总表
/// </summary>
public static class ActionName
{
    #region  Tag Name
    /// <summary>
    /// Kept as plain strings rather than hashes, so callers compare them as text; being const,
    /// their values are compiled into each caller.
    /// </summary>
    public const string ANIMTAG_HURT = "HurtTag";
    public const string ANIMTAG_QINGGONG = "QinggongTag";
    public const string ANIMTAG_MOVE = "MoveTag";
    #endregion
    /// <summary>
    /// Reverse lookup from hash to name, filled once by the static constructor and read only
    /// through GetClipName. Keys are copied in when added, so reassigning one of the public hash
    /// fields later does not change this table.
    /// </summary>
    private static readonly Dictionary<int, string> clipNames =
            new Dictionary<int, string>();

    //移动状态
    public static int AC_MoveState = Animator.StringToHash("MoveState");
    /// <summary>
    /// Animator methods accept these ints in place of state or parameter names, so each name is
    /// hashed only once, when the type initializes.
    /// </summary>
    public static int AC_IdleT = Animator.StringToHash("IdleT");
    public static int AC_RunT = Animator.StringToHash("RunT");

    //放下
    public static int AC_Put = Animator.StringToHash("Put");

    //攻击
    public static int AC_Attack1 = Animator.StringToHash("attack1");
    public static int AC_Attack2 = Animator.StringToHash("attack2");
    public static int AC_Attack3 = Animator.StringToHash("attack3");
    public static int AC_Attack4 = Animator.StringToHash("attack4");
    public static int AC_Attack5 = Animator.StringToHash("attack5");
    public static int AC_RushAttack = Animator.StringToHash("RushAttack");
    //技能1
    public static int AC_Skill1 = Animator.StringToHash("skill1");
    //技能2
    public static int AC_Skill2 = Animator.StringToHash("skill2");
    //技能3
    public static int AC_Skill3 = Animator.StringToHash("skill3");
    //技能4
    public static int AC_Skill4 = Animator.StringToHash("skill4");
    //冲锋
    public static int AC_Rush = Animator.StringToHash("Rush");

    //伤害
    public static int AC_DAMAGE = Animator.StringToHash("Hurt");
    //倒地
    public static int AC_Down = Animator.StringToHash("Down");
    //击飞滚动起来的动画
    public static int AC_Hit_Right = Animator.StringToHash("Hit_Right");
    //击飞落下倒地起身的动画
    public static int AC_Hit_Left = Animator.StringToHash("Hit_Left");

    //飞行
    public static int AC_Fly = Animator.StringToHash("Fly");

    //坐骑的进入和离开
    public static int AC_ReadyRide = Animator.StringToHash("ReadyRide");
    public static int AC_ReadyRide1 = Animator.StringToHash("ReadyRide1");
    public static int AC_ReadyRide2 = Animator.StringToHash("ReadyRide2");
    public static int AC_Float = Animator.StringToHash("Float");

    //死亡
    public static int AC_DIE = Animator.StringToHash("Die");
    //复活
    public static int AC_REVIVE = Animator.StringToHash("Revive");

    //轻功-一起跳
    public static int AC_QINGGONG_FIRSTUP        = Animator.StringToHash("Jump1");
    /// <summary>
    /// The plain jump chain has four steps, while the SpeJump chain below has five; both chains are
    /// registered in clipNames.
    /// </summary>
    public static int AC_QINGGONG_SECONDUP       = Animator.StringToHash("Jump2");
    public static int AC_QINGGONG_THIRDUP        = Animator.StringToHash("Jump3");
    public static int AC_QINGGONG_FOURUP         = Animator.StringToHash("Jump4");

    public static int AC_QINGGONG_SPE_FIRSTUP    = Animator.StringToHash("SpeJump1");
    public static int AC_QINGGONG_SPE_SECONDUP   = Animator.StringToHash("SpeJump2");
    public static int AC_QINGGONG_SPE_THIRDUP    = Animator.StringToHash("SpeJump3");
    public static int AC_QINGGONG_SPE_FOURUP     = Animator.StringToHash("SpeJump4");
    public static int AC_QINGGONG_SPE_FIVEUP     = Animator.StringToHash("SpeJump5");

    /// <summary>
    /// Height, fall and downward-attack ids for the jump chain; each of them is registered in
    /// clipNames, so GetClipName can resolve it.
    /// </summary>
    public static int AC_QINGGONG_HEIGHT         = Animator.StringToHash("JumpHeight");
    public static int AC_QINGGONG_FLOWDOWN       = Animator.StringToHash("JumpDown");
    public static int AC_QINGGONG_ATTACKDOWN     = Animator.StringToHash("AttackDown");

    public static int AC_QINGGOGN_WALLUP         = Animator.StringToHash("JumpWall");
    public static int AC_QINGGONG_WALLUPEND      = Animator.StringToHash("JumpWallEnd");
    public static int AC_QINGGONG_JUMPATTACK     = Animator.StringToHash("JumpAttack");


    // ==============坐骑==================================
    public static int AC_MOUNT_RUN               = Animator.StringToHash("running");
    /// <summary>
    /// These mount ids exist only as fields; the static constructor never adds them, so GetClipName
    /// logs an error and returns empty for them.
    /// </summary>
    public static int AC_MOUNT_FADE_IN           = Animator.StringToHash("fadeIn");
    public static int AC_MOUNT_FADE_OUT          = Animator.StringToHash("fadeOut");
    //============================================
    //连招动作
    public static int AC_MultipleSkill1 = Animator.StringToHash("MultipleSkills");
    public static int AC_MultipleSkill2 = Animator.StringToHash("MultipleSkills2");
    //===========================================

    //采集状态
    //agent循环
    public static int    COLLECTION         = Animator.StringToHash("Collection");
    //矿锤
    public static int    Throw              = Animator.StringToHash("Throw");
    //agent中断
    public static int    BreakCollection    = Animator.StringToHash("BreakCollection");
    //agent结束
    public static int    CompleteCollection = Animator.StringToHash("CompleteCollection");
    //秀采集道具出现
    public static int    Showstreets        = Animator.StringToHash("Showstreets");
    //下蹲
    public static int    Kneel              = Animator.StringToHash("kneel");
    //结束下蹲
    public static int    Release            = Animator.StringToHash("Release");
    //抛
    public static int    Splashing          = Animator.StringToHash("Splashing"); 
    //奔跑速度
    public static int    RunSpeed           = Animator.StringToHash("RunSpeed");

	//胜利动作
    public static int AC_WIN = Animator.StringToHash("Win");
	//失败动作
    public static int AC_Defeat = Animator.StringToHash("Defeat");
    
    //挂机胜利动作
    public static int AC_SWIN = Animator.StringToHash("Swin");

    /// <summary>
    /// Dictionary.Add throws when a key is already present. Registering the same field twice, or
    /// two names that hash to the same int, makes type initialization fail, and ActionName then
    /// stays unusable for the rest of the run.
    /// </summary>
    static ActionName()
    {
        // Insertion order has no effect on lookups; the groups below only mirror the field layout
        // above.
        clipNames.Add(AC_MoveState,"MoveState");
        clipNames.Add(AC_IdleT, "IdleT");
		clipNames.Add(AC_RunT, "RunT");
		clipNames.Add(AC_Put, "Put");
		
		clipNames.Add(AC_Hit_Right,            "Hit_Right");
		clipNames.Add(AC_Hit_Left,             "Hit_Left");
		clipNames.Add(AC_DAMAGE,               "Hurt");
		clipNames.Add(AC_Down,                 "Down");
		clipNames.Add(AC_Fly,                  "Fly");
		clipNames.Add(AC_Float,                "Float");
		clipNames.Add(AC_DIE,                  "Die");
		clipNames.Add(AC_REVIVE,               "Revive");
		
		clipNames.Add(AC_Attack1,              "attack1");
		clipNames.Add(AC_Attack2,              "attack2");
		clipNames.Add(AC_Attack3,              "attack3");
		clipNames.Add(AC_Attack4,              "attack4");
        clipNames.Add(AC_Attack5,              "attack5");
        clipNames.Add(AC_RushAttack,           "RushAttack");

		clipNames.Add(AC_Skill1,               "skill1");
		clipNames.Add(AC_Skill2,               "skill2");
		clipNames.Add(AC_Skill3,               "skill3");
		clipNames.Add(AC_Skill4,               "skill4");

		//==========splice skill============
		clipNames.Add(AC_MultipleSkill1,        "MultipleSkills");
        clipNames.Add(AC_MultipleSkill2,        "MultipleSkills2");

        //==========进入退出坐骑============
        clipNames.Add(AC_ReadyRide1,            "ReadyRide1");
        clipNames.Add(AC_ReadyRide2,            "ReadyRide2");

        clipNames.Add(AC_QINGGONG_FIRSTUP,      "Jump1");
        clipNames.Add(AC_QINGGONG_SECONDUP,     "Jump2");
        clipNames.Add(AC_QINGGONG_THIRDUP,      "Jump3");
        clipNames.Add(AC_QINGGONG_FOURUP,       "Jump4");

        clipNames.Add(AC_QINGGONG_SPE_FIRSTUP,      "SpeJump1");
        clipNames.Add(AC_QINGGONG_SPE_SECONDUP,     "SpeJump2");
        clipNames.Add(AC_QINGGONG_SPE_THIRDUP,      "SpeJump3");
        clipNames.Add(AC_QINGGONG_SPE_FOURUP,       "SpeJump4");
        clipNames.Add(AC_QINGGONG_SPE_FIVEUP,       "SpeJump5");


        clipNames.Add(AC_QINGGONG_HEIGHT,        "JumpHeight");
        clipNames.Add(AC_QINGGONG_FLOWDOWN,      "JumpDown");
        clipNames.Add(AC_QINGGONG_ATTACKDOWN,    "AttackDown");


        clipNames.Add(AC_QINGGOGN_WALLUP,        "JumpWall");
        clipNames.Add(AC_QINGGONG_WALLUPEND,     "JumpWallEnd");

        clipNames.Add(AC_QINGGONG_JUMPATTACK,   "JumpAttack");


        // Rush is registered here, but the RushAttack id is added with the attack group above.
        clipNames.Add(AC_Rush,                "Rush");

		//==========win & defeat============
		clipNames.Add(AC_WIN,                "Win");
		clipNames.Add(AC_Defeat,             "Defeat");

        //采集
        clipNames.Add(COLLECTION,             "Collection");
        clipNames.Add(Throw,                  "Throw");
        clipNames.Add(BreakCollection,        "BreakCollect");
        clipNames.Add(Showstreets,            "Showstreets");
        clipNames.Add(Splashing,              "Splashing");
        clipNames.Add(Kneel,                  "kneel");
        clipNames.Add(Release,                "Release");
        
        //挂机结束后的胜利动画
        clipNames.Add(AC_SWIN,                 "Swin");
    }

    /// <summary>
    /// Looks up the hash with the dictionary indexer, which throws KeyNotFoundException for an id
    /// that was never added. The catch logs it and falls through to an empty result instead of
    /// passing the exception to the caller, so callers must treat an empty string as not found.
    /// </summary>
    public static string GetClipName(int hash)
    {
        try
        {
            return clipNames[hash];
        }
        catch(System.Exception ex)
        {
            LogSystem.LogError(ex);
        }
	    // Reached only through the catch; a name that is found returns from inside the try.
	    return string.Empty;
    }
}
