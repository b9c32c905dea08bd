/*
 * Makes random registered NPCs periodically say random lines from their talk templates, separately
 * from each NPC's own CNpcTalk. NPCs are registered by mstrIdent through AddNpcToDic, which also
 * runs Init on first use; Update does nothing until then. Every 8 real seconds a talk moment is
 * set 0 to 5 seconds ahead. At that moment NpcTalk shows one or two lines and records the
 * speakers, and after TalkHideDelay those bubbles are removed. The class also holds the timer key
 * prefixes that CNpcTalk combines with uids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CNpcTalkControl : MonoBehaviour
{
    /// <summary>
    /// NPC定时说话，隐藏延时唯一id
    /// </summary>
    public const string NPCTIMERTALKHIDEDELAY = "NpcTimerTalkHideDelay";
    /// <summary>
    /// NPC定时说话，CＤ唯一id
    /// </summary>
    public const string NPCTIMERTALKCＤ = "NpcTimerTalkCＤ";
    /// <summary>
    /// NPC定时说话，显示延时唯一id
    /// </summary>
    public const string NPCTIMERTALKDELAY = "NpcTimerTalkDelay";

    /// <summary>
    /// Registered NPCs keyed by mstrIdent. NpcTalk picks entries by position through mList.
    /// </summary>
    DictionaryEx<string, CNpcObject> dicNpc;
    /// <summary>
    /// Idents whose bubbles NpcTalk has shown and ClearNTList must remove. It can hold the same
    /// ident twice.
    /// </summary>
    List<string> listNTUid;

    /// <summary>
    /// startTime begins each 8-second window. randomTime is the pending talk moment and talkTime
    /// the pending hide moment; 0 in either means nothing is pending.
    /// </summary>
    private float startTime;
    private float talkTime;
    private float randomTime;
    private bool inited = false;
    /// <summary>
    /// 0 means the value is not loaded yet, so a configured value of 0 is read again from config on
    /// every access.
    /// </summary>
    private static int talkHideDelay = 0;

    private int index;
    private int count;
    private int talkTimes;
    public static int TalkHideDelay
    {
        get
        {
            if (talkHideDelay == 0)
            {
                talkHideDelay = GameConfigManager.GetIntVal(GameConfigManager.Config_NPC_XuKong_Hide_Time_Key);
            }
            return talkHideDelay;
        }
    }
    void Awake()
    {
        Instance.Set(this);
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }
    void Update()
    {
        if (!inited)
        {
            return;
        }
        // startTime starts at 0, so the first Update after init normally opens a window at once.
        // For example, at t=20 the talk is set for somewhere between 20 and 25.
        if (Time.realtimeSinceStartup - startTime > 8)
        {
            randomTime = Time.realtimeSinceStartup + UnityEngine.Random.Range(0, 5f);
            startTime = Time.realtimeSinceStartup;
        }
        if (randomTime != 0 && Time.realtimeSinceStartup >= randomTime)
        {
            NpcTalk();
            talkTime = Time.realtimeSinceStartup + TalkHideDelay;
            randomTime = 0;
        }
        if (talkTime != 0 && Time.realtimeSinceStartup >= talkTime)
        {
            ClearNTList();
            talkTime = 0;
        }
    }
    void OnDestroy()
    {
        // ClearNTList still needs inited and the lists, so it runs before they are nulled.
        ClearNTList();
        if (dicNpc != null)
        {
            dicNpc.Clear();
        }
        listNTUid = null;
        dicNpc = null;
        inited = false;
    }

    public void Init()
    {
        dicNpc = new DictionaryEx<string, CNpcObject>();
        listNTUid = new List<string>();
        inited = true;
    }
    public void AddNpcToDic(CNpcObject npc)
    {
        if (!inited)
        {
            Init();
        }
        // Empty idents and duplicates are ignored, so the first NPC registered under an ident
        // stays.
        if (!string.IsNullOrEmpty(npc.mstrIdent) && !dicNpc.ContainsKey(npc.mstrIdent))
        {
            dicNpc.Add(npc.mstrIdent, npc);
        }
    }
    public void DelNpcFromDic(CNpcObject npc)
    {
        if (npc == null || !inited)
        {
            return;
        }
        if (npc is CNpcObject)
        {
            CNpcObject cno = npc;
            if (dicNpc.ContainsKey(cno.mstrIdent))
            {
                dicNpc.Remove(cno.mstrIdent);
            }
        }
    }
    #region NPC空虚说话
    private void NpcTalk()
    {
        if (ObjectManager.mRole == null || ObjectManager.mRole.mPlayerHeadPanel == null)
        {
            return;
        }

        if (dicNpc.Count <= 0 || PlayerMainPanel.bStartPhotoing)
        {
            return;
        }
        // The integer Range max is exclusive, so each talk moment makes 1 or 2 NPCs speak. The
        // same NPC may be picked twice.
        talkTimes = UnityEngine.Random.Range(1, 3);
        for (index = 0; index < talkTimes; index++)
        {
            count = UnityEngine.Random.Range(0, dicNpc.Count);
            CNpcObject cNpc = dicNpc[dicNpc.mList[count]];
            var npcTalk = TemplateManager.GetTemplateData<NpcTalkData>().GetTemplate(cNpc.mNpcInfo.ID);

            count = UnityEngine.Random.Range(0, npcTalk.NpcTalkArr.Length);

            ObjectManager.mRole.mPlayerHeadPanel.AddTalkInfo(cNpc, TextManager.GetNpcTalkString(npcTalk.NpcTalkArr[count]));
            AddToNTList(cNpc.mstrIdent);
        }
    }

    private void AddToNTList(string uid)
    {
        // A repeat speaker's current bubble is removed first, so its new line replaces the old
        // one.
        if (listNTUid.Contains(uid))
        {
            if (ObjectManager.mRole == null || ObjectManager.mRole.mPlayerHeadPanel == null)
            {
                return;
            }
            ObjectManager.mRole.mPlayerHeadPanel.RemoveTalkInfo(uid);
        }
        listNTUid.Add(uid);
    }
    private void ClearNTList()
    {
        if (!inited)
        {
            return;
        }
        // With no head panel, the registered NPCs are dropped as well, and they must be added
        // again before anyone talks.
        if (ObjectManager.mRole == null || ObjectManager.mRole.mPlayerHeadPanel == null)
        {
            listNTUid.Clear();
            dicNpc.Clear();
            return;
        }
        for (int i = listNTUid.Count - 1; i >= 0; i--)
        {
            ObjectManager.mRole.mPlayerHeadPanel.RemoveTalkInfo(listNTUid[i]);
        }
        listNTUid.Clear();
    }
    #endregion
}
