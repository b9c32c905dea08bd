/*
 * Carries the settings for one dialogue step: its id, callback, sound, auto-advance and auto-task
 * flags, CG flag, NPC ids and dialog box placement. The constructor is private, so code outside
 * the class gets the single shared instance from getInstance, which reuses it and resets only part
 * of its fields.
 */
using UnityEngine;
using System;

public class Dialogue
{
    /// <summary>
    /// 特殊功能显示1
    /// </summary>
    public string talkId;
    /// <summary>
    /// 特殊功能函数1
    /// </summary>
    public Action callFunction;
    
    /// <summary>
    /// 对话音效
    /// </summary>
    public string sound;

    /// <summary>
    /// 自动播放下一条
    /// </summary>
    public bool b_Auto = false;

    /// <summary>
    /// 自动做任务
    /// </summary>
    public bool b_TaskAuto = false;

    /// <summary>
    /// 是否有CG
    /// </summary>
    public bool isShowCg;


    /// <summary>
    /// NPCid模型映射
    /// </summary>
    public string npcId;
    public string npcId2;

    /// <summary>
    /// npc对话UI框（如果是相机拉到）
    /// </summary>
    public Vector3 npcDialogPos;
    public Vector3 npcDialogRot;

    /// <summary>
    /// 是否采用tween动画
    /// </summary>
    public bool needTween = true;

    Dialogue(string talkId, Action call, bool isAuto = false, bool isCg = false, string npcId = null, string sound = null)
    {
        this.talkId = talkId;
        this.callFunction = call;
        this.b_Auto = isAuto;

        this.isShowCg = isCg;

        this.npcId = npcId;
        this.sound = sound;           
        
    }


    static Dialogue mDialogue = null;
    public static Dialogue getInstance()
    {
        if(mDialogue == null)
        {
            mDialogue = new Dialogue(string.Empty, null); ;
        }

        // Only these four fields are reset on each call; sound, npcId, npcId2, b_TaskAuto, the
        // dialog position and rotation, and needTween keep whatever the previous caller set.
        mDialogue.talkId = string.Empty;
        mDialogue.callFunction = null;
        mDialogue.b_Auto = false;
        mDialogue.isShowCg = false;

        return mDialogue;
    }
    
}
