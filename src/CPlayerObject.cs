/*
 * Player-character version of CGameObject. It maps property changes onto the movement unit:
 * JumpSec sets the qinggong stage, and Nation sets the enemy, camp and collision flags against the
 * role's nation. Movement drives run, idle and mount animations unless a skill is playing. The
 * object sets up a fixed box collider and qinggong movement control, and hides or shows the blob
 * shadow around qinggong. on_add_object registers a team-member callback, and OnRemoveObjectBefore
 * unregisters it and detaches the qinggong callbacks, so the two calls bracket the object's time
 * in the scene. Static helpers pick a death sound by the template's sex and cast to this type.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlayerObject : CGameObject
{
    /// <summary>
    /// GetDieStr draws one index over this array's length and uses it for both arrays, so the
    /// women's array must be at least as long and entries pair up by position.
    /// </summary>
    public static readonly string[] DieMenSounds = new string[]
    {
        "die",
        "die1",
        "die2",
        "die3"
    };
    public static readonly string[] DieWomenSounds = new string[]
    {
        "womendie",
        "womendie1",
        "womendie2",
        "womendie3"
    };
    private static Dictionary<string, int> anl;

    public CPlayerObject()
    {

    }
    public override void RegistPropsChange()
    {
        base.RegistPropsChange();
        // Applies the current JumpSec once at registration, so the qinggong stage is correct
        // before any change callback fires.
        OnPropQinggongChange(string.Empty);
    }

    protected override void OnPropChangeCallBack(string propName)
    {
        base.OnPropChangeCallBack(propName);

        switch (propName)
        {
            case "JumpSec":
                OnPropQinggongChange(propName);
                break;
            default:
                break;
        }
    }

    protected override void OnPropNationChange(string strPropName)
    {
        base.OnPropNationChange(strPropName);
        int nation = 0;
        mDataObject.QueryPropInt("Nation", ref nation);
        if (mDynamicUnit != null)
        {
            // Reads ObjectManager.mRole without a null check. A player from another nation is
            // marked enemy and collidable and not camp; a player from the same nation is the
            // reverse.
            bool isEnemy = ObjectManager.mRole.Nation != nation;
            mDynamicUnit.isEnemy = isEnemy;
            mDynamicUnit.isCamp = !isEnemy;
            mDynamicUnit.isCollider = isEnemy;
        }
    }

    public void OnPropQinggongChange(string strPropName)
    {
        int type = 0;
        mDataObject.QueryPropInt("JumpSec", ref type);
        // The stored integer is cast straight to QinggongStage.
        CastQinggong((QinggongStage)type);
    }

    /// <summary>
    /// Returns an empty string when no template is found or when Sex is neither 1 (men's sounds)
    /// nor 2 (women's sounds).
    /// </summary>
    public static string GetDieStr(string strRes)
    {
        string sound = string.Empty;
        RoleInfoTpl charTpl = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(strRes);
        if (charTpl != null)
        {
            int index = UnityEngine.Random.Range(0, CPlayerObject.DieMenSounds.Length);
            if (charTpl.Sex == 1)
            {
                sound = CPlayerObject.DieMenSounds[index];
            }
            else if (charTpl.Sex == 2)
            {
                sound = CPlayerObject.DieWomenSounds[index];
            }
        }
        return sound;
    }

    /// <summary>
    /// Returns null for null input or for any object that is not a player.
    /// </summary>
    public static CPlayerObject CObjAsCPlayer(CGameObject cobj)
    {
        if (cobj == null || !(cobj is CPlayerObject))
        {
            return null;
        }
        CPlayerObject po = cobj as CPlayerObject;
        if (po == null)
        {
            return null;
        }
        return po;
    }
    public override void on_add_object()
    {
        base.on_add_object();
        ObjectManager.mRole.teamMemberRecordData.RegistMemberChangeDelegateCallBack(OnMemberChangeCallBack);
        if (mDynamicUnit != null)
        {
            // Players skip collision computation, and movement changes are routed to MoveState so
            // they drive animation.
            mDynamicUnit.dontComputeCollision = true;
            mDynamicUnit.moveListener = MoveState;
        }
    }

    public override void OnRemoveObjectBefore(bool bImmediatelyDelete = false)
    {
        // Detaches the qinggong callbacks added in InitYMoveControl. This dereferences
        // mDynamicUnit, so the unit must exist.
        ReleaseYMoveControl();
        base.OnRemoveObjectBefore(bImmediatelyDelete);
        ObjectManager.mRole.teamMemberRecordData.UnRegistMemberChangeDelegateCallBack(OnMemberChangeCallBack);
    }

    protected override void MoveState(bool flag)
    {
        // A dead player ignores movement changes entirely.
        if (mDead == 1)
        {
            return;
        }
        base.MoveState(flag);
        // While a skill plays, neither the mount nor the body animation is changed. The mount gets
        // a bool run flag; the body gets runT or idleT as an int parameter.
        if (!IsPlaySkill)
        {
            if (mMountBehaviour != null)
            {
                mMountBehaviour.PlayAnim(ActionName.AC_MOUNT_RUN, AnimatorControllerParameterType.Bool, mMoveState);
            }
            if (mMoveState)
            {
                if (ap != null)
                {
                    ap.PlayAnim(ActionName.AC_RunT, AnimatorControllerParameterType.Int, (int)runT);
                }
            }
            else
            {
                if (ap != null)
                {
                    ap.PlayAnim(ActionName.AC_IdleT, AnimatorControllerParameterType.Int, (int)idleT);
                }
            }
        }
    }

    protected override void AddBoxCollider()
    {
        if (mFBX == null)
        {
            return;
        }
        BoxCollider bc = mFBX.GetComponent<BoxCollider>();
        if (bc == null)
        {
            bc = mFBX.AddComponent<BoxCollider>();
        }
        // The box is 1×3×1, and its centre at y 1.5 makes it span y 0 to 3, so it stands on the
        // model's origin.
        bc.size = new Vector3(1.0f, 3.0f, 1.0f);
        bc.center = new Vector3(0, 1.5f, 0.0f);
        bc.enabled = true;
    }

    protected override void InitYMoveControl()
    {
        base.InitYMoveControl();
        mDynamicUnit.canQinggong = true;
        mDynamicUnit.canSwim = false;
        // Qinggong parameters are chosen by the player's job. Both callbacks below listen on the
        // same qinggong callback and filter by the type in args[0].
        mDynamicUnit.InitYMoveControl(ObjectManager.GetQinggongInfos((RoleJob)job), false);
        if (mDynamicUnit.yMoveControl != null)
        {
            mDynamicUnit.yMoveControl.qinggongCallback.AppendCalls(EndQinggong);
            mDynamicUnit.yMoveControl.qinggongCallback.AppendCalls(EnterQinggongState);
        }
    }

    void EndQinggong(params object[] args)
    {
        // Expects args[0] to be a boxed int callback type and at least two arguments. On a normal
        // end, the blob shadow is shown again when realtime shadows are off for the main
        // character.
        if (args == null || args.Length < 2)
        {
            return;
        }
        QinggongCallbackType type = (QinggongCallbackType)(int)args[0];
        if (type != QinggongCallbackType.NormalEndCallback)
        {
            return;
        }

        if (!ObjectManager.openRealtimeShadowForMain && mDynamicUnit.blobShadow != null)
        {
            mDynamicUnit.blobShadow.SetActive(true);
        }
    }

    void EnterQinggongState(params object[] args)
    {
        if (args == null || args.Length < 2)
        {
            return;
        }
        QinggongCallbackType type = (QinggongCallbackType)(int)args[0];
        if (type != QinggongCallbackType.StateChange)
        {
            return;
        }
        QinggongInfo info = args[1] as QinggongInfo;
        if (info == null)
        {
            return;
        }
        QinggongStage stage = info.type;

        // Entering any stage except Sprint hides the blob shadow, under the same realtime-shadow
        // condition.
        if (stage != QinggongStage.Sprint && !ObjectManager.openRealtimeShadowForMain && mDynamicUnit.blobShadow != null)
        {
            mDynamicUnit.blobShadow.SetActive(false);
        }
    }

    protected void ReleaseYMoveControl()
    {
        if (mDynamicUnit.yMoveControl != null)
        {
            mDynamicUnit.yMoveControl.qinggongCallback.RemoveCalls(EndQinggong);
            mDynamicUnit.yMoveControl.qinggongCallback.RemoveCalls(EnterQinggongState);
        }
    }

    private void OnEscortMemberChangeCallBack(params object[] args)
    {
        TeamMemeberRecordItem mri = args[0] as TeamMemeberRecordItem;
        if (mri != null && mri.memName.Equals(Name))
        {
            if (mDynamicUnit != null)
            {
                int m = 7;
            }
        }
    }

    /// <summary>
    /// 角色队伍改变发生
    /// </summary>
    /// <param name="args">args[0]：TeamMemeberRecordItem 队员信息item</param>
    private void OnMemberChangeCallBack(params object[] args)
    {
        TeamMemeberRecordItem mri = args[0] as TeamMemeberRecordItem;
        // Only sets isTeammate to true when the changed member's name matches this player; nothing
        // in this class sets it back to false.
        if (mri != null && mri.memName.Equals(Name))
        {
            if (mDynamicUnit != null)
            {
                mDynamicUnit.isTeammate = true;
            }
        }
    }

    public static bool IsEscortLeaderForRole(CGameObject obj)
    {
        // Non-player objects always return false.
        if(obj is CPlayerObject)
            return obj.IsEscortLeader();
        return false;
    }
}
