/*
 * Picks skill targets for the local role from ObjectManager.CanBeAttackObjects by chaining list
 * filters. FindCanAttackObj filters for enemies, then range, then a frontal angle, then a type
 * priority, and finally takes the nearest. FindCanCureObj filters by range and then takes the
 * lowest HP. Distances and angles are measured from ObjectManager.mRole. With no role, each filter
 * returns an empty list, passes the list through or returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDetermination
{
    /// <summary>
    /// Read once from game config when the type is initialised, and parsed to an int.
    /// </summary>
    public static int PlayersProtectionRating = UtilTools.IntParse(GameConfigManager.GetConfigDataById("PlayersProtectionRating"));
    public static CGameObject FindCanCureObj(float distance)
    {
        return GetTarByMinHP(GetTarsByDistance(ObjectManager.CanBeAttackObjects,distance));
    }
     
    public static List<CGameObject> GetEnemyList(CGameObject cObj = null)
    {
        return GetTarsWithCamp(ObjectManager.CanBeAttackObjects,MessageDefine.CampRela.NATION_BATTLE_ENEMY,cObj);
    }
     

    public static List<CGameObject> GetProjectileLocalTargets(float distance)
    {
        List<CGameObject> list = GetEnemyList();
        return GetTarsByDistance(list, distance);
    }

    public static CGameObject FindCanAttackObj(float distance)
    {
        List<CGameObject> listGo = GetEnemyList(ObjectManager.mRole);
        listGo = GetTarsByDistance(listGo, distance);
        listGo = GetTarsByMinimumAngle(listGo, 90f);
        listGo = GetTrasWithPriority(listGo);
        return GetTarByShortestDistance(listGo);
    }

    /// <summary>
    /// Keeps objects within distance of the role on the x/z plane, ignoring height and including
    /// the edge. The role itself and nulls are dropped, and with no role the result is empty.
    /// </summary>
    public static List<CGameObject> GetTarsByDistance(List<CGameObject> list, float distance)
    {
        List<CGameObject> listDestTarget = new List<CGameObject>();
        if (list == null)
            return listDestTarget;

        var Data = ObjectManager.mRole;
        if (Data != null)
        {
            var srcPos = Data.Position;
            for (int j = 0, len = list.Count; j < len; j++)
            {
                if (list[j] == null || list[j] == Data)
                    continue;
                // When the role's mbCantAttackNpc flag is false, only objects that
                // CNpcObject.bBattleNpc accepts reach the range check; when it is true this filter
                // is skipped.
                if (!Data.mbCantAttackNpc && !CNpcObject.bBattleNpc(list[j]))
                    continue;
                var destPos = list[j].Position;
                if (MathUtils.Distance2DLessEqual(destPos.x, destPos.z, srcPos.x, srcPos.z, distance))
                {
                    listDestTarget.Add(list[j]);
                }
            }
        }
        return listDestTarget;
    }

    /// <summary>
    /// An object is added when its relation to cObj equals rela, and is added again by a separate
    /// test when its Camp differs from cObj's. Nulls, cObj itself and objects whose mDead is not 0
    /// are skipped. With cObj null the relation is NONE and the camp test is skipped, so an ENEMY
    /// request returns an empty list.
    /// </summary>
    public static List<CGameObject> GetTarsWithCamp(List<CGameObject> list, MessageDefine.CampRela rela, CGameObject cObj)
    {
        List<CGameObject> listDestTarget = new List<CGameObject>();

        for (int i = 0, listLen = list.Count; i < listLen; i++)
        {
            CGameObject tar = list[i];
            if (tar == cObj)
            {
                continue;
            }

            if (tar != null && tar.mDead == 0)
            {
                if ( CampManager.GetNationRelaByScene(cObj, tar) == rela )
                {
                    listDestTarget.Add(list[i]);
                }

                if(cObj != null && tar.Camp != cObj.Camp)
                    listDestTarget.Add(list[i]);
            }
        }

        return listDestTarget;
    }

    public static List<CGameObject> GetTarsByMinimumAngle(List<CGameObject> list, float MinAngle)
    {
        List<CGameObject> listAngleTarget = new List<CGameObject>();
        CGameObject Data = ObjectManager.mRole;
        if (Data == null || list == null) return list;
        float minAngle = MinAngle;
        for (int i = 0; i < list.Count; i++)
        {
            CGameObject tar = list[i];
            if (tar != null && tar.mDead == 0)
            {
                Vector3 offset = tar.Position - Data.Position;
                // Vector3.Angle gives 0 to 180 degrees between the role's facing and the direction
                // to the target. The test is strict, so with MinAngle 90 a target straight ahead
                // (0) passes, while one directly to the side (90) or behind fails.
                float angle = Vector3.Angle(Data.Forward, offset);

                if (minAngle > angle)
                {
                    listAngleTarget.Add(tar);
                }
            }
        }
        // When nothing lies in the cone, the input list comes back unchanged, so the angle acts as
        // a preference rather than a hard filter.
        if (listAngleTarget.Count == 0) { return list; }
        return listAngleTarget;
    }

    /// <summary>
    /// Buckets objects by type with the first match winning: player 5, battle NPC 4, boss 3, elite
    /// 2, anything else 1. The key is also written to each object's priority field. Only the
    /// highest bucket is returned; for example, [elite, boss, boss] gives the two bosses, and an
    /// empty input comes back as is.
    /// </summary>
    public static List<CGameObject> GetTrasWithPriority(List<CGameObject> listGo)
    {
        Dictionary<int, List<CGameObject>> tempCgoDic = new Dictionary<int, List<CGameObject>>();
        List<CGameObject> resultList = null;
        CGameObject cgo = null;
        int key = 1;
        for (int i = 0; i < listGo.Count; i++)
        {
            cgo = listGo[i];
            if (CPlayerObject.CObjAsCPlayer(cgo) != null)
            {
                key = 5;
            }
            else if (CNpcObject.bBattleNpc(cgo))
            {
                key = 4;
            }
            else if (CNpcObject.bCheckBoss(cgo))
            {
                key = 3;
            }
            else if (CNpcObject.bCheckElite(cgo))
            {
                key = 2;
            }
            else
            {
                key = 1;
            }
            List<CGameObject> priList = null;

            if (tempCgoDic.TryGetValue(key, out priList))
            {
                cgo.priority = key;
                priList.Add(cgo);
            }
            else
            {
                priList = new List<CGameObject>();
                priList.Add(cgo);
                cgo.priority = key;
                tempCgoDic.Add(key, priList);
            }

        }
        key = 0;
        foreach (var item in tempCgoDic)
        {
            if (item.Key > key)
            {
                key = item.Key;
                resultList = item.Value;
            }
        }

        if (resultList == null || resultList.Count == 0)
        {
            return listGo;
        }

        return resultList;

    }

    public static CGameObject GetTarByShortestDistance(List<CGameObject> list)
    {
        if (ObjectManager.mRole == null) return null;
        CGameObject target = null;
        Vector3 srcPos = ObjectManager.mRole.Position; 
        float shortestDis = float.MaxValue;
        for (int i = 0, len = list.Count; i < len; i++)
        {
            Vector3 destPos = list[i].Position;
            float dis = MathUtils.Distance2D(srcPos.x, srcPos.z, destPos.x, destPos.z);
            // The strict comparison keeps the earliest of equally near objects, and an empty list
            // gives null.
            if (shortestDis > dis)
            {
                target = list[i];
                shortestDis = dis;
            }
        }
        return target;
    }

    public static CGameObject GetTarByMinHP(List<CGameObject> list)
    {
        if (list == null)
            return null;
        CGameObject target = null;
        long minHP = long.MaxValue;
        for (int i = 0, len = list.Count; i < len; i++)
        {
            // Only mDead == 1 is skipped. The lowest mHp wins, the earliest wins ties, and the
            // result is null when nothing qualifies.
            if (list[i].mDead == 1)
                continue;
            if (list[i].mHp < minHP)
            {
                target = list[i];
                minHP = list[i].mHp;
            }
        }
        return target;
    }

    /// <summary>
    /// Asks the role's GetRelationShip and returns NONE when there is no role.
    /// </summary>
    public static MessageDefine.CampRela CheckIsEnemy(CGameObject bObj)
    {
        CRoleObject Data = ObjectManager.mRole;
        if (Data != null)
            return Data.GetRelationShip(bObj);
        return MessageDefine.CampRela.NONE;
    }  
}
