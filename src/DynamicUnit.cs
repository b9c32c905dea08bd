using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A moving unit of the scene (player, NPC, collision block). The scene creates it with
/// <see cref="DynamicUnit(GameScene, Vector3, string, float)"/> and removes it with
/// <see cref="Destroy"/>. On its first frame it loads its instance (<c>res</c>) through
/// <see cref="GameObjectUnit.thridPardResourManager"/> and reports it to the listeners; every frame
/// it then walks towards its target, lets the y-move control (jump, qinggong) place it in height
/// and turns towards its wanted yaw. Orientations are in radians, like the server's.
/// </summary>
public class DynamicUnit : GameObjectUnit
{
    public delegate void MoveListener(bool moving);

    static int sNextCreateID = 1;
    static readonly List<DynamicUnit> sUnits = new List<DynamicUnit>();
    static DynamicUnit sMainUnit;

    public Action createInsListener;
    public Action destroyInsListener;
    public Action createFbxListene;
    public Action destroyFbxListene;
    public Action<bool> activeListener;
    public MoveListener moveListener;
    public Action pathEndListener;
    public Action<Vector3> pathInterruptedListener;
    public Action<Vector3> pathNextPointListener;
    public Action<bool> pathFindOkListener;

    public GameScene scene;
    public readonly int createID;
    public YMoveControl yMoveControl;
    public GameObject blobShadow;
    public FBXType fbxType = FBXType.None;
    /// <summary>Blocking map cells (column, row) of this unit's custom collision.</summary>
    public int[,] grids;
    public int MoveType;

    public float speed;
    public float lerpRotation = 0.1f;
    public float collisionSize;
    public float pathFindOffset;
    public float CanMoveHeight = 1f;
    public float canWallUpHeight = 3f;
    public float ModelHeight = 2f;

    public bool moving;
    public bool isCollider;
    public bool hasCollision;
    public bool dontComputeCollision;
    public bool isEnemy;
    public bool isCamp;
    public bool isPartner;
    public bool isMainPartner;
    public bool isTeammate;
    public bool isDoorOrSafeNpc;
    public bool isRideMount;
    public bool isFaceToWall;
    public bool canQinggong;
    public bool canSwim;
    public bool Dead;
    public bool hasFBXIns;
    public bool needCached;
    public bool visible = true;
    public bool underwater;

    public Vector3 target;
    public Vector3 pathFindTarget;
    public Vector3 normalStep;

    readonly string mRes;
    Vector3 mPosition;
    Quaternion mRotation = Quaternion.identity;
    float mWantedYaw;
    bool mTurning;
    bool mOnPath;
    bool mPathPointPending;
    bool mPathUseOffset;
    bool mLoadStarted;
    bool mDestroyed;
    bool mCustomCollision;
    float mCullingDistance;

    public DynamicUnit(GameScene scene, Vector3 position, string res, float collisionSize)
    {
        this.scene = scene;
        this.mRes = res;
        this.mPosition = position;
        this.collisionSize = collisionSize;
        createID = sNextCreateID++;
        sUnits.Add(this);
        Ticker.Ensure();
    }

    public Vector3 position
    {
        get { return mPosition; }
        set
        {
            mPosition = value;
            if (ins != null) ins.transform.position = value;
        }
    }

    public Quaternion rotation
    {
        get { return mRotation; }
        set
        {
            mRotation = value;
            mTurning = false;
            if (ins != null) ins.transform.rotation = value;
        }
    }

    /// <summary>Marks this unit as the player's own; culling distances are measured from it.</summary>
    public void AsMainUint()
    {
        sMainUnit = this;
    }

    public bool BelongTosPlayer()
    {
        return dynamicUnitType == DynamicUnitType.Player || dynamicUnitType == DynamicUnitType.LowPlayer;
    }

    public void InitYMoveControl(QinggongInfo[] infos, bool isRole)
    {
        if (yMoveControl != null) yMoveControl.Release();
        yMoveControl = new YMoveControl();
        yMoveControl.Init(this, isRole, infos);
    }

