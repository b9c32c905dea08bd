using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine scene of the world: terrain heights, walkable grid, path finding and the units
/// (static scenery and dynamic units) placed in it. Its data comes from Scenes/&lt;id&gt;/Scene.bytes
/// through <see cref="Read"/>. That file is engine art that is not shipped, so every scene reads
/// as an empty, flat one: height 0 on floor 0, walkable everywhere, paths are straight lines.
/// Once read, it streams in over one <see cref="UpdateView"/> and the next one raises <see cref="sceneLoadCompleListener"/>.
/// </summary>
public class GameScene
{
    /// <summary>The scene being played (the last one created and not destroyed).</summary>
    public static GameScene mainScene;
    public static bool isEditor;
    public static bool isPlaying = true;

    public Action sceneLoadCompleListener;
    public TerrainConfig terrainConfig = new TerrainConfig();
    public MapPath mapPath = new MapPath();
    public DetailRenderer detailRenderer;
    public List<GameObjectUnit> units = new List<GameObjectUnit>();
    public Light sunLight;
    public float loadProgress;
    public bool loadTerrainTextureComplate;
    public bool enableDynamicGrid = true;

    readonly List<DynamicUnit> mDynamicUnits = new List<DynamicUnit>();
    readonly GameObject mRoot;
    bool mRead;
    bool mLoadReported;
    bool mDestroyed;

    public GameScene(bool editor)
    {
        isEditor = editor;
        mainScene = this;
        mRoot = new GameObject("GameScene");
        GameObject sun = new GameObject("SunLight");
        sun.transform.SetParent(mRoot.transform);
        sunLight = sun.AddComponent<Light>();
        sunLight.type = LightType.Directional;
    }

    public Camera mainCamera
    {
        get { return Camera.main; }
    }

    /// <summary>Reads the scene file. Its layout is the engine's own; nothing of it is kept, the scene stays empty.</summary>
    public void Read(byte[] bytes)
    {
        mRead = true;
        loadProgress = 0f;
    }

    /// <summary>Called every frame with the viewer's position; reports the finished load once.</summary>
    public void UpdateView(Vector3 viewPos)
    {
        if (mDestroyed || !mRead || mLoadReported) return;
        if (loadProgress < 1f) { loadProgress = 1f; return; } // the (empty) scene streams in over one frame
        mLoadReported = true;
        if (sceneLoadCompleListener != null) sceneLoadCompleListener();
    }

    public void UpdateDynamicUnitsPos()
    {
    }

    public void UpdateRegions()
    {
    }

    public void UpdateSkyBox()
    {
    }

    public void DrawGridData()
    {
    }

    public void UpdateImageEffectQuality(object[] args)
    {
    }

    /// <summary>Applies the shadow settings to every dynamic unit.</summary>
    public void UpdateModelShadow()
    {
        for (int i = 0; i < mDynamicUnits.Count; i++) mDynamicUnits[i].UpdateShadow();
    }

    public float SampleHeight(Vector3 pos, bool interpolate = true)
    {
        return 0f;
    }

    public float SampleHeight(Vector3 pos, int floor, bool interpolate)
    {
        return 0f;
    }

    public float SampleHeight(Vector3 pos, out int floor, float canMoveHeight, bool interpolate = true)
    {
        floor = 0;
        return 0f;
    }

    public float SampleHeight(int x, int z, int floor = 0)
    {
        return 0f;
    }

    /// <summary>True when the ground below <paramref name="pos"/> can be dropped onto; <paramref name="floor"/> is that ground's floor.</summary>
    public bool GetFloorCanFlowDown(Vector3 pos, float canMoveHeight, float collisionSize, out int floor)
    {
        floor = 0;
        return true;
    }

    /// <summary>False when something above blocks rising; <paramref name="height"/> is then the highest reachable height.</summary>
    public bool IsValidForUp(Vector3 pos, float canMoveHeight, float modelHeight, out float height)
    {
        height = pos.y;
        return true;
    }

