/*
 * Selects targets for automatic combat and looting around the player's role in ObjectManager. The
 * private Search methods narrow ObjectManager.CanBeAttackObjects in steps: first to enemies
 * outside safe areas, then to one object type, then to those the role can reach through TryMove
 * within a given distance. The public FindTarget overloads, FindDropItem and GetTargetPosition sit
 * on top of these filters and pick a match, with FindTarget writing its choice back through a ref
 * parameter so that a current target that is still valid is kept. Only pickUpDistance is stored;
 * everything else is read live from ObjectManager on each call.
 */
using System.Collections.Generic;
using Galletro.Client;
using Galletro.Client.Core;
using UnityEngine;

public class HangUpFinding
{
    float pickUpDistance;//怪物掉落物品捡取距离

    /// <summary>
    /// FloatParse receives the ItemPickupDistance config string with 3 as its second argument; the
    /// value is read once here, so config changes made after construction are not seen.
    /// </summary>
    public HangUpFinding()
    { pickUpDistance = UtilTools.FloatParse(GameConfigManager.GetConfigDataById("ItemPickupDistance"), 3); }

    /// <summary>
    /// 目标是否存在，死亡返回false
    /// </summary>
    bool Exist(CGameObject obj, float searchDistance = 0)
    {
        if (obj == null ) return false;
        if (obj.mDynamicUnit == null) return false;
        if (obj.mDead == 1) return false;
        if (obj.mFBX == null || false == obj.mFBX.activeSelf) return false;

        // A searchDistance of 0 or less, which is the default, skips the range test, so the
        // one-argument call in the second FindTarget tests only that the object is alive.
        if (searchDistance > 0 && MathUtils.Distance2D(ObjectManager.mRole.Position, obj.Position) > searchDistance) return false;
        CGameObject tmp = null; 
        // The object must still be registered under its mstrIdent, and the relation is tested on
        // the registered instance; any relation other than NATION_BATTLE_FRIEND counts as present.
        if (!ObjectManager.mObjects.TryGetValue(obj.mstrIdent, out tmp))
            return false;
        else
            return ObjectManager.mRole.GetRelationShip(tmp) != MessageDefine.CampRela.NATION_BATTLE_FRIEND;
    }

    /// <summary>
    /// 判断是否能攻击到目标
    /// </summary>
    bool CanAttack(CGameObject targetObj, float attackDistance)
    {
        // Callers need a role whose mDynamicUnit is set, because TryMove is called on it below.
        if (null == ObjectManager.mRole) return false;
        if (null == targetObj) return false;
        if (targetObj.mDynamicUnit == null || null == targetObj.mDynamicUnit.ins) return false;

        bool blocked =false; bool outLimit = false;
        // The point that TryMove returns is treated as where the role would stop when heading for
        // the target. The target counts as reachable only when that stop point lies within
        // attackDistance of it, so a path that stops short fails.
        var des = ObjectManager.mRole.mDynamicUnit.TryMove(targetObj.Position, out blocked, out outLimit , true, false);
        if (MathUtils.Distance2D(targetObj.Position, des) <= attackDistance) return true;
        else return false;
    }

    /// <summary>
    /// 获取挂机范围能攻击到目标的所有目标
    /// </summary>
    List<CGameObject> SearchCanAttackList()
    {
        List<CGameObject> canTarget = new List<CGameObject>();
        if (null == ObjectManager.mRole) return canTarget;
        // Keeps objects that are NATION_BATTLE_ENEMY to the role, stand outside a safe area by
        // CheckSafeArea, and have CantBeAttack set; null slots are skipped. With no role, an empty
        // list is returned rather than null.
        List<CGameObject> objList = ObjectManager.CanBeAttackObjects;
        for (int i = 0, length = objList.Count; i < length; ++i)
        {
            if (objList[i] != null && ObjectManager.mRole.GetRelationShip(objList[i]) == MessageDefine.CampRela.NATION_BATTLE_ENEMY
                && false == ObjectManager.mRole.CheckSafeArea(objList[i].Position)
                && objList[i].CantBeAttack)
            {
                canTarget.Add(objList[i]);
            }
        }
        return canTarget;
    }

    /// <summary>
    /// 获取挂机范围内可攻击的指定类型对象
    /// </summary>
    List<CGameObject> SearchCanAttackListType(CGameObject.OBJECT_TYPES_ENUM type)
    {
        List<CGameObject> result = new List<CGameObject>();
        // Every call re-runs the full scan in SearchCanAttackList and then filters on miType.
        List<CGameObject> objList = SearchCanAttackList();
        for (int i = 0, length = objList.Count; i < length; ++i)
        {
            if (objList[i] != null && type == objList[i].miType)
            {
                result.Add(objList[i]);
            }
        }

        return result;
    }