    public void SetCullingDistance(float distance)
    {
        mCullingDistance = distance;
    }

    /// <summary>Turns the blocking grids of this unit on or off (collision blocks of doors and bosses).</summary>
    public void SetCustomCollision(bool on)
    {
        mCustomCollision = on && grids != null && grids.GetLength(0) > 0;
        hasCollision = mCustomCollision;
    }

    /// <summary>Shows the blob shadow only where no real-time shadow is drawn for this unit.</summary>
    public void UpdateShadow()
    {
        if (blobShadow == null && ins != null)
        {
            Transform t = ins.transform.Find("BlobShadow");
            if (t != null) blobShadow = t.gameObject;
        }
        if (blobShadow != null)
        {
            bool realtime = sMainUnit == this ? ObjectManager.openRealtimeShadowForMain : ObjectManager.openRealtimeShadowForNPC;
            blobShadow.SetActive(!realtime);
        }
    }

    /// <summary>The scene data of this stand-in carries no water surfaces, so the unit is never under water.</summary>
    public void OnWater()
    {
        underwater = false;
    }

    /// <summary>Path lines are only drawn in the editor; nothing to hide here.</summary>
    public void FinishShowPaths()
    {
    }

    public void UpdateRotationX(bool reset)
    {
        if (reset) rotation = Quaternion.Euler(0f, mRotation.eulerAngles.y, 0f);
    }

    public void SetRotation(Quaternion rot)
    {
        rotation = rot;
    }

    /// <summary>Turns to <paramref name="radians"/> (yaw), smoothly by lerpRotation per frame when <paramref name="smooth"/>.</summary>
    public void RotaionY(float radians, bool smooth)
    {
        mWantedYaw = radians * Mathf.Rad2Deg;
        if (smooth)
            mTurning = true;
        else
            rotation = Quaternion.Euler(0f, mWantedYaw, 0f);
    }

    /// <summary>Turns towards <paramref name="pos"/> and returns that yaw in radians.</summary>
    public float LookAt(Vector3 pos)
    {
        Vector3 d = pos - mPosition;
        if (Mathf.Abs(d.x) < 0.0001f && Mathf.Abs(d.z) < 0.0001f)
            return mRotation.eulerAngles.y * Mathf.Deg2Rad;
        float yaw = Mathf.Atan2(d.x, d.z);
        RotaionY(yaw, true);
        return yaw;
    }

    public void OnLocation(Vector3 pos, float orient)
    {
        Stop();
        position = pos;
        RotaionY(orient, false);
    }

    public void MoveToPosByPos(Vector3 pos)
    {
        Stop();
        position = pos;
    }

    /// <summary>Walks to <paramref name="dest"/>; faces it when <paramref name="rotate"/>, keeps to the ground when <paramref name="sampleHeight"/>.</summary>
    public void Move(Vector3 dest, float moveSpeed, bool rotate = true, bool sampleHeight = true)
    {
        mOnPath = false;
        StartMove(dest, moveSpeed, rotate);
    }

    /// <summary>Slides to <paramref name="dest"/> without turning (knock-back, server pushes).</summary>
    public void MoveToPos(Vector3 dest, float moveSpeed)
    {
        mOnPath = false;
        StartMove(dest, moveSpeed, false);
    }

    /// <summary>Slides <paramref name="dist"/> along the current facing.</summary>
    public void MoveToPos(float dist, float moveSpeed)
    {
        MoveToPos(mPosition + mRotation * Vector3.forward * dist, moveSpeed);
    }

    /// <summary>
    /// Walks to <paramref name="dest"/>. The stand-in scene has no way-point graph, so the path is the
    /// reachable part of the straight line; it stops pathFindOffset short of the target when
    /// <paramref name="useOffset"/>. <paramref name="searchRange"/> is the graph search limit and has no
    /// use on a straight line.
    /// </summary>
    public void FindPathMove(Vector3 dest, float moveSpeed, bool useOffset = false, int searchRange = 0)
    {
        pathFindTarget = dest;
        bool blocked, blockedTurn;
        Vector3 end = TryMove(dest, out blocked, out blockedTurn);
        bool ok = !blocked;
        if (pathFindOkListener != null) pathFindOkListener(ok);
        if (!ok)
        {
            if (pathInterruptedListener != null) pathInterruptedListener(mPosition);
            return;
        }
        // The callers set pathFindOffset after this call, so the walk reads it as it goes (Tick).
        mPathUseOffset = useOffset;
        StartMove(end, moveSpeed, true);
        mOnPath = true;
        // Reported on the walk's first frame, as a path search answers after the caller has set its listeners.
        mPathPointPending = true;
    }

