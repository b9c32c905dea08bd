/*
 * Mirrors one server-side scene object on the client. It listens for property changes on
 * mDataObject, copies each value into a field, and turns changes into visual and gameplay effects
 * on a DynamicUnit and the FBX model loaded into it. on_add_object creates the DynamicUnit, calls
 * RegistPropsChange to pull every tracked property once, and wires the unit's create, destroy and
 * active listeners; after that, OnPropValueChanged routes each change through an optional
 * registered handler and then the OnPropChangeCallBack switch. A property can arrive before the
 * model exists, so model-dependent work such as escort riding, parent-child linking and some
 * effects is queued on UserDelegate lists and run later from OnAssembleReady or the link
 * callbacks. Mount, escort and link state is shared between objects through linkNPC, linkParent,
 * linkChilds and mMountBehaviour, and removal goes through OnRemoveObjectBefore and OnDestroyIns,
 * which detach the listeners and drop these references.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Telnefen.Code.Logic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// Base class for the scene objects the code tells apart with "is CRoleObject", "is CPlayerObject"
/// and "is CNpcObject". Of the three listener interfaces, only property value changes do work here;
/// the table callbacks are empty virtual hooks that subclasses may override.
/// </summary>
public class CGameObject :
    IGamePropDataListener,
    IGameTableDataListener,
    IGameObjectDataListener
{
    /// <summary>
    /// Signature for extra per-property handlers. The handler receives the changed property's name
    /// and must read the new value from mDataObject itself.
    /// </summary>
    public delegate void OnPropChange(string strPropName);
    /// <summary>
    /// Holds at most one extra handler per property name, because RegistPropChange overwrites by
    /// key. OnPropValueChanged runs the stored handler before the built-in switch in
    /// OnPropChangeCallBack.
    /// </summary>
    private Dictionary<string, OnPropChange> mPropChangeDicts = new Dictionary<string, OnPropChange>();

    /// <summary>
    /// The values are distinct powers of two. In this class miType is only compared against single
    /// values such as TYPE_PLAYER and TYPE_NPC.
    /// </summary>
    public enum OBJECT_TYPES_ENUM
    {
        TYPE_SCENE = 1,
        TYPE_PLAYER = 2,
        TYPE_NPC = 4,
        TYPE_ITEM = 8,
        TYPE_HELPER = 16,
        TYPE_WEAKBOX = 32,
    }

    /// <summary>
    /// IsEscortLeader compares ESCORT_WORK_MAIN (1) against both the EscortWork property and the
    /// SeatOrder property, so the value also serves as the leader's seat number.
    /// </summary>
    public enum EscortWork
    {
        ESCORT_WORK_MAIN = 1,
        ESCORT_WORK_HELPER = 2
    }

    public const int NPC_FUNC = 200;
    public const int NPC_SKILLNPC = 202;
    public const int NPC_DOORNPC = 201;

    /// <summary>
    /// Filled from the "Uid" property at the start of RegistPropsChange.
    /// </summary>
    public string mstrUid = string.Empty;
    public int serverID;
    public string Name = string.Empty;
    // 是否能移动 1不能移动 0移动
    public int mCantMove = 0;
    // 是否死亡 1死亡 0活着
    public int mDead = 0;
    /// <summary>
    /// Stays -1 until the "Camp" property is read. The Camp property casts the value to EnumCamp
    /// without checking the range.
    /// </summary>
    public int mCamp = -1;
    /// <summary>
    /// Set by casting the raw "NationPost" integer, so values outside the enum are kept as they
    /// are.
    /// </summary>
    public MessageDefine.ENationOfficialType mOfficial = MessageDefine.ENationOfficialType.NATION_OFFICIAL_None;

    /// <summary>
    /// ID of the non-damage buff effect currently shown. SetBuffID compares against it to avoid
    /// replaying the same effect and removes the old effect when the ID changes, and OnDestroyIns
    /// removes it on teardown.
    /// </summary>
    protected string mCurBuffDisplayID = string.Empty;
    public string activeMarkID;
    // 资源
    public string mstrTaskResource = string.Empty;
    public string mstrModel = string.Empty;
    public int Nation;
    
    /// <summary>
    /// Set by casting the raw "Type" integer, so an unknown type keeps its number and matches no
    /// enum member in the comparisons.
    /// </summary>
    public OBJECT_TYPES_ENUM miType;
    /// <summary>
    /// -1 means the "HP" property has not been read yet; the same holds for mMaxHP.
    /// </summary>
    public Int64 mHp = -1;
    public Int64 mMaxHP = -1;

    /// <summary>
    /// OnMoving uses this as the speed when the server's move speed reads as 0.
    /// </summary>
    public float mfMoveSpeed = 0f;

    public string mConfig = string.Empty;
    public int mCantAttack = 0;
    public int mCantUseSkill = 0;
	public int mLevel = 0;
	/// <summary>
	/// Read through the CantBeAttack property, which is true while this value is 0 or less.
	/// </summary>
	protected int mCantBeAttack = 0;
    public int mArmyRank;
	public string mstrGuildName = string.Empty;
	public int miGuildPosition = -1;
    public int mGuildRank = 0;
    public PKMode miPK = 0;
    public int miSilent = -1;
    /// <summary>
    /// Model scale in percent. It is normalized so that a negative value becomes 0 and 0 becomes
    /// 100, and OnActive(true) applies scale / 100 to mVisualTrans; for example, 150 gives a local
    /// scale of 1.5.
    /// </summary>
    int scale = 100;

    public bool bSyncTask = false;
    public int MeridianPower;
    public int MasterAprtc;
    public int mTitleType = 0;
    public int dailyRank = 0;
    public int yesterdayRankLv = 0;        // 阶级
    public int teamID = 0;
    public int gaintVal = 0;
    public int maxGaintVal = 0;
    public int meridianLevel = 0;

    public int sex = 0;
    public int job = 0;
    /// <summary>
    /// Cache of the last applied "Weapon" value. OnPropWeaponChange reloads fashion only when the
    /// new value differs from it, so repeating the same weapon ID does not reload.
    /// </summary>
    public string weaponIdForFashion;       //武器的ID
    public string bodyIdForFashion;         //衣服ID
    public string headIdForFashion;         //头的ID

    public string markSkinID;
    public System.Action meshCombineCallBack;
    /// <summary>
    /// The LinkNpc value seen on the previous OnLinkNpc call. It tells the next call whether the
    /// role was escorting before the link was cleared, and while it is non-null, MoveState and
    /// BUnLink drive the link children's animators.
    /// </summary>
    ObjectID oriLinkNpc = ObjectID.zero;
    public string mstrIdent = string.Empty;                 //服务器动态分发
    public string mstrRes = string.Empty;                   //动态单元模型资源ID
    /// <summary>
    /// Facing angle in radians. Rotation multiplies it by 57.29578 to get degrees, and OnMoving
    /// compares it with a yaw converted by DegToRad.
    /// </summary>
    public float orient;
    public int priority;
    public bool mMoveState = true;    //true:正在移动或者准备移动; false:静止
    public RunType runT = RunType.None;
    public IdleType idleT;

    /// <summary>
    /// Transform of the DynamicUnit instance, set in OnCreateIns and cleared in OnDestroyIns.
    /// Effects, arrows and linked children are parented under it, and Position, Rotation and
    /// Forward prefer it when present.
    /// </summary>
    public Transform mVisualTrans = null;
    /// <summary>
    /// Backing field for mFBX. Assign through the property so the collider hook, the renderer
    /// re-enable and the soul effects run.
    /// </summary>
    GameObject _mFBX = null;
    public IGameSceneObject mDataObject = null;
    /// <summary>
    /// Cached animator. mAnimator looks it up again while it is missing or uninitialized; MoveState
    /// and BUnLink read this field directly.
    /// </summary>
    Animator _Animator = null;
    AnimatorProxy _ap = null;
    /// <summary>
    /// Behaviour of the current mount, or of the escort vehicle (a HorseVanBehavior) set by
    /// Ride_EscortFBX. DownMount clears it after dismounting, so a second DownMount call does
    /// nothing.
    /// </summary>
    public MountBehaviour mMountBehaviour = null;

    public PlayerHeadPanel mPlayerHeadPanel = null;
    public HurtTextPanel mHurtTextPanel = null;
    ModelFrameEvent _frameEvt;

    //扩展
    public List<GameObject> fashionEff = new List<GameObject>();     //时装关联特效

    /// <summary>
    /// Last destination received. OnMoving starts a new move only when the server destination
    /// differs from it by more than 0.1 in the XZ plane, IsReachDest measures against it, and
    /// Position falls back to it when there is neither a visual nor a unit.
    /// </summary>
    public Vector3 mDestPos = Vector3.zero;
    public Vector3 atkRepelDis = Vector3.zero;      //技能位移的距离
    public Vector3 telporationPos = Vector3.zero;   //被击传送位置
    public DynamicUnit mDynamicUnit = null;

    /// <summary>
    /// State of the GVG skill effect: the loaded object, a flag set while the asset is loading, and
    /// a pending-destroy flag. The pending-destroy flag lets a removal that arrives mid-load take
    /// effect once the load finishes.
    /// </summary>
    GVG_SkillEffect GVG_SkillEffectObject;

    public bool mReadyRide = false;
    public bool isTempDownMountState = false; //标示因为技能状态变化而在当前状态下强行下坐骑

    public GameObject selectEffect = null;
    /// <summary>
    /// 身份创建时间
    /// </summary>
    public Int64 mRoleCTime;        //用于身份验证
    public int vipLevel;           //vip级别（会加模型光特效）

    public MeshFilter[] meshFilters;
    public SkinnedMeshRenderer[] skinnedMeshRenderers;

    public int mKillerEffectId;
    public GameObject mKillerEffect;
    protected string mCurTempBuffDisplayID = string.Empty;

    /// <summary>
    /// Non-empty while a mount skin is assembled. SetTempMountState dismounts only when this is
    /// set, and DeleteModel and DeleteObjModel reset it.
    /// </summary>
    string _mstrAssembleMountSkin = string.Empty;
    public string mstrAssembleMountSkin
    {
        get
        {
            return _mstrAssembleMountSkin;
        }
        set
        {
            _mstrAssembleMountSkin = value;
        }
    }

    public string mstrAssembleModel = string.Empty;
    public string mstrAssembleMark = string.Empty;

    /// <summary>
    /// Set by SetRoleArrowTarget and cleared by HideRoleArrow and DestroyRoleArrow; CheckRoleArrow
    /// shows the arrow only while it is set.
    /// </summary>
    protected bool mbShowArrowModel = false;

    

    public GameObject moMark;
    public GameObject mMount;
    /// <summary>
    /// Escort vehicle object resolved from the LinkNpc ID. It stays null while that object is not
    /// yet in ObjectManager.mObjects, and OnLinkNpc resets it when the link is cleared.
    /// </summary>
    public CGameObject linkNPC = null;
    public bool mJoyControl = true;
    /// <summary>
    /// Set to false in OnRemoveObjectBefore.
    /// </summary>
    public bool mbCanAssemble = true;
    public MountSkinClientTpl mMountSkinVo;
    /// <summary>
    /// Link state used by the linking methods. 0 means never linked; 1 means the parent has been
    /// found and the link is waiting for both models; 2 means linked as a child; BLinkTo sets 3
    /// during the attach and 4 once this object holds children; 5 means unlinked. RemoveLink has
    /// nothing to undo for 0 and 5.
    /// </summary>
    public int linkType = 0;
    /// <summary>
    /// Holds _OnLinkTo while the link target is not yet in ObjectManager.mObjects. Each queued call
    /// checks the ident it receives against linkTargetID.
    /// </summary>
    public UserDelegate onlinkdelegate = new UserDelegate();
    /// <summary>
    /// Holds OnLinkCallBack while this object's own model is incomplete. OnCreateCallback runs it,
    /// and RemoveLink clears it.
    /// </summary>
    private UserDelegate linkdelegate = new UserDelegate();
    /// <summary>
    /// Callbacks of children waiting for this object, as a parent, to finish loading.
    /// OnAssembleReady runs them one frame later through OnOtherLinkCallback.
    /// </summary>
    private UserDelegate otherlinkdelegate = new UserDelegate();
    private UserDelegate linktodelegate = new UserDelegate();
    /// <summary>
    /// Holds CheckEscortFBX while the escort vehicle exists but its model does not. The escort runs
    /// it from do_go_escort_callbacks with the escort's ID.
    /// </summary>
    public UserDelegate ride_escort_delegate = new UserDelegate();
    /// <summary>
    /// Holds CheckEscortObj while the escort object itself is unknown.
    /// </summary>
    public UserDelegate ride_escort_obj_delegate = new UserDelegate();
    /// <summary>
    /// Effects deferred until the model is assembled. OnAssembleReady runs them and then removes
    /// play_qc_effect.
    /// </summary>
    UserDelegate play_fx_delegate = new UserDelegate();

    public ObjectID id_escort = ObjectID.zero;
    public CGameObject linkParent = null;
    public List<CGameObject> linkChilds = new List<CGameObject>();
    /// <summary>
    /// Position and yaw (kept in .y) that OnLinkTo records for the pending link; BLinkTo and
    /// try_link_success pass them on.
    /// </summary>
    Vector3 linkLocationPosition = Vector3.zero;
    Vector3 linkLocationAngle = Vector3.zero;
    public bool mJoyCantMove = false;

    public bool bLoadTaskGuideEffect = false;
    private GameObject taskGuideObject = null;
    protected PlayEffectInfo mPlayEffectInfo = null;
    /// <summary>
    /// Real time at which PlayEffectInfo was last set to a non-null value. IsPlaySkill measures the
    /// elapsed time against PlayTime.
    /// </summary>
    public float mSkillCurPlayTime = 0;

    /// <summary>
    /// Objects waiting for this object's model before they can ride it as an escort, each with the
    /// escort ID to hand back. do_go_escort_callbacks drains it.
    /// </summary>
    DictionaryEx<CGameObject, ObjectID> go_escort_callbacks = new DictionaryEx<CGameObject, ObjectID>();

    public int miCreateID = -1;
    public bool bHitRecover = false;    //是否被击恢复中
    public bool bFloat = false;
    private bool _bPlaySkill = false;
    protected bool randomAssemble = false;  //是否随机装备

    /// <summary>
    /// At most one effect per enchant part; PlaySoulWeaponEffect and PlaySoulClothEffect destroy
    /// the old entry before they play a new one.
    /// </summary>
    Dictionary<EnchantEffPart, GameObject> enchantEffDic = new Dictionary<EnchantEffPart, GameObject>();
    private ScaleBuffEffect scale_buff_effect_;

    public Transform mHurtTrans;//单位受伤飘血位置
    public Transform mMarkNodeTrans;//目标标记位置
    /// <summary>
    /// Despite the name, holds the animator hash last passed to DoAction. It is compared with
    /// ActionName.COLLECTION to block mounting and with AC_DIE to pick the death-removal path.
    /// </summary>
    private int mstrCurActionName;//当前播放动作
    Vector3 mvHeadRolePos = Vector3.zero;//未骑乘坐骑前赋值
    public Vector3 mvMarkNodePos = Vector3.zero;
    Vector3 mvHeadHorsePos = Vector3.zero;//骑乘坐骑前赋值
    Vector3 mvMarkNodeHorsePos = Vector3.zero;
    /// <summary>
    /// ResetHeadPoint overwrites this with OnMountHeight or 0 before each use, so the starting
    /// value is not what it applies.
    /// </summary>
    float mfOnMountY = 0.7f;//骑乘坐骑偏移高度
    /// <summary>
    /// Amount subtracted from the recorded head and mark heights while mounted; for example, a head
    /// point at local y 2.5 moves to 0.7.
    /// </summary>
    float OnMountHeight = 1.8f;//截取骑乘状态下的头顶位置与马的距离

    public GameObject headpoint;
    private CharacterCombineCustom char_combine_custom;
    private DirectionArrowForWorld mDirArrow;
    private static Dictionary<string, int> amt;

    /// <summary>
    /// Property additions are ignored; only value changes are routed to handlers.
    /// </summary>
    public void OnPropAdd(IGameObject obj, string strName, VarData value)
    {
    }

    /// <summary>
    /// Handles each property change in three steps: the registered handler for the name, then the
    /// built-in switch, then BindPropManager. The order lets a custom handler see the new value
    /// before the built-in field update runs.
    /// </summary>
    public void OnPropValueChanged(IGameObject obj, string strName, VarData value)
    {
        OnPropChange onPropChange = null;
        if (mPropChangeDicts.TryGetValue(strName, out onPropChange) && onPropChange != null)
        {
            // An exception from a registered handler is logged, so the built-in handling below
            // still runs.
            try
            {
                onPropChange(strName);
            }
            catch (Exception ex)
            {
                LogSystem.LogError(ex.ToString());
            }
        }
        OnPropChangeCallBack(strName);
        BindPropManager.CallBackProp(this, strName);
    }

    /// <summary>
    /// Empty hooks; subclasses that track tables override them.
    /// </summary>
    public virtual void OnTableAdd(IGameObject obj, GameTable table)
    {
    }

    public virtual void OnTableClear(IGameObject obj, GameTable table)
    {
    }

    public virtual void OnTableNewRow(IGameObject obj, GameTable table, int nRow)
    {
    }

    public virtual void OnTableRemoved(IGameObject obj, string strName)
    {
    }

    public virtual void OnTableRemovRow(IGameObject obj, GameTable table, int nRow)
    {
    }

    public virtual void OnTableValueChanged(IGameObject obj, GameTable table, int nRow, int nCol)
    {
    }

    /// <summary>
    /// Replaces any handler already stored under the name and calls the new one at once with the
    /// name, so it can act on the current value without waiting for a change. Storing null is
    /// allowed; OnPropValueChanged skips null entries.
    /// </summary>
    protected void RegistPropChange(string strPropName, OnPropChange onPropChange)
    {
        mPropChangeDicts[strPropName] = onPropChange;
        if (onPropChange != null)
        {
            onPropChange(strPropName);
        }
    }

    /// <summary>
    /// Removes whatever handler is stored under the name; the delegate argument is not compared.
    /// </summary>
    protected void UnRegistPropChange(string strPropName, OnPropChange onPropChange)
    {
        if (mPropChangeDicts.ContainsKey(strPropName))
        {
            mPropChangeDicts.Remove(strPropName);
        }
    }

    public MessageDefine.EnumCamp Camp
    {
        get
        {
            return (MessageDefine.EnumCamp)mCamp;
        }
    }

    /// <summary>
    /// Reads the global MarkDataView rather than anything stored on this object, so every object
    /// returns the same value.
    /// </summary>
    public int markLevel
    {
        get
        {
            return Instance.Get<MarkDataView>().markLevel;
        }
    }

    /// <summary>
    /// 主要由子类实现, 它必然会在on_add_object的时候被调用
    /// </summary>
    public virtual void RegistPropsChange()
    {
        // Reads the identity values first, then calls each property handler once with an empty
        // name. The handlers ignore their argument and query mDataObject directly, so this pulls
        // the current value of each tracked property. on_add_object calls it right after creating
        // mDynamicUnit, so handlers that check mDynamicUnit can act on the new unit.
        mDataObject.QueryPropString("Uid", ref mstrUid);
        mDataObject.QueryPropInt("ServerID", ref serverID);

        //设立回调
        OnPropNameChange(string.Empty);
        OnPropCantMoveChange(string.Empty);
        OnPropDeadChange(string.Empty);
        OnPropCampChange(string.Empty);
        OnPropNationPostChange(string.Empty);
        OnPropBuffDisplayIDChange(string.Empty);
        OnPropActivatedRideChange(string.Empty);
        OnPropActivatedMarkChange(string.Empty);
        OnPropWeaponChange(string.Empty);
        OnPropClothChange(string.Empty);
        OnPropTaskResourceChange(string.Empty);
        OnPropResourceChange(string.Empty);
        OnPropNationChange(string.Empty);
        OnPropTypeChange(string.Empty);
        OnPropHPChange(string.Empty);
        OnPropMaxHPChange(string.Empty);
        OnPropMoveSpeedChange(string.Empty);
        OnPropConfigChange(string.Empty);
        OnPropCantAttackChange(string.Empty);
        OnPropCantUseSkillChange(string.Empty);
        OnPropLevelChange(string.Empty);
        OnPropCantBeAttackChange(string.Empty);
        OnPropPublicOfficeCurrentLevelChange(string.Empty);
        OnPropGuildNameChange(string.Empty);
        OnPropGuildPositionChange(string.Empty);
        OnPropGVGGuildRankChange(string.Empty);
        OnPropPKChange(string.Empty);
        OnPropSilentChange(string.Empty);
        OnPropScaleModeChange(string.Empty);
        OnPropGVGSkillEffectChange(string.Empty);
        OnPropTeacherPupilTaskState(string.Empty);
        MeridianBAChange(string.Empty);
        OnPropMasterAprtcState(string.Empty);
        OnPropTitleTypeChange(string.Empty);
        OnPropInvisible(string.Empty);
        OnPropDailyGotExploitChange(string.Empty);
        OnPropDailyWageIDChange(string.Empty);
        OnPropTeamIDChange(string.Empty);
        OnLinkNpc(string.Empty);
        OnGainBreakChange(string.Empty);
        OnPropSoulWeaponChange(string.Empty);
        OnPropSoulClothChange(string.Empty);
        OnPropAppearanceChange(string.Empty);
        OnPropInccRewardChange(string.Empty);
        OnMaxGaintValChanged(string.Empty);
        MeridianLevelChanged(string.Empty);
        OnPropChangeSkinChange(string.Empty);
        OnPropMarkerSkinIDChange(string.Empty);
    }

    /// <summary>
    /// Maps server property names to handlers. Several names differ from the fields they fill:
    /// PeerageLevel goes to mArmyRank, ShowTitle to mTitleType, DailyGotExploit to dailyRank,
    /// DailyWageID to yesterdayRankLv, and GaintVal to OnGainBreakChange. Names not listed fall
    /// through to default and change nothing here.
    /// </summary>
    protected virtual void OnPropChangeCallBack(string propName)
    {
        switch (propName)
        {
            case "Name":
                OnPropNameChange(propName);
                break;
            case "CantMove":
                OnPropCantMoveChange(propName);
                break;
            case "Dead":
                OnPropDeadChange(propName);
                break;
            case "Camp":
                OnPropCampChange(propName);
                break;
            case "NationPost":
                OnPropNationPostChange(propName);
                break;
            case "BuffDisplayID":
                OnPropBuffDisplayIDChange(propName);
                break;
            case "ActivatedRide":
                OnPropActivatedRideChange(propName);
                break;
            case "ActiveMarker":
                OnPropActivatedMarkChange(propName);
                break;
            case "Weapon":
                OnPropWeaponChange(propName);
                break;
            case "Cloth":
                OnPropClothChange(propName);
                break;
            case "TaskResource":
                OnPropTaskResourceChange(propName);
                break;
            case "Resource":
                OnPropResourceChange(propName);
                break;
            case "Nation":
                OnPropNationChange(propName);
                break;
            case "Type":
                OnPropTypeChange(propName);
                break;
            case "HP":
                OnPropHPChange(propName);
                break;
            case "MaxHP":
                OnPropMaxHPChange(propName);
                break;
            case "MoveSpeed":
                OnPropMoveSpeedChange(propName);
                break;
            case "Config":
                OnPropConfigChange(propName);
                break;
            case "CantAttack":
                OnPropCantAttackChange(propName);
                break;
            case "CantUseSkill":
                OnPropCantUseSkillChange(propName);
                break;
            case "Level":
                OnPropLevelChange(propName);
                break;
            case "CantBeAttack":
                OnPropCantBeAttackChange(propName);
                break;
            case "PeerageLevel":
                OnPropPublicOfficeCurrentLevelChange(propName);
                break;
            case "GuildName":
                OnPropGuildNameChange(propName);
                break;
            case "GuildPosition":
                OnPropGuildPositionChange(propName);
                break;
            case "GVG_GuildRank":
                OnPropGVGGuildRankChange(propName);
                break;
            case "PK":
                OnPropPKChange(propName);
                break;
            case "Silent":
                OnPropSilentChange(propName);
                break;
            case "ScaleMode":
                OnPropScaleModeChange(propName);
                break;
            case "GVG_SkillEffect":
                OnPropGVGSkillEffectChange(propName);
                break;
            case "MasterAprtcState":
                OnPropTeacherPupilTaskState(propName);
                break;
            case "MeridianBA":
                MeridianBAChange(propName);
                break;
            case "MasterAprtc":
                OnPropMasterAprtcState(propName);
                break;
            case "ShowTitle":
                OnPropTitleTypeChange(propName);
                break;
            case "Invisible":
                OnPropInvisible(propName);
                break;
            case "DailyGotExploit":
                OnPropDailyGotExploitChange(propName);
                break;
            case "DailyWageID":
                OnPropDailyWageIDChange(propName);
                break;
            case "TeamID":
                OnPropTeamIDChange(propName);
                break;
            case "LinkNpc":
                OnLinkNpc(propName);
                break;
            case "GaintVal":
                OnGainBreakChange(propName);
                break;
            case "SoulWeapon":
                OnPropSoulWeaponChange(propName);
                break;
            case "SoulCloth":
                OnPropSoulClothChange(propName);
                break;
            case "Appearance":
                OnPropAppearanceChange(propName);
                break;

            case "InccReward":
                OnPropInccRewardChange(propName);
                break;
            case "MaxGaintVal":
                OnMaxGaintValChanged(propName);
                break;
            case "MeridianLevel":
                MeridianLevelChanged(propName);
                break;
            case "ChangeSkin":
                OnPropChangeSkinChange(propName);
                break;
            case "MarkerSkinID":
                OnPropMarkerSkinIDChange(propName);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reads the name as a wide string, then asks the head panel to redraw this object's entry by
    /// its ident.
    /// </summary>
    protected virtual void OnPropNameChange(string strPropName)
    {
        mDataObject.QueryPropWideStr("Name", ref Name);

        if (mPlayerHeadPanel != null)
        {
            mPlayerHeadPanel.RefreshName(mstrIdent);
        }
    }

    /// <summary>
    /// Reassembles the marker only when a dynamic unit exists and the new skin ID is non-empty; an
    /// ID cleared to empty leaves the current marker in place here.
    /// </summary>
    void OnPropMarkerSkinIDChange(string propName)
    {
        mDataObject.QueryPropString("MarkerSkinID", ref markSkinID);

        if (null != mDynamicUnit && !String.IsNullOrEmpty(this.markSkinID))
        {
            ModelLoader.AssembleMarker(mDynamicUnit.ins, this, mDataObject);
        }
    }

    /// <summary>
    /// Stops the unit only when the value becomes 1. A change back to 0 does not restart movement;
    /// the next OnMoving does that.
    /// </summary>
    protected virtual void OnPropCantMoveChange(string strPropName)
    {
        mDataObject.QueryPropInt("CantMove", ref mCantMove);

        if (mDynamicUnit != null && mCantMove == 1)
            mDynamicUnit.Stop();
    }

    /// <summary>
    /// On death, breaks the current skill effects first and turns off the unit's collision and
    /// movement, then plays the die animation and removes the guide effect and the name. On revive,
    /// players get an effect and a nation-based collider, the unit is marked alive, and the name
    /// comes back. Both paths end by recomputing whether the object is in the attackable list.
    /// </summary>
    protected virtual void OnPropDeadChange(string strPropName)
    {
        mDataObject.QueryPropInt("Dead", ref mDead);

        if (mDead == 1)
        {
            this.BreakEffect();
            if (mDynamicUnit != null)
            {
                // The map path's dynamic collision is updated only when the unit currently
                // collides and the scene has a map path; isCollider is cleared afterwards in every
                // case.
                if (mDynamicUnit.isCollider && GameSceneManager.scene.mapPath != null)
                {
                    GameSceneManager.scene.mapPath.SetDynamicCollisionForDynamic(mDynamicUnit, true);
                    mDynamicUnit.hasCollision = false;
                }
                mDynamicUnit.isCollider = false;
                mDynamicUnit.Stop();
                mDynamicUnit.Dead = true;
            }

            // The local role keeps its head info on death; other objects lose theirs.
            if (this.mPlayerHeadPanel != null && !(this is CRoleObject))
            { 
                mPlayerHeadPanel.RemoveInfo(mstrIdent); 
            }
            // mDead is already 1 here, so DoAction takes its dead branch, which accepts only
            // AC_DIE.
            DoAction(ActionName.AC_DIE);
            if (this.taskGuideObject != null)
            {
                DestroyUtils.GameDestory(this.taskGuideObject, false);
                this.taskGuideObject = null;
            }
            RemoveName();
        }
        else
        {
            if (this is CPlayerObject)
            {
                Instance.Get<EffectControl>().PlayEffect("EModel_Revive", this);
                if (mDynamicUnit != null)
                {
                    // A revived player collides only with a local role of another nation; a player
                    // of the same nation gets isCollider false.
                    mDynamicUnit.isCollider = !(ObjectManager.mRole.Nation == Nation);
                }
            }
            if (mDynamicUnit != null)
            {
                mDynamicUnit.Dead = false;
            }
            // mDead is 0 at this point, so DoAction lets the revive trigger through.
            DoAction(ActionName.AC_REVIVE);
            AddObjName();
        }

        // Passes true only when the object is alive and mCantBeAttack is 0 or less;
        // OnPropCantBeAttackChange performs the same recomputation.
        ObjectManager.AddOrRemoveObjForAttack(this, !this.Dead && this.CantBeAttack);
    }

    protected virtual void OnPropCampChange(string strPropName)
    {
        mDataObject.QueryPropInt("Camp", ref mCamp);

        // The camp panel refreshes only in the two camp battle modes, and only when the changed
        // object is the local role.
        if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle || GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
        {
            if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
            {
                if(this == ObjectManager.mRole)
                    UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.ShowCampInfo();
            }
        }

        if (mPlayerHeadPanel != null)
        {
            mPlayerHeadPanel.RefreshName(mstrIdent);
        }
    }

    protected virtual void OnPropNationPostChange(string strPropName)
    {
        // Starts at -1, and the result is cast to the enum without a range check.
        int NationPost = -1;
        mDataObject.QueryPropInt("NationPost", ref NationPost);

        this.mOfficial = (MessageDefine.ENationOfficialType)NationPost;
    }

    protected virtual void OnPropBuffDisplayIDChange(string strPropName)
    {
        // The local role is skipped; every other object refreshes its buff effect through
        // SetBuffID.
        if (!(this is CRoleObject))
        {
            SetBuffID();
        }
    }

    protected virtual void OnPropActivatedRideChange(string strPropName)
    {
        string mstrActivatedRide = string.Empty;
        // An empty ActivatedRide means no mount. LoadMount may still decline to assemble a mount
        // while the role is collecting or during qinggong.
        mDataObject.QueryPropString("ActivatedRide", ref mstrActivatedRide);

        if (mDynamicUnit != null)
            mDynamicUnit.isRideMount = !string.IsNullOrEmpty(mstrActivatedRide);

        LoadMount();
    }

    protected virtual void OnPropActivatedMarkChange(string strPropName)
    {
        mDataObject.QueryPropString("ActiveMarker", ref activeMarkID);
    }

    protected virtual void OnPropWeaponChange(string strPropName)
    {
        // Does nothing until a dynamic unit exists. Because the cache is also updated only inside
        // this check, a value received before the unit exists is applied on the first change after
        // it exists.
        if (null != mDynamicUnit)
        {
            string weaponId = string.Empty;
            mDataObject.QueryPropString("Weapon", ref weaponId);
            if (weaponId != weaponIdForFashion)
            {
                weaponIdForFashion = weaponId;
                ModelLoader.LoadFashion(mDynamicUnit.ins, this, mDataObject);
            }
        }
    }

    protected virtual void OnPropClothChange(string strPropName)
    {
        // Same caching rule as the weapon handler, using bodyIdForFashion.
        if (null != mDynamicUnit)
        {
            string clothId = string.Empty;
            mDataObject.QueryPropString("Cloth", ref clothId);
            if (clothId != bodyIdForFashion)
            {
                bodyIdForFashion = clothId;
                ModelLoader.LoadFashion(mDynamicUnit.ins, this, mDataObject);
            }
        }
    }

    protected virtual void OnPropTaskResourceChange(string strPropName)
    {
        // Keeps the previous value so the handler can tell a switch back from a transform resource
        // to none. Empty to empty does nothing, and a change between two non-empty values reloads
        // the model again.
        string res = mstrTaskResource;
        mDataObject.QueryPropString("TaskResource", ref mstrTaskResource);
        if (!string.IsNullOrEmpty(mstrTaskResource))
        {
            // Entering a transform: the current model is dropped, a change effect plays at the
            // current Position, and the model loads again from the new resource.
            DeleteObjModel();
            Instance.Get<EffectControl>().PlayPosEffect("EModel_ChangeRole", Position);
            if (null != mDynamicUnit)
            {
                ModelLoader.LoadModel(mDynamicUnit.ins, this, mDataObject);
            }
            // The role's frame events switch to this object before footsteps play.
            if (null != ObjectManager.mRole && null != ObjectManager.mRole.frameEvt)
            {
                ObjectManager.mRole.frameEvt.SetPlayObj(this);
                ObjectManager.mRole.PlayFootSound();
            }

            if (this is CRoleObject)
            { 
                // Passes false through ChangeSkillBtn to the main panel's skill buttons, then
                // continues the role's transform task.
                UIManager.CallPanelFunc<PlayerMainPanel>(ChangeSkillBtn, false);
                (this as CRoleObject).GoOnDoTransformResourceTask(mstrTaskResource);
            }
        }
        else if (res != string.Empty)
        {
            // Leaving a transform runs the same reload and re-enables the skill buttons.
            DeleteObjModel();
            Instance.Get<EffectControl>().PlayPosEffect("EModel_ChangeRole", Position);
            if (null != mDynamicUnit)
            {
                ModelLoader.LoadModel(mDynamicUnit.ins, this, mDataObject);
            }
            if (null != ObjectManager.mRole)
                ObjectManager.mRole.PlayFootSound();

            if (this is CRoleObject)
            { 
                UIManager.CallPanelFunc<PlayerMainPanel>(ChangeSkillBtn, true);
            }
        }
    }
    protected virtual void OnPropResourceChange(string strPropName)
    {
        // The role template keyed by the resource supplies job and sex; without a template, both
        // keep their earlier values.
        mDataObject.QueryPropString("Resource", ref mstrModel);

        if (TemplateManager.GetTemplateData<RoleInfoData>().HasTemplate(mstrModel))
        {
            RoleInfoTpl roleTemplate = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(mstrModel);
            job = roleTemplate.Job;
            sex = roleTemplate.Sex;
        }

        if (this is CNpcObject)
        {
            // A pet owned by the local role is registered as the role's partner.
            if (CNpcObject.bIsPetAndOfRole(this))
            {
                ObjectManager.mRole.SetMyPartner(this);
            }
            string script = string.Empty;
            mDataObject.QueryPropString("Script", ref script);
            if (script.Equals("PetNpc"))
            {
                CNpcObject cnpc = this as CNpcObject;
                if (null != mDynamicUnit && !string.IsNullOrEmpty(mstrModel))
                { 
                    // Prefixes the path each time, which works because QueryPropString above has
                    // just overwritten mstrModel with the raw value.
                    mstrModel = UtilTools.StringBuilder(ResourceDefine.RoleModelPath, mstrModel);
                    cnpc.mNpcInfo.Resource = mstrModel;
                    ModelLoader.AssembleBaseFBX(mDynamicUnit.ins, this, mDataObject);
                }
            }
            else if (script.Equals("TrapNpc") || script.Equals("BattleNpc") || script.Equals("PuppetNpc"))
            {
                CNpcObject cnpc = this as CNpcObject;
                // For trap, battle and puppet NPCs, an empty Resource falls back to the client
                // template found by mConfig.
                if (String.IsNullOrEmpty(mstrModel))
                {
                    NpcClientTpl npcClientTpl = TemplateManager.GetTemplateData<NpcTrapClientData>().GetTemplate(this.mConfig);
                    if (npcClientTpl != null)
                    {
                        mstrModel = npcClientTpl.Resource;
                    }
                }
                cnpc.mNpcInfo.Resource = mstrModel;
                if (null != mDynamicUnit)
                {
                    ModelLoader.AssembleBaseFBX(mDynamicUnit.ins, this, mDataObject);
                }
            }
        }

        if (null != mDynamicUnit)
        {
            // Fashion reloads on every resource change for all object kinds, after any NPC base
            // model assembly above.
            ModelLoader.LoadFashion(mDynamicUnit.ins, this, mDataObject);
        }
    }
    protected virtual void OnPropNationChange(string strPropName)
    {
        mDataObject.QueryPropInt("Nation", ref Nation);

        if (mPlayerHeadPanel != null)
        {
            // Nation changes both the name and the slider shown in the head panel.
            mPlayerHeadPanel.RefreshName(mstrIdent);
            mPlayerHeadPanel.RefreshSlider(mstrIdent);
        }
    }

    protected virtual void OnPropTypeChange(string strPropName)
    {
        int type = -1;
        mDataObject.QueryPropInt("Type", ref type);
        miType = (OBJECT_TYPES_ENUM)type;
        
        // Adds the object to the attackable list unconditionally; later Dead or CantBeAttack
        // changes recompute the membership.
        ObjectManager.AddOrRemoveObjForAttack(this, true);
    }

    protected virtual void OnPropHPChange(string strPropName)
    {
        // Only stores the value; this handler does not refresh any HP display.
        mDataObject.QueryPropInt64("HP", ref mHp);

    }

    protected virtual void OnPropMaxHPChange(string strPropName)
    {
        mDataObject.QueryPropInt64("MaxHP", ref mMaxHP);
    }

    protected virtual void OnPropMoveSpeedChange(string strPropName)
    {
        mDataObject.QueryPropFloat("MoveSpeed", ref mfMoveSpeed);

        // Applies the new speed only to a unit that is already moving while mMoveState is true;
        // otherwise the next Move call carries the speed.
        if (this.mDynamicUnit != null && this.mDynamicUnit.moving && this.mMoveState)
            this.mDynamicUnit.speed = this.mfMoveSpeed;
    }

    protected virtual void OnPropConfigChange(string strPropName)
    {
        mDataObject.QueryPropString("Config", ref mConfig);

    }

    protected virtual void OnPropCantAttackChange(string strPropName)
    {
        mDataObject.QueryPropInt("CantAttack", ref mCantAttack);

    }

    protected virtual void OnPropCantUseSkillChange(string strPropName)
    {
        mDataObject.QueryPropInt("CantUseSkill", ref mCantUseSkill);

        if (mCantUseSkill == 1)
        {
            BreakEffect();
        }
    }

    protected virtual void OnPropLevelChange(string strPropName)
    {
        int nLevel = 0;
        mDataObject.QueryPropInt("Level", ref nLevel);

        // Calls Upgrade only when the level rises. On the first sync mLevel is 0, so an object
        // that arrives at level 30 also triggers Upgrade once.
        if (nLevel > mLevel)
        {
            Upgrade();

            // After a rise, checks whether the role may continue and, if not, runs the DLC check
            // and update.
            if (!DLCManager.CanRoleContinueGame())
            {
                DLCManager.CheckAndUpdate();
            }
        }
        mLevel = nLevel;
    }

    protected virtual void OnPropCantBeAttackChange(string strPropName)
    {
        mDataObject.QueryPropInt("CantBeAttack", ref mCantBeAttack);

        ObjectManager.AddOrRemoveObjForAttack(this, !this.Dead && this.CantBeAttack);
    }

    public void OnPropPublicOfficeCurrentLevelChange(string strPropName)
    {
        mDataObject.QueryPropInt("PeerageLevel", ref mArmyRank);
    }

	protected virtual void OnPropGuildNameChange(string strPropName)
	{
        mDataObject.QueryPropWideStr("GuildName", ref mstrGuildName);
	}

	protected virtual void OnPropGuildPositionChange(string strPropName)
	{
        mDataObject.QueryPropInt("GuildPosition", ref miGuildPosition);
	}

    protected virtual void OnPropGVGGuildRankChange(string strPropName)
    {
        mDataObject.QueryPropInt("GVG_GuildRank", ref mGuildRank);
    }

    /// <summary>
    /// S—>C
    /// </summary>
    /// <param name="strPropName"></param>
    protected virtual void OnPropPKChange(string strPropName)
    {
        // Casts the raw integer to PKMode without a range check.
        int pk = 0;
        mDataObject.QueryPropInt("PK", ref pk);
        miPK = (PKMode)pk;
    }

    protected virtual void OnPropSilentChange(string strPropName)
    {
        mDataObject.QueryPropInt("Silent", ref miSilent);
    }


    protected virtual void OnPropScaleModeChange(string strPropName)
    {
        mDataObject.QueryPropInt("ScaleMode", ref scale);

        // For example, -5 becomes 0, 0 becomes 100 and 80 stays 80; the value is applied on the
        // next OnActive(true).
        if (scale < 0) scale = 0;
        else if (scale == 0) scale = 100;
    }

    protected virtual void OnPropGVGSkillEffectChange(string strPropName)
    {
        // Re-reads the effect number and creates, replaces or removes the effect to match it.
        CheckGVG_SkillEffect(true);
    }

    protected virtual void OnPropTeacherPupilTaskState(string strPropName)
    {
        int result = 0;
        mDataObject.QueryPropInt("MasterAprtcState", ref result);

        // Only the value 1 enables syncing; every other value disables it.
        bSyncTask = result == 1;
    }

    protected virtual void MeridianBAChange(string strPropName)
    {
        mDataObject.QueryPropInt("MeridianBA", ref MeridianPower);
    }

    protected virtual void OnPropMasterAprtcState(string strPropName)
    {
        mDataObject.QueryPropInt("MasterAprtc", ref MasterAprtc);
    }

    protected virtual void OnPropTitleTypeChange(string strPropName)
    {
        mDataObject.QueryPropInt("ShowTitle", ref mTitleType);
    }

    protected virtual void OnPropInvisible(string strPropName)
    {
        // Needs the model and its CharacterCombineCustom component; without them, the visibility
        // change is not shown.
        if (null == this.mFBX) return;

        CharacterCombineCustom person = this.mFBX.GetComponent<CharacterCombineCustom>();

        // 0 restores the normal material at full alpha, 1 switches to the fade material at alpha
        // 0.5, and 2 uses the fade material at alpha 0. Other values change nothing.
        int isVisible = 0;
        mDataObject.QueryPropInt("Invisible", ref isVisible);
        //0 普通显示模式 1半透显示 2 不显示
        if (isVisible == 1)
        {
            Material m = null;
            if (person != null)
            {
                m = person.ChangeToFadeMat(true);
            }
            if (m != null)
            {
                m.SetFloat("_Alpha", 0.5f);
            }
        }
        else if (isVisible == 0)
        {
            Material m = null;
            if (person != null)
            {
                m = person.ChangeToFadeMat(false);
            }
            if (m != null)
            {
                m.SetFloat("_Alpha", 1f);
            }
        }
        else if(isVisible == 2)
        {
            Material m = null;
            if (person != null)
            {
                m = person.ChangeToFadeMat(true);
            }
            if (m != null)
            {
                m.SetFloat("_Alpha", 0);
            }
        }
    }

    protected virtual void OnPropDailyGotExploitChange(string strPropName)
    {
        mDataObject.QueryPropInt("DailyGotExploit", ref dailyRank);
    }

    protected virtual void OnPropDailyWageIDChange(string strPropName)
    {
        mDataObject.QueryPropInt("DailyWageID", ref yesterdayRankLv);
    }

    protected virtual void OnPropTeamIDChange(string strPropName)
    {
        mDataObject.QueryPropInt("TeamID", ref teamID);
    }
    protected virtual void OnLinkNpc(string strPropName)
    {
        ObjectID objectID;
        objectID = new ObjectID();
        // An empty ID clears the escort. A known ID either mounts the vehicle now or waits for the
        // vehicle object or its model to appear. oriLinkNpc records the ID at the end so the next
        // call can compare.
        mDataObject.QueryPropObject("LinkNpc", ref objectID);

        if (!objectID.IsNull() && this is CRoleObject)
        {
            // An escorting role leaves follow mode.
            if (ObjectManager.mRole.mPlayerMainPanel != null)
            {
                ObjectManager.mRole.mPlayerMainPanel.SetFollowState(false);
            }
        }
        if (!objectID.IsNull() && !string.IsNullOrEmpty(objectID.ToString()))
        {
            // If the vehicle is not loaded yet, its ID is remembered and CheckEscortObj waits for
            // it to appear.
            ObjectManager.mObjects.TryGetValue(objectID.ToString(), out linkNPC);
            if (linkNPC == null)
            {
                id_escort = objectID;
                ride_escort_obj_delegate.AppendCalls(new UserDelegate.OnCallBack(CheckEscortObj));
            }
            else
            {
                object[] callargs = { objectID };
                // Ride_EscortFBX returns false when the vehicle's model is missing; the rider then
                // registers on the vehicle's callback list so the vehicle's OnAssembleReady
                // retries it.
                if (!Ride_EscortFBX(callargs))
                {
                    linkNPC.add_go_escort_callbacks(this, objectID);
                    ride_escort_delegate.AppendCalls(new UserDelegate.OnCallBack(CheckEscortFBX));
                }
            }
        }
        if (objectID.IsNull())
        {
            if (this is CRoleObject)
            {
                // Reverts the role's escort path finding only if it was escorting before this
                // call.
                if (!oriLinkNpc.IsNull())
                {
                    (this as CRoleObject).RevertEscortPathFinding();
                }
                PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (mainPanel != null)
                {
                    mainPanel.SetEscortSkillState(false, IsEscortLeader());
                    mainPanel.SetSkillBtnState(true);
                }

            }
            // Clearing the link drops the vehicle, dismounts and sets the auto-walk state to 0.
            linkNPC = null;
            id_escort = ObjectID.zero;
            DownMount();
            MessageHandler.OnLogicSetAutoWalkState(0);
        }
        oriLinkNpc = objectID;
    }
    protected virtual void OnGainBreakChange(string strPropName)
    {
        mDataObject.QueryPropInt("GaintVal", ref gaintVal);

        // Only the local role and other players play the break effect, each time the value reads
        // 0.
        if ((this is CRoleObject) || (this is CPlayerObject))
        {
            //判定0 会有变成多次判定
            if (gaintVal == 0)
            {
                Instance.Get<EffectControl>().PlayEffect("EBUff_Broken", this);
            }
        }


    }

    protected virtual void OnPropSoulWeaponChange(string strPropName)
    {
        PlaySoulWeaponEffect();
    }
    protected virtual void OnPropSoulClothChange(string strPropName)
    {
        PlaySoulClothEffect();
    }
    protected virtual void OnPropAppearanceChange(string strPropName)
    {
        // Replays both soul effects; each of them queries Appearance itself.
        int appearance = 0;
        mDataObject.QueryPropInt("Appearance", ref appearance);

        PlaySoulWeaponEffect();
        PlaySoulClothEffect();
    }


    protected virtual void OnPropInccRewardChange(string strPropName)
    {
        // Plays or removes the reward effects, deferring them until assembly when the model is
        // missing.
        CheckQCEffect();
    }

    protected virtual void OnMaxGaintValChanged(string strPropName)
    {
        mDataObject.QueryPropInt("MaxGaintVal", ref maxGaintVal);
    }
    private void MeridianLevelChanged(string strPropName)
    {
        mDataObject.QueryPropInt("MeridianLevel", ref meridianLevel);
    }

    public void OnPropChangeSkinChange(string strPropName)
    {
        int changeSkin = 0;
        mDataObject.QueryPropInt("ChangeSkin", ref changeSkin);
        
        // 0 reloads the model in place; 1 drops the current model, plays the transform effect and
        // reloads. Other values change nothing. Expects mDynamicUnit to be set, which holds during
        // RegistPropsChange because on_add_object creates it first.
        if (changeSkin == 0)
        {
            ModelLoader.LoadModel(mDynamicUnit.ins, this, mDataObject);
        }
        else if (changeSkin == 1)
        {
            this.DeleteObjModel();
            Instance.Get<PlayEffectContorl>().PlayEffect("bianshen", this, null, default(Vector3), null);
            ModelLoader.LoadModel(mDynamicUnit.ins, this, mDataObject);
        }
    }
    public bool bJumpFly
    {
        get
        {
            // Reads JumpSec live on each access; a positive value means the object is jumping.
            int iJumpSec = 0;
            mDataObject.QueryPropInt("JumpSec", ref iJumpSec);
            return iJumpSec > 0;
        }
    }

    public GameObject mFBX
    {
        get
        {
            return _mFBX;
        }
        // Every assignment, including null from DeleteModel, updates the unit's hasFBXIns flag and
        // calls the collider hook. A new model gets its root skinned renderer enabled and its soul
        // effects replayed; the effect methods return early when the model is null.
        set
        {
            _mFBX = value;
            if (mDynamicUnit != null)
            {
                mDynamicUnit.hasFBXIns = (_mFBX != null);
            }
            AddBoxCollider();
            if (_mFBX != null)
            {
                SkinnedMeshRenderer sm = _mFBX.GetComponent<SkinnedMeshRenderer>();
                if (sm != null && !sm.enabled) { sm.enabled = true; }
            }

            PlaySoulClothEffect();
            PlaySoulWeaponEffect();
        }
    }
    public AnimatorProxy ap
    {
        get
        {
            // Looks the proxy up again when none is cached or the cached one reports it is not
            // initialized. It adds the proxy to the model when the model has none, and with no
            // model it returns whatever is cached.
            if (_ap == null || (_ap != null && !_ap.bAnimatorInited()))
            {
                if (mFBX != null)
                {
                    _ap = mFBX.GetComponent<AnimatorProxy>();
                    if (_ap == null)
                    {
                        _ap = mFBX.AddComponent<AnimatorProxy>();
                    }
                }
            }
            return _ap;
        }
    }


    public Animator mAnimator
    {
        get
        {
            // Searches the model's children, including inactive ones. Returns null while the
            // animator exists but is not yet initialized, so callers treat null as "not ready".
            if (_Animator == null || _Animator.isInitialized == false)
            {
                if (mFBX != null)
                {
                    _Animator = mFBX.GetComponentInChildren<Animator>(true);
                }
            }

            if (_Animator != null && _Animator.isInitialized == false)
            {
                return null;
            }
            return _Animator;
        }
        set
        {
            _Animator = value;
        }
    }

    public ModelFrameEvent frameEvt
    {
        get
        {
            // Looked up from the model on first use after each reset; DeleteModel sets it back to
            // null.
            if (_frameEvt == null && mFBX != null)
            {
                _frameEvt = mFBX.GetComponent<ModelFrameEvent>();
            }
            return _frameEvt;
        }
        set
        {
            _frameEvt = value;
        }
    }

    public bool CantBeAttack
    {
        // True while mCantBeAttack is 0 or less; for example, 0 gives true and 1 gives false.
        get
        {
            return this.mCantBeAttack <= 0;
        }
    }
    // Return SkinnedMeshRenderer of chara
    public SkinnedMeshRenderer[] SkinnedMeshRenderers
    {
        get
        {
            // Fills the array on first access if a model exists; CombineFBXMesh refreshes it after
            // combining.
            if (skinnedMeshRenderers == null)
            {
                GetFBXSkinnedMeshRenderer();
            }
            return skinnedMeshRenderers;
        }
    }

    //手动控制断开手柄操作
    public bool JoyControl
    {
        get { return mJoyControl; }
        // Turning control off breaks the local role's auto move, or calls the StopMove hook for
        // other objects; turning it on has no further effect here.
        set
        {
            mJoyControl = value;

            if(!mJoyControl)
            {
                if(this is CRoleObject)
                {
                    if (ObjectManager.mRole != null)
                    {
                        CRoleObject role = ObjectManager.mRole;
                        if (role != null)
                        {
                            role.BreakAutoMove();
                        }
                    }
                }
                else
                {
                    StopMove();
                }
            }
        }
    }
    public void add_go_escort_callbacks(CGameObject gameobj, ObjectID id)
    {
        // Called by a rider on the escort vehicle so that the vehicle's OnAssembleReady can finish
        // the ride.
        go_escort_callbacks.Add(gameobj, id);
    }
    public void do_go_escort_callbacks()
    {
        // Runs each waiting rider's ride_escort_delegate with its escort ID, then clears the list,
        // so each registration runs at most once.
        for (int i = 0; i < go_escort_callbacks.Count; ++i)
        {
            CGameObject gobj = go_escort_callbacks.mList[i];
            ObjectID id = go_escort_callbacks[go_escort_callbacks.mList[i]];
            if (gobj != null)
            {
                gobj.ride_escort_delegate.ExecuteCalls(id);
            }
        }
        go_escort_callbacks.Clear();
    }

    public PlayEffectInfo PlayEffectInfo
    {
        get
        {
            return mPlayEffectInfo;
        }
        set
        {
            // Setting a value stamps the current real time; setting null resets the stamp to 0.
            mPlayEffectInfo = value;

            if (mPlayEffectInfo != null)
            {
                mSkillCurPlayTime = Time.realtimeSinceStartup;
            }
            else
            {
                mSkillCurPlayTime = 0f;
            }
        }
    }

    public virtual bool RandomAssemble
    {
        get
        {
            return randomAssemble;
        }
        set
        {
            // Rolls new values only when the flag actually changes. Unity's integer Random.Range
            // excludes the maximum, so job is 1 to 3, sex is 1 or 2 and vipLevel is 1 to 5.
            if (randomAssemble != value)
            {
                job = UnityEngine.Random.Range(1, 4);
                sex = UnityEngine.Random.Range(1, 3);
                vipLevel = UnityEngine.Random.Range(1, 6);
            }

            randomAssemble = value;
        }
    }

    public bool IsPlaySkill
    {
        get
        {
            // True only while the flag is set and less than PlayTime has passed since
            // PlayEffectInfo was set; with PlayTime 1.5 set at time 10, it is true at 11 and false
            // at 12. A null info or a PlayTime of 0 always yields false.
            if (mPlayEffectInfo == null || (mPlayEffectInfo != null && mPlayEffectInfo.PlayTime == 0f))
            {
                return false;
            }
            if (_bPlaySkill)
            {
                return (Time.realtimeSinceStartup - mSkillCurPlayTime) < mPlayEffectInfo.PlayTime;
            }
            else
            {
                return _bPlaySkill;
            }
        }
        set
        {
            // Setting true switches the animator to battle idle and run; setting false leaves the
            // animator as it is.
            _bPlaySkill = value;

            if (_bPlaySkill)
            {
                AnimatorStateChange(IdleType.BattleIdle, RunType.BattleRun);
            }
        }
    }

    /// <summary>
    /// 是否骑乘状态
    /// </summary>
    public bool isOnMount
    {
        // Reads ActivatedRide live; a missing mDataObject counts as not mounted.
        get
        {
            string strMount = string.Empty;
            if (mDataObject != null)
            {
                mDataObject.QueryPropString("ActivatedRide", ref strMount);
            }
            return !string.IsNullOrEmpty(strMount);
        }
    }


    public bool isOnEscort
    {
        get
        {
            // Reads the LinkNpc of ObjectManager.mRole, so the result concerns the local role
            // whichever object it is called on.
            ObjectID linkNpc = ObjectID.zero;
            ObjectManager.mRole.mDataObject.QueryPropObject("LinkNpc", ref linkNpc);
            if (!linkNpc.IsNull())
            {
                return true;
            }
            return false;
        }
    }

    //经脉强化等级
    public int GetEquipMagicLevel
    {
        get
        {
            // Sums over equipment slots 1 to 8 of the local role. Each enchant adds (iSoulClass -
            // 1) * 9 + iLevel; for example, class 2 at level 3 adds 12, and slots without a
            // template add nothing.
            int total = 0;
            
            for (int i = 1; i < 9; i ++)
            {
                string enchantingId = Instance.Get<RoleEquipmentInfo>().GetEnchantingIdByIndex(i);
                EnchantingInfo enchantingInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchantingId);
                if (enchantingInfo != null)
                {
                    total += (enchantingInfo.iSoulClass - 1) * 9 + enchantingInfo.iLevel;
                }
            }
            return total;
        }
    }

    /// <summary>
    /// Interrupts the current skill in the frame events and resets the flash effect under the
    /// visual.
    /// </summary>
    public void BreakEffect()
    {
        if (frameEvt != null)
            frameEvt.BreakCurrentSkill();

        if (mVisualTrans != null)
        {
            ObjectFlash objflash = mVisualTrans.GetComponentInChildren<ObjectFlash>();
            if (objflash != null)
            {
                objflash.ResetShineEff();
            }
        }
    }

    /// <summary>
    /// Grabs the head and hurt text panels, reads the start and destination from mDataObject, and
    /// creates the DynamicUnit at the start position. It then syncs all properties, installs the
    /// lifecycle listeners, and starts a move if the server destination is more than 0.5 away.
    /// Nothing is created when the main scene or mDataObject is missing.
    /// </summary>
    public virtual void on_add_object()
    {
        try
        {
            if(GameScene.mainScene != null && this.mDataObject != null)
            {
                UIManager.CallPanelFunc<PlayerHeadPanel>(delegate(PanelLogic panel, object[] obj) { mPlayerHeadPanel = panel as PlayerHeadPanel; });
                UIManager.CallPanelFunc<HurtTextPanel>(delegate(PanelLogic panel, object[] obj) { mHurtTextPanel = panel as HurtTextPanel; });

                float fstartPosX = 0f;
                float fstartPosY = 100f;
                float fstartPosZ = 0f;
                float fdestPoxX = 0f;
                float fdestPosY = 100f;
                float fdestPosZ = 0f;
                fstartPosX = mDataObject.GetPosiX();
                fstartPosZ = mDataObject.GetPosiZ();
                orient = mDataObject.GetOrient();
                fdestPoxX = mDataObject.GetDestX();
                fdestPosZ = mDataObject.GetDestZZ();

                // tmpVec3 is overwritten several times; only the final assignment, the full start
                // position, is used to create the unit.
                Vector3 tmpVec3 = Vector3.zero;
                tmpVec3.x = fstartPosX;
                tmpVec3.y = 0;
                tmpVec3.z = fstartPosZ;
                fstartPosY = mDataObject.GetPosiY();

                tmpVec3.x = fdestPoxX;
                tmpVec3.y = 0;
                tmpVec3.z = fdestPosZ;
                fdestPosY = mDataObject.GetDestY();

                // Same normalization as OnPropScaleModeChange, applied to whatever scale holds
                // before the properties are read.
                if (scale < 0) scale = 0;
                else if (scale == 0) scale = 100;

                tmpVec3.x = fstartPosX;
                tmpVec3.y = fstartPosY;
                tmpVec3.z = fstartPosZ;

                this.mDestPos = tmpVec3;

                try
                {
                    
                    if (GameSceneManager.scene != null)
                    {
                        
                            this.mDynamicUnit = GameSceneManager.scene.CreateDynamicUnit(this.mDestPos, mstrRes, 0.2f, 0);
                        
                        if (this.mDynamicUnit != null)
                        {
                            // Runs before the listeners are installed, so property handlers that
                            // create model or instance visuals find no instance yet and only
                            // update fields and the unit.
                            RegistPropsChange();
                            SetDynamicUnitType(this.mDynamicUnit);
                            // The local role turns faster (0.35) than other objects (0.1).
                            this.mDynamicUnit.lerpRotation = (this is CRoleObject) ? 0.35f : 0.1f;
                            this.miCreateID = this.mDynamicUnit.createID;
                            // These listeners drive the visual lifecycle: instance creation,
                            // destruction, activation and model creation and destruction.
                            this.mDynamicUnit.createInsListener = this.OnCreateIns;
                            this.mDynamicUnit.destroyInsListener = this.OnDestroyIns;
                            this.mDynamicUnit.activeListener = this.OnActive;
                            this.mDynamicUnit.createFbxListene = this.OnCreateFBX;
                            this.mDynamicUnit.destroyFbxListene = this.OnDestroyFBX;
                            this.mDynamicUnit.RotaionY(this.orient, false);
                            InitYMoveControl();

                            // For example, start (10, 10) and destination (10.3, 10.4) are exactly
                            // 0.5 apart, so no initial move starts.
                            if (!MathUtils.Distance2DLessEqual(fstartPosX, fstartPosZ, fdestPoxX, fdestPosZ, 0.5f))
                            {
                                float moveSpeed = mDataObject.GetMoveSpeed();
                                tmpVec3.x = fdestPoxX;
                                tmpVec3.y = fdestPosY;
                                tmpVec3.z = fdestPosZ;
                                this.mDynamicUnit.Move(tmpVec3, moveSpeed, true, true);
                            }
                        }
                    }
                    else
                    {
                        LogSystem.LogWarning("GameSceneManager.scene is null!");
                    }
                }
                catch (Exception ex)
                {
                    LogSystem.LogError("GameSceneManager.scene error", ex.ToString());
                }
            }
        }
        catch (Exception ex)
        {
            LogSystem.LogError("CGameObject -> on_add_object ", ex.ToString());
        }
    }

    public void GetFBXSkinnedMeshRenderer()
    {
        if (mFBX != null)
        {
            // Includes inactive children.
            skinnedMeshRenderers = mFBX.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        }
    }


    public void SetDynamicUnitType(GameObjectUnit unit)
    {
        if (unit == null)
            return;

        // Defaults to Other. A player becomes Player unless IsEscortLeaderForRole holds for it.
        // Battle, custom and puppet NPCs become LowPlayer, and a pet becomes Partner; the pet
        // check runs last, so it wins over the others.
        unit.dynamicUnitType = DynamicUnitType.Other;

        int type = 0;
        mDataObject.QueryPropInt("Type", ref type);
        if (type == (int)ObjectTypes.OBJECT_TYPE_PLAYER)
        {
            unit.dynamicUnitType = DynamicUnitType.Player;
            if (CPlayerObject.IsEscortLeaderForRole(this))
            {
                unit.dynamicUnitType = DynamicUnitType.Other;
            }
        }

        if (type == (int)ObjectTypes.OBJECT_TYPE_NPC)
        {
            if (CNpcObject.bBattleNpc(this) || CNpcObject.bCustomNpc(this) || CNpcObject.bPuppetNpc(this))
                unit.dynamicUnitType = DynamicUnitType.LowPlayer;
            if (CNpcObject.bObjIsPet(this))
                unit.dynamicUnitType = DynamicUnitType.Partner;
        }
    }

    public void SetAttackMove(bool move)
    {
        if (frameEvt != null)
        {
            frameEvt.bAttackMove = move;
        }
    }
    /// <summary>
    /// 显示隐藏对象
    /// </summary>
    public void SetActive(bool flag)
    {
        // Toggles the whole instance object, model and attached effects included.
        if (mVisualTrans != null)
        {
            mVisualTrans.gameObject.SetActive(flag);
        }
    }
    /// <summary>
    /// 等待FBX加载完成再加载特效
    /// </summary>
    public void SetTaskGuideEffect()
    {
        // Returns if the effect already exists. Without a model, it only sets bLoadTaskGuideEffect
        // so that OnActive(true) retries later.
        if (null != taskGuideObject)
        {
            return;
        }

        if (mFBX == null)
        {
            bLoadTaskGuideEffect = true;
            return;
        }

        ResourceManagerEx.LoadRes("Prefabs/Effect/NPC/E6000601_03", delegate(object[] args)
        {
            GameObject go = args[0] as GameObject;
            if (null != go)
            {
                // The model can be gone by the time the asset loads, so it is checked again before
                // instantiating.
                if (mFBX == null)
                {
                    return;
                }

                taskGuideObject = CacheObjects.Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
                if (null != taskGuideObject)
                {
                    // Parented to the model at its origin without keeping world position.
                    taskGuideObject.transform.SetParent(mFBX.transform, false);
                    taskGuideObject.transform.localPosition = Vector3.zero;
                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_PREFAB);
    }

    protected virtual void OnActive(bool flag)
    {
        try
        {
            // On activation, a dead object snaps to the end of its die clip (normalized time 0.95,
            // no blend) instead of replaying it; a living one restores its move state.
            if (flag)
            {
                if (mFBX != null)
                {
                    if (Dead)
                    {
                        if (mAnimator != null)
                        {
                            mAnimator.CrossFade(ActionName.AC_DIE, 0f, 0, 0.95f);
                        }
                    }
                    else if (mDynamicUnit != null)
                    {
                        MoveState(mDynamicUnit.moving);
                    }
                    else
                    {
                        LogSystem.LogWarning("MoveState mDynamicUnit is null");
                    }

                    SyncQinggongAnim();
                }

                // Buff effects are refreshed for all objects except the local role, and a deferred
                // task guide effect loads now.
                if (!(this is CRoleObject))
                {
                    SetBuffID();
                }

                if (bLoadTaskGuideEffect == true && taskGuideObject == null)
                {
                    SetTaskGuideEffect();
                }

            }
            else
            {
                // On deactivation, timed model effects are destroyed.
                DeleteModelEffect();
            }
            if (null != mVisualTrans)
            {
                // The ScaleBuffEffect component found in OnCreateIns is destroyed before the scale
                // is applied.
                if (null != scale_buff_effect_)
                {
                    GameObject.Destroy(scale_buff_effect_);
                }
                if (flag)
                {
                    // Active objects use the percent scale, for example 80 gives 0.8; inactive
                    // ones reset to 1.
                    mVisualTrans.localScale = Vector3.one * (scale / 100f);
                }
                else
                {
                    mVisualTrans.localScale = Vector3.one;
                }
            }
            CheckGVG_SkillEffect(flag);
            
        }
        catch (Exception ex)
        {
            LogSystem.LogError("create fun error!!", ex.ToString());
        }
    }

    void OnCreateIns()
    {
        // Records the instance transform, registers it with ObjectManager, and sets up shadow,
        // state, head point and name.
        if (mDynamicUnit != null && mDynamicUnit.ins != null)
        {
            mVisualTrans = mDynamicUnit.ins.transform;
            ObjectManager.AddObject(mVisualTrans, this);
            mDynamicUnit.UpdateShadow();
            CreateState(true);
            InitHeadPointObj();
            AddObjName();
            scale_buff_effect_ = mVisualTrans.GetComponent<ScaleBuffEffect>();
        }
    }

    protected void OnDestroyIns()
    {
        try
        {
            // Listeners are detached first so the unit cannot call back into this object during or
            // after the teardown.
            if (mDynamicUnit != null)
            {
                mDynamicUnit.activeListener = null;
                mDynamicUnit.createInsListener = null;
                mDynamicUnit.destroyInsListener = null;
                mDynamicUnit.createFbxListene = null;
                mDynamicUnit.destroyFbxListene = null;
                mDynamicUnit.moveListener = null;
            }

            if (mPlayerHeadPanel != null)
            {
                mPlayerHeadPanel.RemoveInfo(mstrIdent);
            }
            // Removes the tracked buff effect and all other effects owned by this object.
            if (!string.IsNullOrEmpty(mCurBuffDisplayID))
            {
                EffectControl.RemoveEffectGo(this, mCurBuffDisplayID, true);
            }
            //特效设备单例
            if (Instance.Get<EffectControl>() != null)
            {
                Instance.Get<EffectControl>().DestroyObjectEffect(this);
            }
            CreateState(false);

            if (CNpcObject.bConvoyNpc(this))
            {
                if (((CNpcObject)this).convoyProsoner != null)
                {
                    DestroyUtils.GameDestory(((CNpcObject)this).convoyProsoner, false);
                    ((CNpcObject)this).convoyProsoner = null;
                }
            }
            // Runs before mDynamicUnit is cleared, because OnDestroyFBX needs the unit's instance.
            OnDestroyFBX();
            ObjectManager.mRole.RemoveCGameObj(this);
            DestroyUtils.GameDestory(this.taskGuideObject, false);
            this.taskGuideObject = null;

            this.mVisualTrans = null;
            this.mDataObject = null;
            this.mPlayEffectInfo = null;
            // mPlayEffectInfo is already null, and the setter only touches the animator for true,
            // so this resets the flag alone.
            this.IsPlaySkill = false;
            this.bHitRecover = false;
            this.mDynamicUnit = null;
            this.linkParent = null;
            this.randomAssemble = false;
        }
        catch (Exception ex)
        {
            LogSystem.LogError("OnDestroyIns", ex.ToString());
        }
    }

    protected void OnCreateFBX()
    {
        // Skips loading when a model already exists or there is no instance yet.
        if (this.mFBX != null || this.mDynamicUnit == null || this.mDynamicUnit.ins == null)
            return;

        //KingBattle Worship
        if (CNpcObject.bWorshipNpc(this) || CNpcObject.bTaskNpc(this))
            return;

        // When BelongTosPlayer is false, the model loads without limit. Otherwise
        // ObjectManager.AddPlayerNum decides whether another player model may load, and
        // OnDestroyFBX calls DecPlayerNum to release the slot.
        bool isOwner = !this.mDynamicUnit.BelongTosPlayer();
        if (isOwner)
        {
            ModelLoader.LoadModel(this.mDynamicUnit.ins, this, mDataObject);
        }
        else
        {
            if (!ObjectManager.AddPlayerNum(this))
                return;
            ModelLoader.LoadModel(this.mDynamicUnit.ins, this, mDataObject);
        }
        SyncQinggongAnim();
    }

    protected void OnDestroyFBX()
    {
        // Only an object that has a model and an instance releases anything.
        if (this.mFBX == null || this.mDynamicUnit == null || this.mDynamicUnit.ins == null)
            return;

        bool isOwner = !this.mDynamicUnit.BelongTosPlayer();
        if (isOwner)
        {
            this.DeleteModel();
        }
        else
        {
            ObjectManager.DecPlayerNum(this);
            this.DeleteModel();
        }
    }
    private void DeleteModelEffect()
    {
        //删除销毁光环
        if (mFBX != null)
        {
            // Destroys every DestroyForTime effect under the model, the halo effects included.
            DestroyForTime[] dft = mFBX.GetComponentsInChildren<DestroyForTime>();
            if (dft.Length > 0)
            {
                for (int j = 0; j < dft.Length; j++)
                {
                    dft[j].DestroyEffect();
                }
            }
        }
    }

    private void DeleteModel()
    {
        // Tears down in order: arrow and effects, then riders parked on a horse van, then the mesh
        // combine, then the objects themselves, then every cached reference.
        DestroyRoleArrow();
        DeleteModelEffect();
        if (mFBX != null && mMountBehaviour != null)
        {
            HorseVanBehavior hvb = mMountBehaviour as HorseVanBehavior;
            if (hvb != null && hvb.mCacheFbxs != null)
            {
                for (int i = 0; i < hvb.mCacheFbxs.Count; i++)
                {
                    if (hvb.mCacheFbxs[i] != null && hvb.mCacheFbxs[i].mFBX != null)
                    {
                        // Before the van's model goes, each cached rider's model is reattached to
                        // its own visual transform so it is not destroyed along with the van.
                        hvb.mCacheFbxs[i].mFBX.transform.AttachTo(hvb.mCacheFbxs[i].mVisualTrans, true);
                    }
                }
                hvb.mCacheFbxs.Clear();
            }
        }

        if (mFBX != null && char_combine_custom != null)
        {
            char_combine_custom.DeleteCombine(true);
        }
        // The model, marker and mount objects are destroyed only when the unit is marked
        // needCached; otherwise the references below are just dropped. A MarkFollow on the marker
        // is reset first.
        if (mDynamicUnit != null && mDynamicUnit.needCached)
        {
            if (moMark != null)
            {
                MarkFollow mf = moMark.GetComponent<MarkFollow>();
                if (mf != null)
                {
                    mf.Reset(null);
                }
            }
            DestroyUtils.GameDestory(mFBX, true);
            DestroyUtils.GameDestory(moMark, true);
            DestroyUtils.GameDestory(mMount, true);
        }

        if (frameEvt != null)
        {
            frameEvt.DestroyRefObj();
        }
        frameEvt = null;
        // Goes through the mFBX setter, so hasFBXIns becomes false.
        mFBX = null;
        mstrAssembleModel = string.Empty;
        mstrAssembleMark = string.Empty;
        mstrAssembleMountSkin = string.Empty;
        mMount = null;
        moMark = null;
        mHurtTrans = null;
        headpoint = null;
        mAnimator = null;
    }

    protected virtual void CreateState(bool flag)
    {
    }

    protected virtual void AddBoxCollider()
    {
    }

    public virtual void AnimatorStateChange(IdleType idleT, RunType runT)
    {
        // When the animator is not ready, it returns before storing idleT and runT, so those keep
        // their old values.
        if (mAnimator == null)
            return;


        this.idleT = idleT;
        this.runT = runT;

        ap.PlayAnim(ActionName.AC_RunT, AnimatorControllerParameterType.Int, (int)runT);
        ap.PlayAnim(ActionName.AC_IdleT, AnimatorControllerParameterType.Int, (int)idleT);
    }

    protected virtual void MoveState(bool flag)
    {
        // The flag is stored even for a dead object, so OnPropMoveSpeedChange still reads it.
        mMoveState = flag;

        if (this.mDead == 1)
            return;

        // The animator follows the move state unless a skill is playing; NPCs follow it even
        // during skills.
        if (!IsPlaySkill || this is CNpcObject)
        {

            if (ap != null)
            {
                ap.PlayAnim(ActionName.AC_MoveState, AnimatorControllerParameterType.Bool, mMoveState);
            }

            for (int i = 0; i < linkChilds.Count; ++i)
            {
                CGameObject linkChild = linkChilds[i];
                // Linked children mirror the move state only while this object has an escort link,
                // using their cached animator directly.
                if (!oriLinkNpc.IsNull() && linkChild._Animator != null)
                {
                    linkChild._Animator.SetBool(ActionName.AC_MoveState, mMoveState);
                }
            }
        }
    }

    /// <summary>
    /// 配置坐骑
    /// </summary>
    public void LoadMount(bool immediately = false)
    {
        // Counts reasons to block mounting: the local role collecting while the main panel exists,
        // and qinggong in progress. The mount is assembled only when there are none.
        int msg = 0;
        if (this is CRoleObject)
        {
            PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (mainPanel != null)
            {
                if (mstrCurActionName == ActionName.COLLECTION)//采集中
                {
                    msg = msg + 1;
                }
            }
        }
        
        if (mDynamicUnit != null && mDynamicUnit.yMoveControl != null)
        {
            if (mDynamicUnit.yMoveControl.CheckQingGonging())//轻功
            {
                msg = msg + 1;
            }
        }
        if (msg == 0 && mDynamicUnit != null)
        {
            ModelLoader.AssembleMount(mDynamicUnit.ins, this, mDataObject, immediately);
        }
    }

    /// <summary>
    /// 上坐骑
    /// </summary>
    public virtual void OnMount(bool immediately = false)
    {
        // Fetches the MountBehaviour from the mount object if none is set yet, then starts
        // mounting.
        if (null == mMountBehaviour && null != mMount)
        {
            mMountBehaviour = mMount.GetComponent<MountBehaviour>();
        }
        if (null != mMountBehaviour)
        {
            mMountBehaviour.UpMountStart(this, immediately);
        }
    }

    /// <summary>
    /// 解除坐骑绑定
    /// </summary>
    public void SetTempMountState(bool isUp)
    {
        // Acts only while ActivatedRide is set.
        if (isOnMount)
        {
            // Remounting, when not collecting, reassembles the mount only if FightState reads 0.
            // The temporary-dismount flag is cleared even if nothing was loaded.
            if (isUp && mstrCurActionName != ActionName.COLLECTION)
            {
                if (mDynamicUnit != null && mDynamicUnit.ins != null)
                {
                    int fightState = 0;
                    mDataObject.QueryPropInt("FightState", ref fightState);
                    if (fightState == 0)
                    {
                        LoadMount();
                    }
                }
                else
                {
                    LogSystem.LogWarning("Assemble mDynamicUnit is null");
                }
                isTempDownMountState = false;
            }
            else if (isUp == false || (isUp == true && mstrCurActionName == ActionName.COLLECTION))
            {
                // A dismount request, or a mount request during collection, dismounts only if a
                // mount skin is assembled and then marks the dismount as temporary.
                if (!string.IsNullOrEmpty(mstrAssembleMountSkin))
                {
                    DownMount();
                    isTempDownMountState = true;
                }
                
            }
        }
    }

    /// <summary>
    /// 下坐骑
    /// </summary>
    public virtual void DownMount(bool immediately = false)
    {
        // Clears the behaviour after dismounting, so the next call does nothing until a new mount
        // behaviour is set.
        if (null != mMountBehaviour)
        {
            mMountBehaviour.DownMount(this, immediately);
            mMountBehaviour = null;
        }
    }

    public virtual void StopAudio()
    {
        if (null == mVisualTrans)
            return;

        Instance.Get<SoundControl>().RemoveAudio(mVisualTrans.gameObject);
    }

    protected virtual void BornAction()
    {
    }

    

    /// <summary>
    /// 获取fbx模型头顶与位置挂点并记录与本体连线
    /// </summary>
    public void SetRoleNameHeight(GameObject fbx)
    {
        // Records the original local positions of the HeadPoint and MarkNode children;
        // ResetHeadPoint uses them as its baselines.
        if (fbx != null)
        {
            mHurtTrans = fbx.transform.FindChild("HeadPoint");
            if (mHurtTrans != null)
            {
                mvHeadRolePos = mHurtTrans.localPosition;//得到一开始从骨骼上拖上去的大约位置
            }

            mMarkNodeTrans = fbx.transform.FindChild("MarkNode");
            if (mMarkNodeTrans != null)
            {
                mvMarkNodePos = mMarkNodeTrans.localPosition;
            }
        }
    }
    /// <summary>
    /// 修改移动端头顶问题（骑乘）特殊加种成型：骑乘为true修改位置
    /// </summary>
    /// <param name="bMount"></param>
    public void ResetHeadPoint(bool bMount = false)
    {
        // The mount offset applies when there is a mount object, a mount skin or an escort
        // vehicle; otherwise it is 0.
        if (mMount != null || mMountSkinVo != null || linkNPC != null)
        { 
            mfOnMountY = OnMountHeight;
        }
        else
        {
            mfOnMountY = 0f;
        }

        if (mHurtTrans != null)
        {
                mvHeadHorsePos = mvHeadRolePos;
                // For example, a baseline head y of 2.2 with the 1.8 offset becomes 0.4 when
                // bMount is true; with bMount false, the baseline is restored.
                mvHeadHorsePos.y = mvHeadHorsePos.y - mfOnMountY;

                if (bMount)
                {
                    mHurtTrans.localPosition = mvHeadHorsePos;
                }
                else
                {
                    mHurtTrans.localPosition = mvHeadRolePos;
                }
        }

        if (mMarkNodeTrans != null)
        {
            mvMarkNodeHorsePos = mvMarkNodePos;
            mvMarkNodeHorsePos.y = mvMarkNodeHorsePos.y - mfOnMountY;

            if (bMount)
            {
                mMarkNodeTrans.localPosition = mvMarkNodeHorsePos;
            }
            else
            {
                mMarkNodeTrans.localPosition = mvMarkNodePos;
            }
        }
    }

    /// <summary>
    /// 装配完成
    /// </summary>
    public virtual void OnAssembleReady()
    {
        // Runs once the model is assembled: registers with the local role, restores movement and
        // facing, rechecks death, sets up the head point, then runs the callbacks that were
        // waiting for this model.
        ObjectManager.mRole.AddCGameObj(this);
        if (mDynamicUnit != null)
        {
            MoveState(mDynamicUnit.moving);
            if (mDynamicUnit.moving && mDynamicUnit.target != Vector3.zero)
                mDynamicUnit.LookAt(mDynamicUnit.target);
        }
        else
        {
            LogSystem.LogWarning("OnAssembleReady mDynamicUnit is null");
        }

        if (mDataObject != null)
        {
            // Dead is re-read because the object may have died while its model was loading.
            mDataObject.QueryPropInt("Dead", ref mDead);
        }

        if (Dead)
        {
            if (mDynamicUnit != null)
                mDynamicUnit.Stop();
            else
            {
                LogSystem.LogWarning("mDynamicUnit SetCollision is null");
            }
        }

        InitHeadPointObj();
        BornAction();
        if (linkParent != null)
        {
            // Link callbacks are scheduled one frame ahead, both for a parent still completing
            // BLinkTo (types 1 and 3) and for this object itself.
            if (linkParent.linkType == 1 || linkParent.linkType == 3)
            {
                AsyncTrigger.CreateFrameTrigger(1, linkParent.OnCreateCallback);
            }
        }
        if (linkType == 1 || linkType == 3)
        {
            AsyncTrigger.CreateFrameTrigger(1, OnCreateCallback);
        }
        AsyncTrigger.CreateFrameTrigger(1, OnOtherLinkCallback);
        //执行回调
        do_go_escort_callbacks();
        play_fx_delegate.ExecuteCalls();
        // Only play_qc_effect is removed after running; other deferred calls stay queued.
        play_fx_delegate.RemoveCalls(play_qc_effect);
    }

    public void OnOtherLinkCallback(params object[] args)
    {
        if (otherlinkdelegate != null)
        {
            // Hands this object to each waiting child callback.
            otherlinkdelegate.ExecuteCalls(this);
        }
    }

    /// <summary>
    /// 贴地表对象增加移动判定组件
    /// </summary>
    private void InitMoveOnGrass()
    {
        // Adds MoveOnGrass to the model's Bip001 bone if it is present.
        if (mFBX != null)
        {
            GameObject bip001 = mFBX.FindChild("Bip001");
            if (bip001 != null)
            {
                bip001.GetOrAddComponent<MoveOnGrass>();
            }
        }
    }

    private void InitHeadPointObj()
    {
        // Worship and task NPCs take their head point from the models kept by
        // SpecialCullingManager, keyed by ident and by config; every other object uses its own
        // model.
        if (CNpcObject.bWorshipNpc(this))
        {
            GameObject obj;
            if (SpecialCullingManager.woshipNpcModelDic.TryGetValue(mstrIdent, out obj))
            {
                headpoint = obj.FindChild("HeadPoint");
            }
        }
        else if (CNpcObject.bTaskNpc(this))
        {
            GameObjectUnit obj;
            if (SpecialCullingManager.taskNpcDic.TryGetValue(mConfig, out obj))
            {
                if (obj != null && obj.ins != null)
                {
                    headpoint = obj.ins.FindChild("HeadPoint");
                }
            }
        }
        else
        {
            if (mFBX != null)
            {
                headpoint = mFBX.FindChild("HeadPoint");
            }
        }
        ResetHeadPoint(false);
    }


    /// <summary>
    /// 模型Combine  换装完成之后
    /// </summary>
    public void CombineFBXMesh()
    {
        // Only players and battle, puppet, prisoner or custom NPCs are combined. The local role
        // combines as MainRole, everything else as Other.
        if (mFBX != null)
        {
            CharacterCombineCustom.RoleTypeForCombine roleTp = CharacterCombineCustom.RoleTypeForCombine.MainRole;
            bool combine = false;
            if (miType == OBJECT_TYPES_ENUM.TYPE_PLAYER)
            {
                combine = true;
                if (this is CPlayerObject)
                {
                    roleTp = CharacterCombineCustom.RoleTypeForCombine.Other;
                }
                else if (this is CRoleObject)
                {
                    roleTp = CharacterCombineCustom.RoleTypeForCombine.MainRole;
                }
            }
            else if (miType == OBJECT_TYPES_ENUM.TYPE_NPC)
            {
                if (CNpcObject.bBattleNpc(this) || CNpcObject.bPuppetNpc(this) || CNpcObject.bPrisonerNpc(this) || CNpcObject.bCustomNpc(this))
                {
                    combine = true;
                    roleTp = CharacterCombineCustom.RoleTypeForCombine.Other;
                }
            }
            if (combine)
            {
                char_combine_custom = mFBX.GetComponent<CharacterCombineCustom>();
                if (char_combine_custom == null)
                {
                    // Without a CharacterCombineCustom component, it returns before
                    // InitMoveOnGrass runs.
                    return;
                }
                char_combine_custom.Combine(roleTp, () =>
                {
                    // After combining: the role's callback runs, the shadow updates and the
                    // renderer list is refreshed, since combining changes the renderers.
                    if ((this is CRoleObject) && (meshCombineCallBack != null))
                    {
                        meshCombineCallBack();
                    }
                    if (mDynamicUnit != null)
                    {
                        mDynamicUnit.UpdateShadow();
                    }
                    if (mFBX != null)
                    {
                        skinnedMeshRenderers = mFBX.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                    }
                    // Worship NPCs are drawn as statues: the first renderer's material gets a
                    // statue shader and the body, hair and weapon textures from the combine
                    // materials.
                    if ((this is CNpcObject) && ((CNpcObject)this).mNpcInfo.Script.Equals("WorshipNpc") && skinnedMeshRenderers.Length > 0)
                    {
                        Material mat = skinnedMeshRenderers[0].materials[0];
                        mat.shader = Shader.Find("Custom/CharacterStatueCombine");
                        mat.SetTexture("_MainTex", char_combine_custom.bodyMat.mainTexture);
                        mat.SetTexture("_MainTex1", char_combine_custom.hairMat.mainTexture);
                        mat.SetTexture("_MainTex2", char_combine_custom.weaponMat.mainTexture);

                        mat.SetColor("_Color", new Color(1f, 0.63f, 0.16f, 1f));
                        mat.SetFloat("_Metallic", 0.381f);
                        mat.SetFloat("_Glossiness", 0.619f);
                        mat.SetFloat("_EnvTexMul", 0.8f);
                        mat.SetFloat("_MainTexMul", 1.66f);
                    }

                } );
            }
            InitMoveOnGrass();
        }
    }



    public bool CanAttack
    {
        get
        {
            // Only the value 0 allows attacking.
            return (mCantAttack == 0);
        }
    }
    public bool CanUseSkill
    {
        get
        {
            // A cached 1 is re-read from the server before answering, so a stale block clears
            // itself; a cached 0 is trusted.
            if (mCantUseSkill == 1)
            {
                mDataObject.QueryPropInt("CantUseSkill", ref mCantUseSkill);
            }
            return (mCantUseSkill == 0 && bHitRecover == false);
        }
    }

    public bool CanMove
    {
        get
        {
            // Hit recovery blocks movement just as CantMove does.
            return (mCantMove == 0 && bHitRecover == false);
        }
    }

    public bool Dead
    {
        get
        {
            // Only the value 1 counts as dead.
            return (mDead == 1);
        }
    }

    protected virtual void AddObjName()
    {
        ShowObjName();
    }

    public void ShowObjName()
    {
        // Shows the name only for a living object that has a visual and a head panel.
        if (mVisualTrans != null && !Dead && mPlayerHeadPanel != null)
        {
            mPlayerHeadPanel.AddInfo(this);
        }
    }

    public void ShowObjHP()
    {
        if (mVisualTrans != null && mPlayerHeadPanel != null)
        {
            mPlayerHeadPanel.ShowHP(this);
        }
    }

    /// <summary>
    /// 特效脚本匹配Buff。分为阻挡、移动、状态
    /// </summary>
    private void SetBuffID()
    {
        string strBuffDisplayID = string.Empty;
        // Does nothing when the property cannot be read.
        if (mDataObject != null && mDataObject.QueryPropString("BuffDisplayID", ref strBuffDisplayID))
        {
            // Damage-over-time buffs play their effect on each call without being tracked.
            if (TemplateManager.GetTemplateData<BufferClientData>().IsBuffDecHP(strBuffDisplayID))
            {
                Instance.Get<EffectControl>().PlayEffect(strBuffDisplayID, this);
            }
            else
            {
                // Other buffs replay only on a change: the old effect and its companion are
                // removed and the new ID is recorded.
                if (strBuffDisplayID != mCurBuffDisplayID)
                {
                    if (!string.IsNullOrEmpty(mCurBuffDisplayID))
                    {
                        EffectControl.RemoveEffectGo(this, mCurBuffDisplayID, true);

                    }

                    if (!string.IsNullOrEmpty(mCurTempBuffDisplayID))
                    {
                        EffectControl.RemoveEffectGo(this, mCurTempBuffDisplayID, true);
                        mCurTempBuffDisplayID = string.Empty;
                    }

                    mCurBuffDisplayID = strBuffDisplayID;
                    // This buff records a companion ID that the next change removes; the companion
                    // is not played here.
                    if (strBuffDisplayID.Equals("EBuff_Buff01_1"))
                    {
                        mCurTempBuffDisplayID = "EBuff_Buff01_2";
                    }

                    Instance.Get<EffectControl>().PlayEffect(mCurBuffDisplayID, this, -1, 1f, 0f, (GameObject obj) => 
                    {
                        // Inside the load callback, Buff_Move_005 is hidden while the idle
                        // animation tag is playing. The lambda reads mCurBuffDisplayID at callback
                        // time, not at the time of the call.
                        if (mCurBuffDisplayID == "Buff_Move_005")
                        {
                            if (ap.IsPlayingAnimTag("IdleTag"))
                            {
                                obj.SetActive(false);
                            }
                            else
                            {
                                obj.SetActive(true);
                            }
                        }
                    });
                }
            }
        }
    }


    /// <summary>
    /// A lighter teardown than DeleteModel: it leaves the arrow, effects, frame events, head point
    /// and animator as they are.
    /// </summary>
    protected void DeleteObjModel()
    {
        if (mFBX != null && char_combine_custom != null)
        {
            char_combine_custom.DeleteCombine(true);
        }

        if (mDynamicUnit != null && mDynamicUnit.needCached)
        {
            DestroyUtils.GameDestory(mFBX, true);
            DestroyUtils.GameDestory(moMark, true);
            DestroyUtils.GameDestory(mMount, true);
        }

        mFBX = null;
        mMount = null;
        moMark = null;
        mstrAssembleModel = string.Empty;
        mstrAssembleMark = string.Empty;
        mstrAssembleMountSkin = string.Empty;
    }

    protected virtual void Upgrade()
    {
    }

    public virtual void OnRemoveObjectBefore(bool bImmediatelyDelete = false)
    {
        // Clears effects, name, links, mount and GVG effect first, then removes the unit.
        ClearSoulEffect();
        RemoveName();
        RemoveLink();
        DownMount(true);
        mbCanAssemble = false;
        RemoveGVG_SkillEffectObject();
        try
        {
            if (mDynamicUnit != null && GameSceneManager.scene != null)
            {
                if (mDynamicUnit.visible)
                {
                    CNpcObject npc = CNpcObject.CObjAsCNpc(this);

                    if (npc != null)
                    {
                        // A visible monster, object or elite NPC resets its flash. A battle NPC is
                        // removed at once; other such NPCs stop and go through the death path with
                        // a fade-out. Both cases return early.
                        if (npc.mNpcInfo.NpcType == (int)NpcTypes.Monster || npc.mNpcInfo.NpcType == (int)NpcTypes.Object ||
                            npc.mNpcInfo.NpcType == (int)NpcTypes.EliteMonster)
                        {
                            if (npc.mVisualTrans != null)
                            {
                                ObjectFlash objflash = npc.mVisualTrans.GetComponentInChildren<ObjectFlash>();
                                if (objflash != null)
                                {
                                    objflash.ResetShineEff();
                                }
                            }

                            if (CNpcObject.bBattleNpc(npc))
                            {
                                GameSceneManager.scene.RemoveDynamicUnit(mDynamicUnit, true, bImmediatelyDelete);
                            }
                            else
                            {
                                mDynamicUnit.Stop();
                                RemoveDynamicUnit(bImmediatelyDelete, true, npc);
                            }
                            return;
                        }
                    }

                }
                RemoveDynamicUnit(bImmediatelyDelete);
            }
            else
            {
                // Without a unit or a scene, the object is torn down directly and the case is
                // logged.
                OnDestroyIns();
                LogSystem.LogWarning("OnRemoveObjectBefore Error", (mDynamicUnit != null), (GameSceneManager.scene != null), mstrIdent, " ", mConfig, " ", this.ToString());
            }
        }
        catch (Exception ex)
        {
            LogSystem.LogError("OnRemoveObjectBefore2", ex.ToString());
        }
    }

    void RemoveDynamicUnit(bool bImmediatelyDelete, bool fadeOut = false, CNpcObject cobj = null)
    {
        // Counts as dying when the animator is in the Die state or the last action was AC_DIE.
        if ((mAnimator != null && mAnimator.GetCurrentAnimatorStateInfo(0).IsName("Die")) || mstrCurActionName == ActionName.AC_DIE)
        {
            DeadBehaviour db = null;
            if (mAnimator != null)
            {
                db = mAnimator.GetBehaviour<DeadBehaviour>();
            }
            // Removes at once when there is no DeadBehaviour or immediate deletion was asked for.
            if (db == null || bImmediatelyDelete)
            {
                GameSceneManager.scene.RemoveDynamicUnit(mDynamicUnit, true, bImmediatelyDelete);
            }
            else
            {
                // Otherwise removal is handed to the DeadBehaviour's callAction, optionally after
                // a fade-out, and the recorded action is cleared.
                mstrCurActionName = 0;
                if (fadeOut && cobj != null)
                {
                    db.callAction = delegate()
                    {
                        cobj.TweenAlpha(SetAlpha.FadeType.FadeOut, delegate()
                        {
                            GameSceneManager.scene.RemoveDynamicUnit(mDynamicUnit, true, bImmediatelyDelete);
                        });
                    };
                }
                else
                {
                    db.callAction = delegate()
                    {
                        GameSceneManager.scene.RemoveDynamicUnit(mDynamicUnit, true, bImmediatelyDelete);
                    };
                }

                // Re-triggers the die animation only if the current state's short name hash is not
                // AC_DIE.
                if (mAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != ActionName.AC_DIE)
                {
                    DoAction(ActionName.AC_DIE);
                }
            }
        }
        else
        {
            GameSceneManager.scene.RemoveDynamicUnit(mDynamicUnit, true, bImmediatelyDelete);
        }
    }

    public virtual void OnRemoveObject()
    {
    }

    /// <summary>
    /// Teleports the object: reads the position and facing, stops the unit, places it, and moves
    /// every linked child to the same spot.
    /// </summary>
    public virtual void OnLocation()
    {
        if (mDataObject == null)
        {
            if (string.IsNullOrEmpty(Name))
            {
                LogSystem.LogWarning("CGameObject Recive OnLocation, but mDataObject is NUll!");
            }
            else
            {
                LogSystem.LogWarning(Name, "Recive OnLocation, but mDataObject is NUll!");
            }
            return;
        }

        Vector3 position = Vector3.zero;
        position.x = mDataObject.GetPosiX();
        position.y = mDataObject.GetPosiY();
        position.z = mDataObject.GetPosiZ();
        Vector3 destPos = position;

        orient = mDataObject.GetOrient();

        if (mDynamicUnit != null)
        {
            mDynamicUnit.Stop();
            mDynamicUnit.OnLocation(destPos, orient);
        }
        else
        {
            if (string.IsNullOrEmpty(Name))
            {
                LogSystem.LogWarning("CGameObject Recive OnLocation, but mDynamicUnit is NUll!");
            }
            else
            {
                LogSystem.LogWarning(Name, "Recive OnLocation, but mDynamicUnit is NUll!");
            }
        }

        // Children are moved only when this object has a unit and the child has a visual.
        for (int i = 0; i < linkChilds.Count; ++i)
        {
            if (linkChilds[i] != null)
                if (linkChilds[i].mVisualTrans != null)
                    if (null != mDynamicUnit)
                    {
                        linkChilds[i].mVisualTrans.position = destPos;
                        if (linkChilds[i].mDynamicUnit != null)
                        {
                            linkChilds[i].mDynamicUnit.position = destPos;
                        }
                    }
        }

    }

    static Vector3 GetGridCenter(int iGridIndex)
    {
        if ((iGridIndex > -1) && (iGridIndex < (GameSceneManager.iGHC * GameSceneManager.iGWC)))
        {
            int iRow = iGridIndex / GameSceneManager.iGWC;
            int iCol = iGridIndex % GameSceneManager.iGWC;

            float fCurrX = GameSceneManager.GSP.x + (iCol * GameSceneManager.fGridSize) + (GameSceneManager.fGridSize * 0.5f);
            float fCurrZ = GameSceneManager.GSP.z + (iRow * GameSceneManager.fGridSize) + (GameSceneManager.fGridSize * 0.5f);

            Vector3 v3Ret = Vector3.zero;
            v3Ret.x = fCurrX;
            v3Ret.y = 0f;
            v3Ret.z = fCurrZ;

            v3Ret.y = GameScene.mainScene.SampleHeight(v3Ret, true);

            return v3Ret;
        }

        return Vector3.zero;
    }

    public virtual void on_location_grid()
    {
    }

    public virtual void on_moving_grid()
    {
    }

    /// <summary>
    /// Ignored while dead or without data.
    /// </summary>
    public virtual void OnMoving()
    {
        if (this.mDead == 1)
            return;

        if (mDataObject == null)
            return;

        float fDestX = mDataObject.GetDestX();
        float fDestY = mDataObject.GetDestY();
        float fDestZ = mDataObject.GetDestZZ();
        float fMoveSpeed = mDataObject.GetMoveSpeed();
        int mDestMode = mDataObject.GetMode();

        // A destination more than 0.1 away in XZ starts a new move; a speed of 0 from the server
        // falls back to mfMoveSpeed.
        if (!MathUtils.Distance2DLessEqual(mDestPos.x, mDestPos.z, fDestX, fDestZ, 0.1f))
        {
            if (fMoveSpeed == 0)
            {
                fMoveSpeed = mfMoveSpeed;
            }
            mDestPos.x = fDestX;
            mDestPos.y = fDestY;
            mDestPos.z = fDestZ;
            // Mode value 257 moves with MoveToPos; every other mode uses Move.
            if (mDestMode == 257)
            {
                if (mDynamicUnit != null) mDynamicUnit.MoveToPos(mDestPos, fMoveSpeed);
            }
            else
            {
                if (mDynamicUnit != null) mDynamicUnit.Move(mDestPos, fMoveSpeed, true, true);
            }
        }
        else
        {
            // At the same destination, it only turns toward the server facing, and only if
            // movement is allowed.
            if (!CanMove)
                return;
            orient = mDataObject.GetDestOrient();
            if (mDynamicUnit != null)
            {
                // The unit's yaw is converted to radians for comparison. Within 0.1 it returns
                // early, which also skips the child sync below.
                float cury = MathUtils.DegToRad(mDynamicUnit.rotation.eulerAngles.y);
                if (MathUtils.FloatEquals(orient, cury, 0.1f))
                    return;
                mDynamicUnit.RotaionY(orient, true);
            }
        }

        // Linked children are snapped to this unit's position and take it as their destination.
        for (int i = 0; i < linkChilds.Count; ++i)
        {
            if (linkChilds[i] != null)
                if (mDynamicUnit != null)
                {
                    linkChilds[i].mVisualTrans.position = mDynamicUnit.position;
                    linkChilds[i].mDestPos = linkChilds[i].mVisualTrans.position;
                    if (linkChilds[i].mDynamicUnit != null)
                    {
                        linkChilds[i].mDynamicUnit.position = mDynamicUnit.position;
                    }
                }
        }
    }


    /// <summary>
    /// Parent side of a link: records the child and its location, then attaches the child's model
    /// under this object's visual. A convoy child is attached directly; under a convoy parent, the
    /// child's model copies the parent's angles and position first; otherwise the child's unit
    /// copies rotation and position first. All of these expect both models, the child's unit and
    /// this visual to exist.
    /// </summary>
    public void BLinkTo(Vector3 position, float orient, CGameObject LinkChild)
    {
        if (LinkChild != null)
        {
            linkType = 3;
            LinkChild.linkType = 3;//设置临时状态
            linkLocationPosition = position;
            linkLocationAngle.y = orient;
            linkChilds.Add(LinkChild);//添加child是前提

            if (CNpcObject.bConvoyNpc(LinkChild))
            {
                LinkChild.mFBX.transform.AttachTo(mVisualTrans, true);
            }
            else if (CNpcObject.bConvoyNpc(this))
            {
                LinkChild.mFBX.transform.eulerAngles = mFBX.transform.eulerAngles;
                LinkChild.mDynamicUnit.position = mFBX.transform.position;
                LinkChild.mFBX.transform.SetParent(mVisualTrans);
            }
            else
            {
                LinkChild.mDynamicUnit.rotation = mFBX.transform.rotation;
                LinkChild.mDynamicUnit.position = mFBX.transform.position;
                LinkChild.mFBX.transform.AttachTo(mVisualTrans, true);
            }



            if (LinkChild is CRoleObject)//当目标是自身
            {
                // A local role linked as a child hands the first-person camera to the parent's
                // visual.
                Instance.Get<FirstPersonCameraControl>().target = mVisualTrans;
            }

            linkType = 4;//Director对象移动
        }

    }

    // true 链接父对象成功
    private bool try_link_success()
    {
        // Proceeds only when both sides have a visual, a unit and a model and the link is still in
        // state 1. The chain is kept flat: a parent that is itself a child passes this object on
        // to its own parent.
        if (mVisualTrans != null && mDynamicUnit != null && mFBX != null && 
            linkParent != null && linkParent.mVisualTrans != null && linkParent.mDynamicUnit != null && linkParent.mFBX != null &&
            linkType == 1)
        {
            linkType = 2;//添加回调完成

            if (linkParent.linkParent == null)
            {
                linkParent.BLinkTo(linkLocationPosition, linkLocationAngle.y, this);
            }
            else
            {
                linkParent = linkParent.linkParent;
                OnLinkTo(linkParent.mstrIdent, linkLocationPosition);
            }
            
            // Children of this object follow it to whichever object it is now linked to, and the
            // list is emptied.
            if (linkChilds.Count > 0)
            {
                foreach (CGameObject linkChild in linkChilds)
                {
                    linkChild.OnLinkTo(linkParent.mstrIdent, linkLocationPosition);
                }
                linkChilds.Clear();
            }
            return true;
        }
        return false;
    }

    //parent是fbx加载完成回调
    private void OnLinkCallBack(params object[] args)
    {
        // Runs when this object's model is ready. On success it unregisters itself; if the parent
        // is still incomplete, it waits on the parent's otherlinkdelegate.
        bool result = try_link_success();
        if (result && linkdelegate != null)
        {
            linkdelegate.RemoveCalls(OnLinkCallBack);
        }
        if (linkParent.mVisualTrans == null || linkParent.mDynamicUnit == null || linkParent.mFBX == null)
        {
            linkParent.otherlinkdelegate.AppendCalls(OnLinkCallBack_Parent);
        }
    }

    //parent的linkto属性回调
    private void OnLinkCallBack_Parent(params object[] args)
    {
        // Runs when the parent finishes assembling, and unregisters itself on success.
        bool result = try_link_success();
        if (result && linkParent.otherlinkdelegate != null)
        {
            linkParent.otherlinkdelegate.RemoveCalls(OnLinkCallBack_Parent);
        }
    }

    private string linkTargetID;
    // TargetOjbectID是否相等
    private void _OnLinkTo(object[] args)
    {
        // Acts only when the ident matches the current link target, so a queued call for an older
        // target is ignored.
        string name = (string)args[0];
        if (linkTargetID.Equals(name))
        {
            ObjectManager.mObjects.TryGetValue(name, out linkParent);
            linkType = 1;   // Parent是竟态
            bool result = try_link_success();
            //设置孙子钩子或者传递钩子
            if (!result)
            {
                // On failure, it waits for whichever side is incomplete: its own model through
                // linkdelegate, or the parent through the parent's otherlinkdelegate.
                if (mVisualTrans == null || mDynamicUnit == null || mFBX == null)
                {

                    linkdelegate.AppendCalls(OnLinkCallBack);
                    
                }
                else if (linkParent.mVisualTrans == null || linkParent.mDynamicUnit == null || linkParent.mFBX == null)
                {
                    
                    linkParent.otherlinkdelegate.AppendCalls(OnLinkCallBack_Parent);
                }
                    
            }
           
            //回调判定
            if (onlinkdelegate != null)
            {
                onlinkdelegate.RemoveCalls(_OnLinkTo);
            }
        }
    }

    void OnCreateCallback(params object[] args)
    {
        // Runs a frame after assembly, giving queued link callbacks their retry.
        if (linkdelegate != null)
        {
            linkdelegate.ExecuteCalls(this);
        }

        if (linktodelegate != null)
        {
            // execute mobj's delegate
            linktodelegate.ExecuteCalls(this);
        }
    }

    public void BUnLink(CGameObject linkChild)
    {
        // Parent side of an unlink; it needs the child's data, the child's model and this visual.
        if (linkChild == null || linkChild.mDataObject == null || linkChild.mFBX == null || mVisualTrans == null)
        {
            return;
        }

        foreach (CGameObject linN in linkChilds)
        {
            if (!oriLinkNpc.IsNull() && linN._Animator != null)
            {
                linN._Animator.SetBool(ActionName.AC_MoveState, false);
            }
        }

        // A convoy child is placed at this position with these angles and gets its model back at
        // its own origin; any other child goes to its server position.
        if (CNpcObject.bConvoyNpc(linkChild))
        {
            linkChild.mVisualTrans.position = mVisualTrans.position;
            linkChild.mFBX.transform.eulerAngles = mFBX.transform.eulerAngles;
            linkChild.mFBX.transform.SetParent(linkChild.mVisualTrans);
            linkChild.mFBX.transform.localPosition = Vector3.zero;
        }
        else if ((linkChild.mVisualTrans != null) && (bool)linkChild.mFBX)
        {
            linkChild.mVisualTrans.position = new Vector3(linkChild.mDataObject.GetPosiX(), linkChild.mDataObject.GetPosiY(), linkChild.mDataObject.GetPosiZ());
            linkChild.mFBX.transform.SetParent(linkChild.mVisualTrans);
        }

        if (linkChild is CRoleObject)
        {
            Instance.Get<FirstPersonCameraControl>().target = linkChild.mVisualTrans;
        }

        linkChild.linkParent = null;
        linkChilds.Remove(linkChild);
        // When a convoy leaves, the remaining children relink to it. Their position comes from its
        // server data, and the fourth component, which OnLinkTo stores as the link yaw, is the
        // convoy unit's lerpRotation.
        if (CNpcObject.bConvoyNpc(linkChild)) //马车切回npc
        {
            for (int i = 0; i < linkChilds.Count; ++i)
            {
                Vector4 v4 = Vector4.zero;
                v4.x = linkChild.mDataObject.GetPosiX();
                v4.y = linkChild.mDataObject.GetPosiY();
                v4.z = linkChild.mDataObject.GetPosiZ();
                v4.w = linkChild.mDynamicUnit.lerpRotation;
                linkChilds[i].OnLinkTo(linkChild.mstrIdent, v4);
            }
            linkChilds.Clear();
        }

        linkType = 5;//Director对象移动
    }

    private void RemoveLink()
    {
        try
        {
            // Called during removal. A child (state 1 or 2) drops its parent. A holder (state 3 or
            // 4) moves each child's model under its own parent's visual, if that parent has one,
            // and points the child's unit instance at the model.
            if (linkType == 0 || linkType == 5)
            {//新对象还是已经断连
                return;
            }
            if (linkType == 1 || linkType == 2)
            {
                linkParent = null;
            }
            else if (linkType == 3 || linkType == 4)
            {//被Director控制对象
                foreach (CGameObject linkChild in linkChilds)
                {
                    if (linkChild != null)
                    {
                        if (linkChild.mFBX != null && linkParent != null && linkParent.mVisualTrans != null)
                        {
                            linkChild.mFBX.transform.SetParent(linkParent.mVisualTrans);
                            linkChild.mDynamicUnit.ins = linkChild.mFBX;
                            linkChild.linkParent = null;
                        }
                    }
                }
                linkChilds.Clear();
            }
            // Pending link callbacks are dropped so they cannot fire on the removed object.
            if (linkdelegate != null)
            {
                linkdelegate.ClearCalls();
            }
            if (linktodelegate != null)
            {
                linktodelegate.ClearCalls();
            }
        }
        catch (Exception ex)
        {
            LogSystem.LogErrorFormat("[PlayerHeadPanel.RemoveTalkInfo] exception:{0}", ex.ToString());
        }
    }

    public virtual void OnLinkTo(string targetIdent, Vector4 v4)
    {
        // The vector packs the link position in x, y and z and the yaw in w. If the target already
        // exists, linking proceeds now; otherwise _OnLinkTo waits on onlinkdelegate.
        linkTargetID = targetIdent;
        linkLocationPosition.x = v4.x;
        linkLocationPosition.y = v4.y;
        linkLocationPosition.z = v4.z;
        linkLocationAngle.y = v4.w;        //锁定父对象信息

        if (ObjectManager.mObjects.TryGetValue(targetIdent, out linkParent))
        {
            _OnLinkTo(new object[] { targetIdent });
        }
        else
        {
            if (onlinkdelegate != null)
            {
                onlinkdelegate.AppendCalls(_OnLinkTo);
            }
        }
    }

    public virtual void UnLink()
    {
        // Child side: marks the link as ended, then asks the parent to detach it.
        linkType = 5;
        if (linkParent != null)
        {
            linkParent.BUnLink(this);
            linkParent = null;
        }
    }

    public virtual void StopMove()
    {
    }
  
    public virtual void RemoveName()
    {
        // Hides the HP bar and removes the head panel entry.
        if (mPlayerHeadPanel != null)
        {
            mPlayerHeadPanel.HideHP(this);
            mPlayerHeadPanel.RemoveInfo(mstrIdent);
        }
    }

    public virtual void DisplayInfo(string hurt, MessageDefine.EHIT_TYPE damageType, bool camerShake = false, bool bPetHit = false)
    {
        // Looks up the hurt text panel lazily if it was not captured in on_add_object.
        if (null != mHurtTextPanel)
        {
            mHurtTextPanel.AddHurtInfo(hurt, damageType, this);
        }
        else
        {
            this.mHurtTextPanel = UIManager.GetPanelScript<HurtTextPanel>();

            if (null != mHurtTextPanel)
            {
                mHurtTextPanel.AddHurtInfo(hurt, damageType, this);
            }
        }
        
        // A damage-over-time hit calls SetBuffID, which replays the buff effect untracked.
        if (damageType == MessageDefine.EHIT_TYPE.BUFF_HIT_DECHP)
        {
            SetBuffID();
        }
    }

    public void DoAction(int animHash)
    {
        // Records the hash and fires the trigger. While dead, only AC_DIE is accepted, so for
        // example an attack trigger on a corpse is dropped and the recorded action stays.
        if (!this.Dead)
        {
            mstrCurActionName = animHash;
            if (ap != null)
            {
                ap.PlayAnim(animHash, AnimatorControllerParameterType.Trigger);
            }
        }
        else
        {
            if (animHash == ActionName.AC_DIE)
            {
                mstrCurActionName = animHash;
                if (ap != null)
                {
                    ap.PlayAnim(animHash, AnimatorControllerParameterType.Trigger);
                }
            }
        }
    }

    public bool IsPlayingAnimTag(string stateTag)
    {
        // Checks animator layer 0 and returns false while the animator is not ready.
        if (mAnimator == null)
        {
            return false;
        }
        return mAnimator.GetCurrentAnimatorStateInfo(0).IsTag(stateTag);
    }

    public bool IsPlayingAnimState(string stateName)
    {
        if (mAnimator == null)
        {
            return false;
        }
        return mAnimator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
    }

    private void CheckGVG_SkillEffect(bool result)
    {
        // false removes the effect. true re-reads the property: a value above 0 creates the effect
        // if none exists or replaces it when the stored one does not equal the new value, and 0 or
        // less removes it. Nothing happens without data or a visual.
        if (result == false)
        {
            RemoveGVG_SkillEffectObject();
        }
        else
        {
            if (mDataObject == null || mVisualTrans == null)
            {
                return;
            }
            int effect = 0;
            mDataObject.QueryPropInt("GVG_SkillEffect", ref effect);

            if (effect > 0)
            {
                if (GVG_SkillEffectObject.Null == true)
                {
                    CreateGVG_SkillEffectObject(effect);
                }
                else
                {
                    if (!GVG_SkillEffectObject.Equals(effect))
                    {
                        RemoveGVG_SkillEffectObject();

                        CreateGVG_SkillEffectObject(effect);
                    }
                }
            }
            else
            {
                RemoveGVG_SkillEffectObject();
            }
        }
    }

    private void RemoveGVG_SkillEffectObject()
    {
        try
        {
            // A loaded object is destroyed and the state reset. If the asset is still loading,
            // only bDestroy is set, and LoadGVG_SkillEffectObject removes the object when it
            // arrives.
            if (GVG_SkillEffectObject.Null == false)
            {
                EffectControl.DestroyEffect(GVG_SkillEffectObject.GVG_SkillEffectObject);

                GVG_SkillEffectObject.GVG_SkillEffectObject = null;
                GVG_SkillEffectObject.bLoadEffect = false;
                GVG_SkillEffectObject.bDestroy = false;
            }
            else if (GVG_SkillEffectObject.bLoadEffect == true)
            {
                GVG_SkillEffectObject.bDestroy = true;
            }
        }
        catch (Exception ex)
        {
            LogSystem.LogErrorFormat("[CGameObject.RemoveGVG_SkillEffectObject] exception:{0}", ex.ToString());
        }
    }

    private void CreateGVG_SkillEffectObject(int effect)
    {
        // Does nothing when an effect exists or a load is already running. It records the effect
        // number and starts loading the asset named after it.
        if (GVG_SkillEffectObject.Null == false)
        {
            return;
        }
        if (GVG_SkillEffectObject.bLoadEffect == true)
        {
            return;
        }
        GVG_SkillEffectObject.effectFlag = effect;
        GVG_SkillEffectObject.bDestroy = false;
        GVG_SkillEffectObject.bLoadEffect = true;
        Instance.Get<EffectControl>().LoadEffectAsset(UtilTools.StringBuilder("GVG_SkillEffect", effect), LoadGVG_SkillEffectObject, true);
    }

    private void LoadGVG_SkillEffectObject(params object[] args)
    {
        // args[0] is the loaded object and args[1] its EffectInfo.
        if (args == null)
        {
            return;
        }

        GameObject obj = args[0] as GameObject;
        if (obj == null)
        {
            return;
        }

        EffectInfo effectInfo = args[1] as EffectInfo;
        if (this == null)
        {
            DestroyUtils.GameDestory(obj, false);
            return;
        }
        if (mVisualTrans != null && effectInfo != null)
        {
            // Parented under the visual with the configured offset and angles. An fScale of 0
            // means 1.
            obj.transform.parent = mVisualTrans;
            obj.transform.localPosition = new Vector3(effectInfo.OffsetX, effectInfo.OffsetY, effectInfo.OffsetZ);
            obj.transform.localEulerAngles = new Vector3(effectInfo.OffsetRX, effectInfo.fAngleY, 0f);
            float scale = effectInfo.fScale == 0f ? 1f : effectInfo.fScale;
            obj.transform.localScale = Vector3.one * scale;
        }
        // The object is stored even when it could not be parented, and a removal requested during
        // the load is carried out now.
        GVG_SkillEffectObject.GVG_SkillEffectObject = obj;
        GVG_SkillEffectObject.bLoadEffect = false;

        if (GVG_SkillEffectObject.bDestroy == true)
        {
            RemoveGVG_SkillEffectObject();
        }
    }

    public virtual void PlaySkill(string strSkillName, CGameObject target = null, Vector3 pos = default(Vector3))
    {
        // Ignored without a unit or when dead. A moving unit within reach of its destination stops
        // so the skill plays in place.
        if (this.mDynamicUnit == null)
            return;

        if (this.mDead == 1)
            return;

        if (IsReachDest() && mDynamicUnit.moving)
        {
            mDynamicUnit.Stop();
        }
        IsPlaySkill = true;

        // Marks the skill as playing, which switches to battle animations, and then hands the
        // skill to the global skill control.
        Instance.Get<GameUnity>().mSkillControl.PlaySkill(strSkillName, this, target, pos);
    }

    public bool IsReachDest()
    {
        // With no unit, this counts as arrived.
        if (mDynamicUnit == null)
            return true;
        if (mDynamicUnit != null)
        {
            Vector3 pos = mDynamicUnit.position;
            float disX = pos.x - mDestPos.x;
            float disZ = pos.z - mDestPos.z;
            // Compares squared XZ distance against 4, that is 2 units; for example, position (0,
            // 0) and destination (1, 1) give 2, which counts as reached.
            if (disX * disX + disZ * disZ < 4)
            {
                return true;
            }
        }
        return false;
    }

    public Vector3 Position
    {
        get
        {
            // Prefers the visual, then the unit, then the last destination.
            if (mVisualTrans != null)
            {
                return mVisualTrans.position;
            }
            if (mDynamicUnit == null)
            {
                return mDestPos;
            }
            return mDynamicUnit.position;
        }
    }

	public Vector3 Forward
	{
		get
		{
			// Falls back to Rotation when there is no visual.
			if (null != mVisualTrans)
			{
				return mVisualTrans.forward;
			}
			return (Rotation * Vector3.forward);
		}
	}
	
	public Quaternion Rotation
	{
		get
		{
			if (null != mVisualTrans)
			{
				return mVisualTrans.rotation;
			}
			if (mDynamicUnit != null)
			{
				return mDynamicUnit.rotation;
			}
			// Converts orient from radians to degrees (57.29578 per radian) for the yaw.
			return Quaternion.Euler(0f, orient * 57.29578f, 0f);
		}
	}
    /// <summary>
    /// 技能体上下状态
    /// </summary>
    public void SkillHideName()
    {
        // Hides and shows the head panel entry while a skill body is active.
        if (mPlayerHeadPanel != null)
        {
            mPlayerHeadPanel.HideInfo(mstrIdent);
        }
    }
    public void SkillShowName()
    {
        if (mPlayerHeadPanel != null)
        {
            mPlayerHeadPanel.ShowInfo(mstrIdent);
        }
    }

    protected virtual void CheckRoleArrow()
    {
        // Shows the arrow only if a target was set.
        if (mbShowArrowModel)
        {
            DisplayRoleArrow();
        }
    }

    public void InitRoleArrow()
    {
        // Needs a visual; reuses or adds the arrow component and initializes it.
        if (null == mVisualTrans)
        {
            return;
        }
        this.mDirArrow = mVisualTrans.GetComponent<DirectionArrowForWorld>();
        if (null == mDirArrow)
	    {
            this.mDirArrow = mVisualTrans.gameObject.AddComponent<DirectionArrowForWorld>();
	    }
        this.mDirArrow.Init();
    }

    public void DisplayRoleArrow()
    {
        if (this.mDirArrow != null)
        {
            this.mDirArrow.SetArrowState(true);
        }
    }

    public void HideRoleArrow()
    {
        this.mbShowArrowModel = false;
        if (this.mDirArrow != null)
        {
            this.mDirArrow.SetArrowState(false);
        }
    }

    /// <summary>
    /// The target is set through the static SetTarget, not on this object's arrow component.
    /// </summary>
    public void SetRoleArrowTarget(Transform targetIns, DirectionArrowForWorld.ArrowDirType dirType = DirectionArrowForWorld.ArrowDirType.WithY)
    {
        mbShowArrowModel = true;
        DirectionArrowForWorld.SetTarget(DirectionArrowForWorld.ArrowTargetType.Transform, dirType, targetIns);
    }

    public void SetRoleArrowTarget(Vector3 targetPos, DirectionArrowForWorld.ArrowDirType dirType = DirectionArrowForWorld.ArrowDirType.WithY)
    {
        mbShowArrowModel = true;
        DirectionArrowForWorld.SetTarget(DirectionArrowForWorld.ArrowTargetType.Vector, dirType, targetPos);
    }

    /// <summary>
    /// 销毁箭头
    /// </summary>
    public void DestroyRoleArrow()
    {
        // Clears the flag and destroys the arrow component.
        mbShowArrowModel = false;
        if (null != mDirArrow)
        {
            UnityEngine.GameObject.Destroy(mDirArrow);
        }
    }

    protected virtual void InitYMoveControl()
    {
    }

    protected virtual void SyncQinggongAnim()
    {
        // Resyncs animation only while qinggong is in progress.
        if (mDynamicUnit != null && mDynamicUnit.yMoveControl != null && mDynamicUnit.yMoveControl.CheckQingGonging())
        {
            mDynamicUnit.yMoveControl.SyncAnim();
        }
    }

    ~CGameObject()
    {
        taskGuideObject = null;
        mHurtTrans = null;
    }

    /// <summary>
    /// Receives the bool for SetSkillBtnState in args[0].
    /// </summary>
    private void ChangeSkillBtn(PanelLogic panel, object[] args) {
        if (panel == null)
            return;
        ((PlayerMainPanel)panel).SetSkillBtnState((bool)args[0]);
    }

    private void RecoverTimeScale(object[] args)
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// A positive reward plays both effects now, or queues play_qc_effect until the model is
    /// assembled; otherwise the lasting effect is removed. Nothing happens when the property cannot
    /// be read.
    /// </summary>
    protected void CheckQCEffect()
    {
        float incc = 0f;
        if (mDataObject.QueryPropFloat("InccReward", ref incc))
        {
            if (incc > 0f)
            {
                if (mFBX != null)
                {
                    Instance.Get<EffectControl>().PlayEffect("EModel_QC01", this);
                    Instance.Get<EffectControl>().PlayEffect("EModel_QC02", this);
                }
                else
                {
                    play_fx_delegate.AppendCalls(play_qc_effect);
                }
            }
            else
            {
                EffectControl.RemoveEffectGo(this, "EModel_QC02", false);
            }

        }

    }

    /// <summary>
    /// Same check run from OnAssembleReady, which removes it after one run; without a model it does
    /// nothing.
    /// </summary>
    public void play_qc_effect(object[] args)
    {
        float incc = 0f;
        if (mDataObject.QueryPropFloat("InccReward", ref incc))
        {
            if (incc > 0f)
            {
                if (mFBX != null)
                {
                    Instance.Get<EffectControl>().PlayEffect("EModel_QC01", this);
                    Instance.Get<EffectControl>().PlayEffect("EModel_QC02", this);
                }
            }
            else
            {
                EffectControl.RemoveEffectGo(this, "EModel_QC02", false);
            }
            
        }
    }

    /// <summary>
    /// Needs the model. It destroys the previous weapon effect and plays whatever SoulWeapon now
    /// holds at the model root.
    /// </summary>
    public void PlaySoulWeaponEffect()
    {
        if (mFBX == null)
        {
            return;
        }

        int appearance = 0;
        mDataObject.QueryPropInt("Appearance", ref appearance);

        string soulWeaponEffect = string.Empty;
        mDataObject.QueryPropString("SoulWeapon", ref soulWeaponEffect);
        
        if (enchantEffDic.ContainsKey(EnchantEffPart.Weapon))
        {
            EffectControl.DestroyEffect(enchantEffDic[EnchantEffPart.Weapon]);
            enchantEffDic.Remove(EnchantEffPart.Weapon);
        }

        {
            Instance.Get<EffectControl>().PlayAttachPointEffect(soulWeaponEffect, mFBX.transform, AttachmentPoint.Slot.None, (GameObject o) =>
                {
                    // The loaded effect is stored for later replacement, and on the local role it
                    // is moved to the player layer.
                    enchantEffDic[EnchantEffPart.Weapon] = o;
                    if (this is CRoleObject)
                    {
                        Extensions.SetLayerRecursively(enchantEffDic[EnchantEffPart.Weapon], GameLayer.Layer_Player, false);
                    }
                }, this);
        }
    }

    /// <summary>
    /// Like the weapon effect, but the cloth effect plays on both shoulders, with each side tracked
    /// separately.
    /// </summary>
    void PlaySoulClothEffect()
    {
        if (mFBX == null)
        {
            return;
        }

        int appearance = 0;
        mDataObject.QueryPropInt("Appearance", ref appearance);

        string soulClothEffect = string.Empty;
        mDataObject.QueryPropString("SoulCloth", ref soulClothEffect);
        
        if (enchantEffDic.ContainsKey(EnchantEffPart.LeftCloth))
        {
            EffectControl.DestroyEffect(enchantEffDic[EnchantEffPart.LeftCloth]);
            enchantEffDic.Remove(EnchantEffPart.LeftCloth);
        }
        if (enchantEffDic.ContainsKey(EnchantEffPart.RightCloth))
        {
            EffectControl.DestroyEffect(enchantEffDic[EnchantEffPart.RightCloth]);
            enchantEffDic.Remove(EnchantEffPart.RightCloth);
        }

        {
            Instance.Get<EffectControl>().PlayAttachPointEffect(soulClothEffect, mFBX.transform, AttachmentPoint.Slot.LeftShoulders, (GameObject o) =>
                {
                    enchantEffDic[EnchantEffPart.LeftCloth] = o;
                    if (this is CRoleObject)
                    {
                        Extensions.SetLayerRecursively(enchantEffDic[EnchantEffPart.LeftCloth], GameLayer.Layer_Player, false);
                    }
                }, this);
            Instance.Get<EffectControl>().PlayAttachPointEffect(soulClothEffect, mFBX.transform, AttachmentPoint.Slot.RightShoulders, (GameObject o) =>
                {
                    enchantEffDic[EnchantEffPart.RightCloth] = o;
                    if (this is CRoleObject)
                    {
                        Extensions.SetLayerRecursively(enchantEffDic[EnchantEffPart.RightCloth], GameLayer.Layer_Player, false);
                    }
                }, this);
        }
    }

    void ClearSoulEffect()
    {
        // Called during removal; destroys every stored enchant effect and empties the map.
        foreach(KeyValuePair<EnchantEffPart, GameObject> kv in enchantEffDic)
        {
            if (kv.Value != null)
            {
                EffectControl.DestroyEffect(kv.Value);
            }
        }
        enchantEffDic.Clear();
    }

    /// <summary>
    /// Adapts Ride_EscortObj to the UserDelegate callback signature.
    /// </summary>
    public void CheckEscortObj(object[] args)
    {
        Ride_EscortObj( args );
    }

    public bool Ride_EscortObj(object[] args)
    {
        // Expects the object's ident string in args[0]. A mismatch with id_escort returns false
        // and keeps waiting.
        string id = (string)args[0];
        if (!id.Equals(id_escort.ToString()))
        {
            return false;
        }
        // Once matched, it tries to mount now or waits for the vehicle's model, and unregisters
        // itself even if the lookup found nothing.
        ObjectManager.mObjects.TryGetValue(id, out linkNPC);
        if (linkNPC != null)
        {
            object[] callargs = {id_escort};
            if (!Ride_EscortFBX(callargs))
            {
                linkNPC.add_go_escort_callbacks(this, id_escort);
                ride_escort_delegate.AppendCalls(CheckEscortFBX);
            }
        }
        ride_escort_obj_delegate.RemoveCalls(CheckEscortObj);
        return true;
    }

    public void CheckEscortFBX(object[] args)
    {
        Ride_EscortFBX(args);
    }

    public bool Ride_EscortFBX(object[] args)
    {
        // Expects the ObjectID in args[0]; returns false until the vehicle and its model exist.
        ObjectID id = (ObjectID)args[0];
        if (string.IsNullOrEmpty(id.ToString()))
        {
            return false;
        }
        ObjectManager.mObjects.TryGetValue(id.ToString(), out linkNPC);
        if (linkNPC == null || linkNPC.mFBX == null)
        {
            return false;
        }
        // Uses the vehicle's HorseVanBehavior as the mount behaviour, adding one if missing.
        HorseVanBehavior horse = linkNPC.mFBX.GetComponent<HorseVanBehavior>();
        if (horse == null)
        {
            horse = linkNPC.mFBX.AddComponent<HorseVanBehavior>();
        }
        mMountBehaviour = horse;

        // Climbs on only when the animator is ready; it still returns true and unregisters either
        // way.
        if (mAnimator != null && mAnimator.isInitialized == true)
        {
            ChimbEscort();
            TimerManager.Destroy("FindEscortFBX" + mstrIdent);
        }
        ride_escort_delegate.RemoveCalls(CheckEscortFBX);
        return true;
    }

    void CheckEscortAni(object[] args)
    {
        // Retries the climb once the animator is ready and stops the wait timer.
        if (mAnimator != null && mAnimator.isInitialized == true)
        {
            ChimbEscort();
            TimerManager.Destroy("WaitEscortAni" + mstrIdent);
        }
    }

 
    void ChimbEscort()
    {
        // Takes joystick control from the local role, mounts, plays the ready-ride action and
        // disables the role's skill buttons.
        if (this is CRoleObject)
        {
            JoyControl = false;
        }
        OnMount();
        DoAction(ActionName.AC_ReadyRide1);
        if (this is CRoleObject)
        {
            PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (mainPanel != null)
            {
                mainPanel.SetSkillBtnState(false);
            }
        }
    }
    public static int GetLayer(CGameObject obj)
    {
        // The local role uses the player layer and other players the NPC layer. Pets use the NPC
        // layer, worship NPCs the worship layer, and any other NPC or object the monster layer.
        if (obj is CRoleObject)
        {
            return GameLayer.Layer_Player;
        }
        if (obj is CPlayerObject)
        {
            return GameLayer.Layer_NPC;
        }
        if (obj is CNpcObject)
        {
            if (CNpcObject.bObjIsPet(obj))//宠物不能打，所以暂定NPC层
            {
                return GameLayer.Layer_NPC;
            }
            else if (CNpcObject.bWorshipNpc(obj))
            {
                return GameLayer.Layer_Worship;
            }
            else
            {
                return GameLayer.Layer_Monster;
            }
        }
        return GameLayer.Layer_Monster;
    }
    public string GetEscortRidePoint()
    {
        int seatOrder = 0;
        mDataObject.QueryPropInt("SeatOrder", ref seatOrder);
        // Seat 0 uses "RidePoint"; any other seat appends its number, for example seat 2 gives
        // "RidePoint2".
        return seatOrder == 0 ? "RidePoint" : "RidePoint"+seatOrder;
    }
    public bool CanColtrolEscort()
    {
        int seatOrder = 0;
        mDataObject.QueryPropInt("SeatOrder", ref seatOrder);
        // Seat 0 or 1 may control the vehicle.
        return (seatOrder == 1 || seatOrder == 0);
    }

    public bool IsEscortLeader()
    {
        if (mDataObject == null)
        {
            return false;
        }

        int work = 0;
        int order = 0;
        mDataObject.QueryPropInt("SeatOrder", ref order);
        mDataObject.QueryPropInt("EscortWork", ref work);
        // A leader needs both the work code and the seat to equal 1.
        return work == (int)EscortWork.ESCORT_WORK_MAIN && order == (int)EscortWork.ESCORT_WORK_MAIN;
    }
    public bool IsEscortMumber()
    {
        if (mDataObject == null)
        {
            return false;
        }
        int work = 0;
        mDataObject.QueryPropInt("EscortWork", ref work);
        // A member has work code 2, whatever seat it holds.
        return work == (int)EscortWork.ESCORT_WORK_HELPER;
    }

    //轻功
    public void CastQinggong(QinggongStage state)
    {
        // Ignores NONE and objects without a unit, and acts only when the unit has a vertical move
        // control.
        if (state == QinggongStage.NONE)
        {
            return;
        }

		if (this.mDynamicUnit == null)
		{
			return ;
		}

        if (mDynamicUnit.yMoveControl != null)
        {
            // Climbing a wall clears all effects on the object before the stage syncs.
            if (state == QinggongStage.WallUp)
            {
                Instance.Get<EffectControl>().DestroyObjectEffect(this);
            }

            if (frameEvt != null)
            {
                frameEvt.SetEffect(this);
            }

            float jumpHeight = 0f;
            mDataObject.QueryPropFloat("JumpHeight", ref jumpHeight);
            mDynamicUnit.yMoveControl.SyncQinggong(state, jumpHeight, this);

            // Every qinggong stage dismounts at once.
            DownMount(true);
        }
    }
}