    /// <summary>
    /// 指定类型，根据技能的攻击距离攻击目标
    /// </summary>
    List<CGameObject> SearchCanDirectlyAttackListType(CGameObject.OBJECT_TYPES_ENUM type, float distance)
    {
        // Chains the relation and type filters with the reach test in CanAttack, so each candidate
        // costs one TryMove.
        List<CGameObject> canAttakObjList = SearchCanAttackListType(type);
        List<CGameObject> canDirectlyAttakObjList = new List<CGameObject>();
        for (int i = 0, length = canAttakObjList.Count; i < length; ++i)
        {
            if (canAttakObjList[i] != null && CanAttack(canAttakObjList[i], distance))
                canDirectlyAttakObjList.Add(canAttakObjList[i]);
        }

        return canDirectlyAttakObjList;
    }

    public void FindTarget(float outsightDistance, float searchDistance, float attackDistance, CGameObject.OBJECT_TYPES_ENUM type, ref CGameObject target)
    {
        // A current target that still exists within searchDistance is kept and no search runs.
        // Otherwise target is cleared first, so it stays null when no candidate qualifies.
        if ( Exist(target , searchDistance) ) return;
        target = null;
        // searchDistance is the reach limit passed to CanAttack here.
        List<CGameObject> obstList = SearchCanDirectlyAttackListType(type, searchDistance);

        // dis starts at searchDistance, so a candidate is taken only if its stop point is strictly
        // nearer than that, and each later candidate must beat the best so far.
        float dis = searchDistance;
        if (type == CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
        {
            // NPC candidates are narrowed in two steps, and each step applies only when it finds
            // something: first to NpcType 3, then within that to NpcType 2. With types 1, 2 and 3
            // present, only the type 3 ones remain, because the second step then finds no type 2.
            // With only types 1 and 2, the type 2 ones remain. The cast needs every NPC entry to
            // be a CNpcObject.
            var npcList = obstList.FindAll(x => { return (x as CNpcObject).mNpcInfo.NpcType == 3; });
            if (npcList.Count > 0) obstList = npcList;
            

            var bossList = obstList.FindAll(x => { return (x as CNpcObject).mNpcInfo.NpcType == 2; });
            if (bossList.Count > 0) obstList = bossList;
        }

        foreach (var item in obstList)
        {
            bool blocked = false; bool outLimit = false;
            // Ranking uses the distance from the role to the TryMove stop point, not to the target
            // itself, so a target behind an obstacle ranks by how close the role can get.
            var des = ObjectManager.mRole.mDynamicUnit.TryMove(item.Position, out blocked, out outLimit, true, false);
            var temp = MathUtils.Distance2D(ObjectManager.mRole.Position, des);
            if (temp < dis)
            {
                dis = temp;
                target = item;
            }
        }
    }

    //返回值含义： 当前主角战斗状况。 新目标进入战斗回复主角状态
    //0 已在战斗状态，保持正常
    //-1  非战斗状态
    //1 非战斗状态，主角会把新目标置为战斗目标
    public int FindTarget(float attackDistance, CGameObject.OBJECT_TYPES_ENUM type, ref CGameObject target)
    {
        // Exist is called without a range, so only liveness decides whether the current target is
        // kept; the range is checked right after against attackDistance.
        if (null == ObjectManager.mRole) return -1;

        if (Exist(target))
        {
            if (MathUtils.Distance2D(ObjectManager.mRole.Position, target.Position) <= attackDistance) return 0;
            else
            {
                // An out-of-range target is dropped and the method calls itself once. On that call
                // target is null, so Exist fails and the search branch runs.
                target = null;
                return FindTarget(attackDistance, type, ref target);
            }
        }
        else
        {
            target = null;
            // The reach test already uses attackDistance, and the loop below also requires the
            // straight distance from the role to be within it.
            List<CGameObject> obstList = SearchCanDirectlyAttackListType(type, attackDistance);
            int obstNum = obstList.Count;
            if (obstNum > 0)
            {
                for (int i = 0; i < obstNum; i++)
                {
                    float temp = MathUtils.Distance2D(ObjectManager.mRole.Position, obstList[i].Position);
                    if (temp <= attackDistance)
                    {
                        // target is assigned before Exist is checked. If every in-range candidate
                        // fails Exist, the method returns -1 with target left on the last such
                        // candidate.
                        target = obstList[i];
                        // The first candidate in list order that passes wins, not the nearest one.
                        if (Exist(target)) return 1;
                    }
                }
                return -1;
            }
            else return -1;
        }
    }

    public ItemPickUp FindDropItem(float searchDistance)
    {
        // Returns null when there is no role, no movement unit, or no item in
        // ItemPickUp.StaticList.
        if(ObjectManager.mRole == null || ObjectManager.mRole.mDynamicUnit == null)
        {
            return null;
        }
        if (null == ItemPickUp.StaticList) return null;
        int length = ItemPickUp.StaticList.Count;
        if (length <= 0) return null;

        ItemPickUp target = null;
        // All TryMove calls share these flags, and their values are never inspected.
        bool blocked = false; bool outLimit = false;
        for (int i = 0; i < length; i++)
        {
            ItemPickUp item = ItemPickUp.StaticList[i];
            // Only items whose pickup delay has run out and that carry pickup data are considered.
            if (item != null && item.mfDelayPickup <= 0f && item.mPickUpData != null)
            {
                // Type 1 items skip the bag check. Other types need package data, item info and at
                // least one free bag slot, and a warning is logged for each one skipped.
                if (item.mPickUpData.type == 1)
                {//金币直接捡取
                    var des = ObjectManager.mRole.mDynamicUnit.TryMove(item.transform.position, out blocked, out outLimit, true, false);
                    // An item counts only if the role's TryMove stop point lies within
                    // pickUpDistance of it. Among those, searchDistance is lowered to each new
                    // best distance: with a limit of 10 and stop distances of 6 then 4, the second
                    // item wins and the limit ends at 4.
                    if (MathUtils.Distance2DLessEqual(des, item.transform.position, pickUpDistance))
                    {
                        var temp = MathUtils.Distance2D(ObjectManager.mRole.Position, des);
                        if (temp < searchDistance)
                        {
                            searchDistance = temp;
                            target = item;
                        }
                    }
                }
                else
                {//判断捡取道具是否为背包空间
                    // Package data is fetched again for every item that is not type 1.
                    PackageDataView data = ObjectManager.mRole.GetPackageItemData();
                    if (null != data && null != item.mPickUpData.iInfo)
                    {
                        if (data.packageViewProp.FreePackBoxCount > 0)
                        {
                            var des = ObjectManager.mRole.mDynamicUnit.TryMove(item.transform.position, out blocked, out outLimit, true, false);
                            if (MathUtils.Distance2DLessEqual(des, item.transform.position, pickUpDistance))
                            {
                                var temp = MathUtils.Distance2D(ObjectManager.mRole.Position, des);
                                if (temp < searchDistance)
                                {
                                    searchDistance = temp;
                                    target = item;
                                }
                            }
                        }
                        else
                            LogSystem.LogWarning("FindDropItem PackageDataManager FreePackBoxCount <= 0,type:", item.mPickUpData.iInfo.strScript);
                    }
                    else
                        LogSystem.LogWarning("FindDropItem PackageDataManager GetPackageItemDataByType failed,type:", item.mPickUpData.iInfo.strScript);
                }
            }
        }

        return target;
    }

    public Vector3 GetTargetPosition(float searchDistance, CGameObject.OBJECT_TYPES_ENUM type)
    {
        // This is the same value that HangUpTargetUnit starts its positions with; it is returned
        // when there is no role or no candidate of the type.
        Vector3 position = Config.Vector3NULL;
        if (null == ObjectManager.mRole) return position;
        // Candidates here are not tested for reach, only for relation, safe area and type.
        List<CGameObject> obstList = SearchCanAttackListType(type);
        int obstNum = obstList.Count;
        if (obstNum > 0)
        {
            float dis = searchDistance;
            // The first candidate's position is the fallback, so a position is returned even when
            // every candidate lies beyond searchDistance. For example, with one enemy at 30 and a
            // searchDistance of 20, its position is still returned; a nearer candidate under the
            // limit replaces it.
            position = obstList[0].Position;
            for (int i = 0; i < obstNum; ++i)
            {
                if (obstList[i] != null)
                {
                    var temp = MathUtils.Distance2D(ObjectManager.mRole.Position, obstList[i].Position);
                    if (temp < dis)
                    {
                        dis = temp;
                        position = obstList[i].Position;
                    }
                }
            }
        }

        return position;
    }
}