    /// <summary>
    /// Returns how far towards <paramref name="dest"/> the unit can walk on the scene's walkable grid.
    /// <paramref name="blockedMove"/>: no step is possible; <paramref name="blockedTurn"/>: the way is cut
    /// short (facing a wall). With <paramref name="sampleHeight"/> the point is put on the ground;
    /// <paramref name="checkUnits"/> also stops at other units' collision blocks.
    /// </summary>
    public Vector3 TryMove(Vector3 dest, out bool blockedMove, out bool blockedTurn, bool sampleHeight = true, bool checkUnits = true)
    {
        blockedMove = false;
        blockedTurn = false;
        Vector3 from = mPosition;
        Vector3 d = dest - from;
        d.y = 0f;
        float len = d.magnitude;
        Vector3 result = dest;
        if (scene != null && len > 0.0001f)
        {
            const float step = 0.25f;
            Vector3 dir = d / len;
            Vector3 last = from;
            for (float s = step; ; s += step)
            {
                float t = Mathf.Min(s, len);
                Vector3 p = from + dir * t;
                if (!scene.isValidWalkForStaticGrid(p, collisionSize) || (checkUnits && !dontComputeCollision && HitsBlock(p)))
                {
                    blockedTurn = true;
                    blockedMove = t <= step;
                    result = last;
                    break;
                }
                last = p;
                if (t >= len) break;
            }
        }
        if (sampleHeight && scene != null) result.y = scene.SampleHeight(result, true);
        return result;
    }

    public void Stop()
    {
        mOnPath = false;
        SetMoving(false);
    }

    /// <summary>Removes the unit from the scene: the model and instance go, listeners hear of it first (when notify).</summary>
    public void Destroy(bool notify = true)
    {
        if (mDestroyed) return;
        mDestroyed = true;
        Stop();
        sUnits.Remove(this);
        if (sMainUnit == this) sMainUnit = null;
        if (ins != null)
        {
            if (notify && hasFBXIns && destroyFbxListene != null) destroyFbxListene();
            if (notify && destroyInsListener != null) destroyInsListener();
            if (ins != null) UnityEngine.Object.Destroy(ins);
            ins = null;
        }
        if (yMoveControl != null) yMoveControl.Release();
        yMoveControl = null;
    }

    void StartMove(Vector3 dest, float moveSpeed, bool faceTarget)
    {
        target = dest;
        if (moveSpeed > 0f) speed = moveSpeed;
        Vector3 d = dest - mPosition;
        d.y = 0f;
        normalStep = d.sqrMagnitude > 0f ? d.normalized : Vector3.zero;
        if (faceTarget && normalStep != Vector3.zero) RotaionY(Mathf.Atan2(d.x, d.z), true);
        SetMoving(true);
    }

    void SetMoving(bool isMoving)
    {
        if (moving == isMoving) return;
        moving = isMoving;
        if (moveListener != null) moveListener(isMoving);
    }

    bool HitsBlock(Vector3 p)
    {
        float size = GameSceneManager.fGridSize;
        if (size <= 0f)
            return false;
        int col = Mathf.FloorToInt((p.x - GameSceneManager.GSP.x) / size);
        int row = Mathf.FloorToInt((p.z - GameSceneManager.GSP.z) / size);
        for (int i = 0; i < sUnits.Count; i++)
        {
            DynamicUnit u = sUnits[i];
            if (u == this || !u.mCustomCollision) continue;
            for (int g = 0; g < u.grids.GetLength(0); g++)
            {
                if (u.grids[g, 0] == col && u.grids[g, 1] == row) return true;
            }
        }
        return false;
    }

