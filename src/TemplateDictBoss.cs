/*
 * Defines boss display rows and their table, a boss growth table keyed by ID and level, and a
 * stage table that maps an ID to an NPC id. BossClient rows arrive with positions, rotations and
 * scales as text. Their Init parses these into Vector3 and float fields and then blanks the text,
 * so callers should read the parsed fields after InitTemplates has run. BossClientData filters
 * rows by type, floor or scene by scanning the raw array in file order, while key lookups go
 * through the map that Init builds.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class BossClient : ITemplate<string>
{
    [XmlAttribute("ID")]
    public string ID
    {
        get
        {
            return this._ID;
        }
        set
        {
            this._ID = value;
        }
    }
    /// <summary>
    /// The XML attribute BossName binds to Name. In the same way BossDesc binds to Desc, CameraPos
    /// to PosString, RecommendPower to RecommedPower and MapCollision to mapCollision.
    /// </summary>
    [XmlAttribute("BossName")]
    public string Name
    {
        get
        {
            return this._Name;
        }
        set
        {
            this._Name = value;
        }
    }
    [XmlAttribute("Level")]
    public int Level
    {
        get
        {
            return this._Level;
        }
        set
        {
            this._Level = value;
        }
    }
    [XmlAttribute("Floor")]
    public int Floor
    {
        get
        {
            return this._Floor;
        }
        set
        {
            this._Floor = value;
        }
    }
    [XmlAttribute("Size")]
    public float Size
    {
        get
        {
            return this._Size;
        }
        set
        {
            this._Size = value;
        }
    }
    [XmlAttribute("BossDesc")]
    public string Desc
    {
        get
        {
            return this._Desc;
        }
        set
        {
            this._Desc = value;
        }
    }
    [XmlAttribute("Model")]
    public string Model
    {
        get
        {
            return this._Model;
        }
        set
        {
            this._Model = value;
        }
    }
    /// <summary>
    /// Camera position text that Init parses into UIPos and then sets to empty.
    /// </summary>
    [XmlAttribute("CameraPos")]
    public string PosString
    {
        get
        {
            return this._PosString;
        }
        set
        {
            this._PosString = value;
        }
    }
    [XmlAttribute("AwardID")]
    public string AwardID
    {
        get
        {
            return this._AwardID;
        }
        set
        {
            this._AwardID = value;
        }
    }
    [XmlAttribute("Type")]
    public int Type
    {
        get
        {
            return this._Type;
        }
        set
        {
            this._Type = value;
        }
    }
    [XmlAttribute("IconPath")]
    public string IconPath
    {
        get
        {
            return this._IconPath;
        }
        set
        {
            this._IconPath = value;
        }
    }
    [XmlAttribute("SceneID")]
    public int SceneID
    {
        get
        {
            return this._SceneID;
        }
        set
        {
            this._SceneID = value;
        }
    }
    [XmlAttribute("Power")]
    public int Power
    {
        get
        {
            return this._Power;
        }
        set
        {
            this._Power = value;
        }
    }
    [XmlAttribute("LimitLevel")]
    public int LimitLevel
    {
        get
        {
            return this._LimitLevel;
        }
        set
        {
            this._LimitLevel = value;
        }
    }
    [XmlAttribute("RecommendPower")]
    public int RecommedPower
    {
        get
        {
            return this._RecommedPower;
        }
        set
        {
            this._RecommedPower = value;
        }
    }
    [XmlAttribute("CGName")]
    public int CGName
    {
        get
        {
            return this._CGName;
        }
        set
        {
            this._CGName = value;
        }
    }
    [XmlAttribute("BossPos")]
    public string BossPos
    {
        get
        {
            return this._BossPos;
        }
        set
        {
            this._BossPos = value;
        }
    }
    [XmlAttribute("NPCPos")]
    public string NPCPos
    {
        get
        {
            return this._NPCPos;
        }
        set
        {
            this._NPCPos = value;
        }
    }
    [XmlAttribute("MapCollision")]
    public int mapCollision
    {
        get
        {
            return this._mapCollision;
        }
        set
        {
            this._mapCollision = value;
        }
    }
    /// <summary>
    /// Two positions separated by ';': the first fills jianghuEffectPos and the second
    /// chaotingEffectPos.
    /// </summary>
    [XmlAttribute("EffectPos")]
    public string EffectPos
    {
        get
        {
            return this._EffectPos;
        }
        set
        {
            this._EffectPos = value;
        }
    }
    /// <summary>
    /// Two numbers separated by ';', giving jinghuEffectRot and chaotingEffectRot.
    /// </summary>
    [XmlAttribute("EffectRot")]
    public string EffectRot
    {
        get
        {
            return this._EffectRot;
        }
        set
        {
            this._EffectRot = value;
        }
    }
    [XmlAttribute("EffectPath")]
    public string EffectPath
    {
        get
        {
            return this._EffectPath;
        }
        set
        {
            this._EffectPath = value;
        }
    }
    /// <summary>
    /// Two numbers separated by ';', giving jianghuEffectScale and chaotingEffectScale.
    /// </summary>
    [XmlAttribute("EffectXScale")]
    public string EffectXScale
    {
        get
        {
            return this._EffectXScale;
        }
        set
        {
            this._EffectXScale = value;
        }
    }
    [XmlAttribute("TaskID")]
    public int TaskID
    {
        get
        {
            return this._TaskID;
        }
        set
        {
            this._TaskID = value;
        }
    }
    [UnityEngine.SerializeField]
    private string _ID;
    [UnityEngine.SerializeField]
    private string _Name;
    [UnityEngine.SerializeField]
    private int _Level;
    [UnityEngine.SerializeField]
    private int _Floor;
    [UnityEngine.SerializeField]
    private float _Size;
    [UnityEngine.SerializeField]
    private string _Desc;
    [UnityEngine.SerializeField]
    private string _Model;
    /// <summary>
    /// The text fields without SerializeField (_PosString, _BossPos, _EffectPos, _EffectRot,
    /// _EffectXScale) are not saved by Unity serialization; only the values Init derives from them
    /// are.
    /// </summary>
    private string _PosString;
    /// <summary>
    /// Filled by Init from PosString, and left unchanged when PosString is null or empty.
    /// </summary>
    [UnityEngine.SerializeField]
    public Vector3 UIPos;
    [UnityEngine.SerializeField]
    private string _AwardID;
    [UnityEngine.SerializeField]
    private int _Type;
    [UnityEngine.SerializeField]
    private string _IconPath;
    [UnityEngine.SerializeField]
    private int _SceneID;
    [UnityEngine.SerializeField]
    private int _Power;
    [UnityEngine.SerializeField]
    private int _LimitLevel;
    [UnityEngine.SerializeField]
    private int _RecommedPower;
    [UnityEngine.SerializeField]
    private int _CGName;
    private string _BossPos;
    [UnityEngine.SerializeField]
    private string _NPCPos;
    [UnityEngine.SerializeField]
    private int _mapCollision;
    private string _EffectPos;
    private string _EffectRot;
    [UnityEngine.SerializeField]
    private string _EffectPath;
    private string _EffectXScale;
    [UnityEngine.SerializeField]
    private int _TaskID;
    /// <summary>
    /// Each jianghu and chaoting pair below comes from the two halves of EffectPos, EffectRot or
    /// EffectXScale. A pair is set only when its text splits into exactly two parts.
    /// </summary>
    [UnityEngine.SerializeField]
    public Vector3 jianghuEffectPos;
    [UnityEngine.SerializeField]
    public Vector3 chaotingEffectPos;
    [UnityEngine.SerializeField]
    public float jinghuEffectRot;
    [UnityEngine.SerializeField]
    public float chaotingEffectRot;
    [UnityEngine.SerializeField]
    public float jianghuEffectScale;
    [UnityEngine.SerializeField]
    public float chaotingEffectScale;
    /// <summary>
    /// Parsed from BossPos by Init.
    /// </summary>
    [UnityEngine.SerializeField]
    public Vector3 bossPos;
    public string GetKey()
    {
        return this.ID;
    }
    public void Init()
    {
        // Null or empty text skips parsing and leaves the Vector3 as it was.
        if (!string.IsNullOrEmpty(this.PosString))
        {
            TemplateUtilTools.TryParseVector3(this.PosString, out this.UIPos);
        }
        if (!string.IsNullOrEmpty(this.BossPos))
        {
            TemplateUtilTools.TryParseVector3(this.BossPos, out this.bossPos);
        }
        // Only null is checked here. An empty string splits into one part and fails the length
        // test, so nothing is written.
        if (this.EffectPos != null)
        {
            string[] posParts = this.EffectPos.Split(new char[]
            {
                ';'
            });
            // Text with exactly two parts fills both fields; one or three parts leave both
            // untouched.
            if (posParts.Length == 2)
            {
                TemplateUtilTools.TryParseVector3(posParts[0], out this.jianghuEffectPos);
                TemplateUtilTools.TryParseVector3(posParts[1], out this.chaotingEffectPos);
            }
        }
        if (this.EffectRot != null)
        {
            string[] rotParts = this.EffectRot.Split(new char[]
            {
                ';'
            });
            if (rotParts.Length == 2)
            {
                // "30;45" sets 30 and 45. float.Parse throws FormatException on text that is not a
                // number, which stops Init before the remaining fields and the blanking below.
                this.jinghuEffectRot = float.Parse(rotParts[0]);
                this.chaotingEffectRot = float.Parse(rotParts[1]);
            }
        }
        if (this.EffectXScale != null)
        {
            string[] scaleParts = this.EffectXScale.Split(new char[]
            {
                ';'
            });
            if (scaleParts.Length == 2)
            {
                this.jianghuEffectScale = float.Parse(scaleParts[0]);
                this.chaotingEffectScale = float.Parse(scaleParts[1]);
            }
        }
        // Blanking the source text means a second Init finds nothing to parse and keeps the parsed
        // values. PosString, BossPos and the effect strings read as empty from then on.
        this.PosString = string.Empty;
        this.BossPos = string.Empty;
        this.EffectPos = string.Empty;
        this.EffectRot = string.Empty;
        this.EffectXScale = string.Empty;
    }
}
public class BossClientData : TemplateDict<string, BossClient>
{
    /// <summary>
    /// Only values 1 and 3 are named here; GetWorldBossList filters on 2 directly.
    /// </summary>
    public enum BossType { Outside = 1, Personal = 3 }
    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// Returns rows whose Type and Floor both match, in file order. Rows dropped from the map as
    /// duplicate keys are included, so type 1 with floor 2 keeps every row with Type 1 and Floor 2.
    /// </summary>
    public List<BossClient> GetFloorBossList(int type, int floor)
    {
        List<BossClient> list = new List<BossClient>();
        for (int i = 0; i < this.GetAll().Length; i++)
        {
            BossClient bossClient = this.GetAll()[i];
            if (bossClient.Floor == floor && bossClient.Type == type)
            {
                list.Add(bossClient);
            }
        }
        return list;
    }
    /// <summary>
    /// Same scan comparing only Type, across every floor.
    /// </summary>
    public List<BossClient> GetFloorBossList(int type)
    {
        List<BossClient> list = new List<BossClient>();
        for (int i = 0; i < this.GetAll().Length; i++)
        {
            BossClient bossClient = this.GetAll()[i];
            if (bossClient.Type == type)
            {
                list.Add(bossClient);
            }
        }
        return list;
    }
    /// <summary>
    /// Returns rows with Type 2, a value BossType does not name.
    /// </summary>
    public List<BossClient> GetWorldBossList()
    {
        List<BossClient> list = new List<BossClient>();
        for (int i = 0; i < this.GetAll().Length; i++)
        {
            BossClient bossClient = this.GetAll()[i];
            if (bossClient.Type == 2)
            {
                list.Add(bossClient);
            }
        }
        return list;
    }
    /// <summary>
    /// Reads data directly and returns every row whose SceneID equals sceneID; an unknown scene
    /// gives an empty list, not null.
    /// </summary>
    public List<BossClient> GetClientDataBySceneId(int sceneID)
    {
        List<BossClient> list = new List<BossClient>();
        for (int i = 0; i < this.data.Length; i++)
        {
            if (this.data[i].SceneID == sceneID)
            {
                list.Add(this.data[i]);
            }
        }
        return list;
    }
}
/// <summary>
/// Growth rows are keyed by ID and Level together, so one boss ID may have one row per level.
/// </summary>
[Serializable]
[XmlType("Property")]
public class BossGrowTpl : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string id;
    [UnityEngine.SerializeField]
    private int level;
    [UnityEngine.SerializeField]
    private string power;
    [UnityEngine.SerializeField]
    private int recommendPower;
    [UnityEngine.SerializeField]
    private int disPlayLevel;
    [UnityEngine.SerializeField]
    private string model;
    [UnityEngine.SerializeField]
    private string cameraPos;
    [UnityEngine.SerializeField]
    private string awardID;
    [XmlAttribute("ID")]
    public string ID
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }
    [XmlAttribute("Level")]
    public int Level
    {
        get
        {
            return this.level;
        }
        set
        {
            this.level = value;
        }
    }
    /// <summary>
    /// Power is kept as text while RecommendPower is an integer.
    /// </summary>
    [XmlAttribute("Power")]
    public string Power
    {
        get
        {
            return this.power;
        }
        set
        {
            this.power = value;
        }
    }
    [XmlAttribute("RecommendPower")]
    public int RecommendPower
    {
        get
        {
            return this.recommendPower;
        }
        set
        {
            this.recommendPower = value;
        }
    }
    /// <summary>
    /// DisplayLevel is separate from Level, and only Level takes part in the key.
    /// </summary>
    [XmlAttribute("DisplayLevel")]
    public int DisplayLevel
    {
        get
        {
            return this.disPlayLevel;
        }
        set
        {
            this.disPlayLevel = value;
        }
    }
    [XmlAttribute("Model")]
    public string Model
    {
        get
        {
            return this.model;
        }
        set
        {
            this.model = value;
        }
    }
    [XmlAttribute("CameraPos")]
    public string CameraPos
    {
        get
        {
            return this.cameraPos;
        }
        set
        {
            this.cameraPos = value;
        }
    }
    [XmlAttribute("AwardID")]
    public string AwardID
    {
        get
        {
            return this.awardID;
        }
        set
        {
            this.awardID = value;
        }
    }
    /// <summary>
    /// Joins ID and Level with an underscore, so ID "7" at Level 3 gives "7_3", the string to pass
    /// to GetTemplate.
    /// </summary>
    public string GetKey()
    {
        return this.ID + "_" + this.Level;
    }
    public void Init()
    {
    }
}
public class BossGrowData : TemplateDict<string, BossGrowTpl>
{
}
public class BossInvadeStageData : TemplateDict<string, TplBossInvadeStage>
{
    /// <summary>
    /// Scans the rows and returns StageNpc of the first row whose ID equals id, or string.Empty
    /// when none matches. It does not use the string-keyed map.
    /// </summary>
    public string GetNpcID(int id)
    {
        for (int i = 0; i < this.data.Length; i++)
        {
            if (this.data[i].ID == id)
            {
                return this.data[i].StageNpc;
            }
        }
        return string.Empty;
    }
}