    public bool IsValidForWalk(Vector3 pos)
    {
        return true;
    }

    public bool isValidWalkForStaticGrid(Vector3 pos, float collisionSize)
    {
        return true;
    }

    /// <summary>Creates a dynamic unit at <paramref name="pos"/> (put on the ground when <paramref name="height"/> is negative).</summary>
    public DynamicUnit CreateDynamicUnit(Vector3 pos, string res, float collisionSize, int type, float height = -1f)
    {
        pos.y = height < 0f ? SampleHeight(pos, true) : height;
        DynamicUnit unit = new DynamicUnit(this, pos, res, collisionSize);
        mDynamicUnits.Add(unit);
        return unit;
    }

    public void RemoveDynamicUnit(DynamicUnit unit, bool destroy, bool immediately)
    {
        if (unit == null) return;
        mDynamicUnits.Remove(unit);
        mapPath.SetDynamicCollisionForDynamic(unit, false);
        if (destroy) unit.Destroy();
    }

    /// <summary>Places an already built model as static scenery; <paramref name="onActive"/> gets it when shown.</summary>
    public GameObjectUnit CreateSpecStaticUnit(Vector3 pos, GameObject ins, Action<GameObject> onActive)
    {
        GameObjectUnit unit = new GameObjectUnit();
        unit.ins = ins;
        unit.isStatic = true;
        if (ins != null) ins.transform.position = pos;
        units.Add(unit);
        if (onActive != null) onActive(ins);
        return unit;
    }

    /// <summary>Places a scene function NPC (door, task NPC) named after its id.</summary>
    public GameObjectUnit CreateSpecStaticUnit(TplSceneFuncNpc tpl)
    {
        GameObject ins = new GameObject(tpl.id);
        ins.transform.SetParent(mRoot.transform);
        ins.transform.eulerAngles = new Vector3(0f, tpl.ay, 0f);
        return CreateSpecStaticUnit(new Vector3(tpl.x, tpl.y, tpl.z), ins, null);
    }

    public GameObjectUnit FindUnit(string name)
    {
        for (int i = 0; i < units.Count; i++)
            if (units[i].ins != null && units[i].ins.name == name) return units[i];
        return null;
    }

    /// <summary>Removes the units and the scene's objects. The units' owners are not called back: the game
    /// releases its objects (ObjectManager.Release) before it destroys the scene (GameUnity.ClearGamingState).</summary>
    public void Destroy()
    {
        if (mDestroyed) return;
        mDestroyed = true;
        foreach (DynamicUnit unit in mDynamicUnits.ToArray()) unit.Destroy(false);
        mDynamicUnits.Clear();
        for (int i = 0; i < units.Count; i++)
            if (units[i].ins != null) UnityEngine.Object.Destroy(units[i].ins);
        units.Clear();
        UnityEngine.Object.Destroy(mRoot);
        sceneLoadCompleListener = null;
        if (mainScene == this) mainScene = null;
    }

    /// <summary>Path finding on the scene's walkable grid.</summary>
    public class MapPath
    {
        public Action pathFindFaildBack;
        public bool pathFindResult = true;
        readonly HashSet<DynamicUnit> mBlocking = new HashSet<DynamicUnit>();

        /// <summary>Turns the blocking grid of <paramref name="unit"/> on or off.</summary>
        public void SetDynamicCollisionForDynamic(DynamicUnit unit, bool on)
        {
            if (unit == null) return;
            if (on) mBlocking.Add(unit); else mBlocking.Remove(unit);
            unit.SetCustomCollision(on);
        }

        /// <summary>Finds a way from <paramref name="from"/> to <paramref name="to"/>; on an open scene it is the straight line, so the node limit is never reached.</summary>
        public void RequestPaths(Vector3 from, Vector3 to, int searchRange, Action<List<Vector3>> callback, int maxNodes = 0)
        {
            pathFindResult = true;
            if (callback != null) callback(new List<Vector3> { from, to });
        }
    }
}