    void LoadInstance()
    {
        mLoadStarted = true;
        if (thridPardResourManager != null && !string.IsNullOrEmpty(mRes))
            thridPardResourManager(mRes, LoadedWeight.Middle, false, null, delegate (GameObject model, object[] args) { OnInstance(model); });
        else
            OnInstance(null);
    }

    void OnInstance(GameObject model)
    {
        if (mDestroyed)
        {
            if (model != null) UnityEngine.Object.Destroy(model);
            return;
        }
        ins = model != null ? model : new GameObject(string.IsNullOrEmpty(mRes) ? "DynamicUnit" : mRes);
        ins.transform.position = mPosition;
        ins.transform.rotation = mRotation;
        if (createInsListener != null) createInsListener();
        if (activeListener != null) activeListener(visible);
        if (visible && createFbxListene != null) createFbxListene();
    }

    void Tick(float dt)
    {
        if (!mLoadStarted) LoadInstance();

        if (mCullingDistance > 0f && sMainUnit != null && sMainUnit != this)
        {
            Vector3 d = sMainUnit.mPosition - mPosition;
            bool show = d.x * d.x + d.z * d.z <= mCullingDistance * mCullingDistance;
            if (show != visible)
            {
                visible = show;
                if (ins != null) ins.SetActive(show);
                if (activeListener != null) activeListener(show);
            }
        }

        Vector3 pos = mPosition;
        if (mPathPointPending && mOnPath)
        {
            mPathPointPending = false;
            if (pathNextPointListener != null) pathNextPointListener(target);
        }
        if (moving && !Dead)
        {
            Vector3 d = target - pos;
            d.y = 0f;
            float len = d.magnitude;
            float stepLen = speed * dt;
            Vector3 left = pathFindTarget - pos;
            left.y = 0f;
            bool offsetReached = mOnPath && mPathUseOffset && pathFindOffset > 0f && left.magnitude <= pathFindOffset;
            if (offsetReached || len <= stepLen || len < 0.0001f)
            {
                if (!offsetReached)
                {
                    pos.x = target.x;
                    pos.z = target.z;
                }
                mPosition = pos;
                bool onPath = mOnPath;
                Stop();
                // The instance stands at the end before the listeners read it (they report its place).
                if (ins != null) ins.transform.position = mPosition;
                if (onPath && pathEndListener != null) pathEndListener();
                pos = mPosition;
            }
            else
            {
                normalStep = d / len;
                pos += normalStep * stepLen;
            }
        }

        if (yMoveControl != null && scene != null && GameScene.mainScene != null)
            pos = yMoveControl.MineFixedUpdate(pos);
        mPosition = pos;

        if (mTurning)
        {
            Quaternion wanted = Quaternion.Euler(0f, mWantedYaw, 0f);
            mRotation = Quaternion.Slerp(mRotation, wanted, Mathf.Clamp01(lerpRotation));
            if (Quaternion.Angle(mRotation, wanted) < 0.5f)
            {
                mRotation = wanted;
                mTurning = false;
            }
        }

        if (ins != null)
        {
            ins.transform.position = mPosition;
            ins.transform.rotation = mRotation;
        }
    }

    /// <summary>Runs every live unit once per frame.</summary>
    class Ticker : MonoBehaviour
    {
        static Ticker sInstance;

        public static void Ensure()
        {
            if (sInstance != null) return;
            GameObject go = new GameObject("DynamicUnits");
            UnityEngine.Object.DontDestroyOnLoad(go);
            sInstance = go.AddComponent<Ticker>();
        }

        void Update()
        {
            float dt = Time.deltaTime;
            DynamicUnit[] units = sUnits.ToArray();
            for (int i = 0; i < units.Length; i++)
            {
                if (units[i].mDestroyed) continue;
                try
                {
                    units[i].Tick(dt);
                }
                catch (Exception e)
                {
                    LogSystem.LogError("DynamicUnit", e.ToString());
                }
            }
        }
    }
}
