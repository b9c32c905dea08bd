using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drives a large map image of the current scene: places the role's sprite on it, turns world
/// positions into map positions (MapProperty of the scene's region, variant <c>index</c>), and on
/// a click draws a dotted route to the clicked place and sends the role there.
/// </summary>
public class BigmapController
{
    const float RouteDotSpacing = 12f;

    public GameObject player;
    public GameObject mousePos;

    readonly GameObject mMap;
    readonly List<GameObject> mRoutePoints = new List<GameObject>();
    readonly float mRate = 1f;
    readonly Vector2 mOffset;

    public BigmapController(GameObject map, int index)
    {
        mMap = map;
        SceneIdComparision sceneData = MapConfigManager.GetSceneIDComparisionData(GameSceneManager.sceneID);
        MapProperty property = sceneData != null ? MapConfigManager.GetMapProperty(sceneData.RegionId, index) : null;
        if (property != null)
        {
            mRate = property.scaleToReal != 0f ? property.scaleToReal : 1f;
            mOffset = new Vector2(property.offsetX, property.offsetY);
        }
        player = Mark("player");
        mousePos = Mark("mousePos");
        mousePos.SetActive(false);
        UpdateRoleSpritePos();
    }

    GameObject Mark(string name)
    {
        Transform t = mMap != null ? mMap.transform.Find(name) : null;
        if (t != null) return t.gameObject;
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (mMap != null) go.transform.SetParent(mMap.transform, false);
        return go;
    }

    /// <summary>Map position (on the map image) of world position <paramref name="world"/>.</summary>
    public Vector3 TranslateVecter(Vector3 world)
    {
        Vector2 p = MapConfigManager.GetPosAfterCameraRotate(new Vector2(world.x, world.z)) / mRate + mOffset;
        return new Vector3(p.x, p.y, 0f);
    }

    /// <summary>World position (ground) of map position <paramref name="map"/>; the inverse of TranslateVecter.</summary>
    Vector3 MapToWorld(Vector2 map)
    {
        SceneConfig info = SceneConfigManager.GetCameraInfo(GameSceneManager.mstrSceneID);
        Vector2 p = (map - mOffset) * mRate;
        float rad = info != null ? -info.rotate * Mathf.Deg2Rad : 0f;
        return new Vector3(p.x * Mathf.Cos(rad) - p.y * Mathf.Sin(rad), 0f, p.x * Mathf.Sin(rad) + p.y * Mathf.Cos(rad));
    }

    public void UpdateRoleSpritePos()
    {
        if (player == null || ObjectManager.mRole == null) return;
        player.transform.localPosition = TranslateVecter(ObjectManager.mRole.Position);
    }

    /// <summary>Draws the route from the role to <paramref name="target"/>; with <paramref name="move"/> the role also walks there.</summary>
    public void CreateRoute(Vector3 target, bool move = false)
    {
        ClearRoutePoint(false);
        if (ObjectManager.mRole == null) return;
        Vector3 from = TranslateVecter(ObjectManager.mRole.Position);
        Vector3 to = TranslateVecter(target);
        int dots = (int)(Vector3.Distance(from, to) / RouteDotSpacing);
        for (int i = 1; i < dots; i++)
        {
            GameObject dot = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_MapRoute);
            if (dot == null) break;
            dot.transform.SetParent(mMap.transform, false);
            dot.transform.localPosition = Vector3.Lerp(from, to, (float)i / dots);
            dot.SetActive(true);
            mRoutePoints.Add(dot);
        }
        mousePos.SetActive(true);
        mousePos.transform.localPosition = to;
        if (move) FindRoadTool.FindPath(GameSceneManager.sceneID.ToString(), target);
    }

    /// <summary>Removes the route dots; <paramref name="keepMark"/> false also hides the target mark.</summary>
    public void ClearRoutePoint(bool keepMark)
    {
        for (int i = 0; i < mRoutePoints.Count; i++)
            if (mRoutePoints[i] != null) PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_MapRoute, mRoutePoints[i]);
        mRoutePoints.Clear();
        if (!keepMark && mousePos != null) mousePos.SetActive(false);
    }

    /// <summary>A click on the map: the role goes to the clicked place.</summary>
    public void PointerDown(PointerEventData evt)
    {
        if (mMap == null || evt == null) return;
        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(mMap.transform as RectTransform, evt.position, null, out local)) return;
        Vector3 world = MapToWorld(local);
        if (GameSceneManager.scene != null) world.y = GameSceneManager.scene.SampleHeight(world, true);
        CreateRoute(world, true);
    }
}
