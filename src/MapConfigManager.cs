/*
 * Answers map questions from template tables: nation and display names by scene, a scene's special
 * points, tag names and map properties. It also rotates a 2D position by the current scene's
 * camera angle. Scene lookups go through GetSceneIDComparisionData, keyed by the scene id as a
 * string.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapConfigManager
{
    public static int QueryNationIdBySceneId(int sceneId)
    {
        return TemplateManager.GetTemplateData<NationSceneData>().GetNationIDBySceneID(sceneId);
    }

    public static string GetNationNameAndSceneNameBySceneId(int sceneid)
    {
        string name = TextManager.GetNameString(GetSceneIDComparisionData(sceneid).Name);
        return name;
    }

    /// <summary>
    /// 根绝地图IDsceneId 获取地图具体信息
    /// </summary>
    public static SceneIdComparision GetSceneIDComparisionData(int sceneId)
    {
        SceneIdComparisionData templateData = TemplateManager.GetTemplateData<SceneIdComparisionData>();
        if (templateData != null)
        {
            if (templateData.HasTemplate(sceneId.ToString()))
            {
                return templateData.GetTemplate(sceneId.ToString());
            }
        }
        return null;
    }

    public static List<SpecialPoint> GetSpecialPointListByType(int sceneId, int type)
    {
        // Returns an empty list, not null, when the scene has no record.
        List<SpecialPoint> SpecialPointList = new List<SpecialPoint>();
        SceneIdComparision tpl = GetSceneIDComparisionData(sceneId);
        if (tpl != null)
        {
            foreach (SpecialPoint p in tpl.SpecialPoints)
            {
                if (p.Type == type)
                {
                    SpecialPointList.Add(p);
                }
            }
        }
        return SpecialPointList;
    }

    public static Vector2 GetPosAfterCameraRotate(Vector2 pos)
    {
        SceneConfig sceneInfo = SceneConfigManager.GetCameraInfo(GameSceneManager.mstrSceneID);

        // With no camera config for the current scene, the result is (0,0) rather than the input.
        if (sceneInfo == null)
        {
            return Vector2.zero;
        }

        Vector2 posResult;
        posResult = new Vector2();
        // This is standard rotation by the camera's rotate angle in degrees: with 90, (1,0)
        // becomes (0,1).
        float rad = sceneInfo.rotate * Mathf.Deg2Rad;
        posResult.x = pos.x * Mathf.Cos(rad) - pos.y * Mathf.Sin(rad);
        posResult.y = pos.x * Mathf.Sin(rad) + pos.y * Mathf.Cos(rad);
        return posResult;
    }


    public static string GetTagNameByTypeAndSceneID(int sceneid, int type)
    {
        string defalutName = string.Empty;
        // Only type 4 has a fallback name; other types fall back to an empty string. When the
        // scene has a point of that type, the first matching point's Tag is used instead.
        if (type == 4)
        {
            defalutName = TextManager.GetUIString("MapTag04");
        }
        if (GetSpecialPointListByType(sceneid, type).Count <= 0)
        {
            return defalutName;
        }
        SpecialPoint p = GetSpecialPointListByType(sceneid, type)[0];
        string name = TextManager.GetUIString(p.Tag);
        return name;
    }

    public static string getNationNameByRegionID(int regionId)
    {
        NationNameData tpl = TemplateManager.GetTemplateData<NationNameData>();
        // Returns the first nation, in GetAll order, whose regionID parses to a number above
        // regionId, or null if none does. int.Parse throws on a non-numeric regionID.
        foreach (NationNameTemplate tempNation in tpl.GetAll())
        {
            if (int.Parse(tempNation.regionID) > regionId)
            {
                return TextManager.GetNameString(tempNation.name);
            }
        }
        return null;
    }

    public static MapProperty GetMapProperty(string regionID, int index = 0)
    {
        // A non-zero index selects a variant key: "12" with index 3 looks up "12_3".
        if (index != 0)
            regionID = string.Format("{0}_{1}", regionID, index);

        MapPropertyData tpl = TemplateManager.GetTemplateData<MapPropertyData>();
        if (tpl && tpl.HasTemplate(regionID))
            return tpl.GetTemplate(regionID);

        return null;
    }
}
