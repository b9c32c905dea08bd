/*
 * Decides whether one game object should treat another as friend or enemy, using the attack rule
 * of the current scene. GetSceneType reads the scene's AttackType property. GetNationRelaByScene
 * first screens out nulls, self, objects that are neither player nor NPC, and function NPCs. It
 * then applies one rule per scene type, answering through the private helpers that compare nation,
 * guild, team, camp or the scene's own Nation property. Nothing is stored here; every answer is
 * read live from GameSceneManager.mScene and the two objects.
 */
using UnityEngine;

public class CampManager
{
    public enum SceneAttackType
    {
        SCENE_ATTACK_ENEMY = 0,//友方攻击不能,非敌方不受伤害  //普通场景
        SCENE_ATTACK_NO_PLAYER = 1,//玩家不能攻击玩家,玩家能够攻击怪物,怪物能够攻击玩家  //演武/竞技
        SCENE_ATTACK_NO_TEAMMATE = 2,//队友不能攻击队友,非队友能攻击队友  //战场
        SCENE_ATTACK_NO_FACTION = 3,//同帮派不能攻击对方  //帮派
        SCENE_ATTACK_FOREIGNER = 4,
        SCENE_ATTACK_REVENGE = 5,
        SCENE_ATTACK_CAMP = 6,
        SCENE_ATTACK_PKMODULE = 7,
        SCENE_ATTACK_TYPE_MAX = 8,
    };

    /// <summary>
    /// With no scene, or no AttackType property on it, the result is SCENE_ATTACK_TYPE_MAX, which
    /// GetNationRelaByScene turns into NONE.
    /// </summary>
    public static SceneAttackType GetSceneType()
    {
        if (GameSceneManager.mScene == null)
            return SceneAttackType.SCENE_ATTACK_TYPE_MAX;
        int attackType = -1;
        if (GameSceneManager.mScene.QueryPropInt("AttackType", ref attackType))
            return (SceneAttackType)attackType;
        return SceneAttackType.SCENE_ATTACK_TYPE_MAX;
    }

    /// <summary>
    /// Compares mCamp only; it decides the SCENE_ATTACK_CAMP rule.
    /// </summary>
    static bool GetPlayerCampType(CGameObject obj1, CGameObject obj2)
    {
        if (obj1 == null || obj2 == null)
            return false;

        if (obj1.mCamp == obj2.mCamp)
            return true;

        return false;
    }

    /// <summary>
    /// Non-NPCs are never function NPCs; an NPC is one when its NpcInfo type is 200 or more, and
    /// such an NPC on either side makes GetNationRelaByScene return NONE.
    /// </summary>
    static bool bFunctionNpc(CGameObject target)
    {
        if (target.miType != CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
            return false;
        CNpcObject npc = target as CNpcObject;
        if (npc.mNpcInfo != null
            && npc.mNpcInfo.NpcType >= 200)
            return true;
        return false;
    }

    //辨别是否是宠物npc
    static bool bPetNpc(CGameObject target)
    {
        if (target.miType !=CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
            return false;
        CNpcObject npc = target as CNpcObject;
        // Matches on the exact script name, so an NPC without NpcInfo is never a pet.
        if (npc.mNpcInfo != null
            && npc.mNpcInfo.Script == "PetNpc")
            return true;

        return false;
    }

    static bool bSameNation(CGameObject obj1,CGameObject obj2)
    {
        if (obj1 == null || obj2 == null)
            return false;

        return obj1.Nation == obj2.Nation;
    }

    static bool bSameGuild(CGameObject obj1, CGameObject obj2)
    {
        if (obj1 == null || obj2 == null)
            return false;

        // A null or empty guild name never matches, so two guildless players do not count as the
        // same guild.
        if (string.IsNullOrEmpty(obj1.mstrGuildName) || string.IsNullOrEmpty(obj2.mstrGuildName))
            return false;

        return obj1.mstrGuildName == obj2.mstrGuildName;
    }

    /// <summary>
    /// Membership is read from obj1's own team_rec table, where column 1 of each row is compared
    /// with obj2.Name. Only a player obj2 can match, and a missing table gives false.
    /// </summary>
    static bool bInSameTeam(CGameObject obj1, CGameObject obj2)
    {
        if (obj1 == null || obj2 == null || obj1.mDataObject == null || obj2.mDataObject == null)
            return false;
        if (obj2.miType != CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER)
            return false;
        //检测是否队友
        Galletro.Client.Core.GameTable table = obj1.mDataObject.GetTable("team_rec");
        if (table == null)
            return false;

        for (int i = 0, rowCount = table.GetRowCount(); i < rowCount; i++)
        {
            string memberName = string.Empty;
            table.GetWideStr(i, 1, ref memberName);
            if (!string.IsNullOrEmpty(memberName))
                if (memberName == obj2.Name)
                    return true;
        }
        return false;
        
    }

    /// <summary>
    /// True when the scene's Nation property equals the target's nation, meaning the target stands
    /// in its own nation's scene; false with no scene or no such property.
    /// </summary>
    static bool bInSameNationByScene(CGameObject target)
    {
        if (GameSceneManager.mScene == null)
            return false;

        int nation = -1;
        if (GameSceneManager.mScene.QueryPropInt("Nation", ref nation))
            return nation == target.Nation;
        return false;
    }

    /// <summary>
    /// Order matters: nulls give NONE, and attacking oneself gives FRIEND before any type check.
    /// Other types, function NPCs and an unknown scene type then give NONE, and a scene type no
    /// branch handles falls through to NONE at the end.
    /// </summary>
    public static MessageDefine.CampRela GetNationRelaByScene(CGameObject attacker, CGameObject bAttacker)
    {
        if (attacker == null || bAttacker == null)
            return MessageDefine.CampRela.NONE;

        //玩家攻击自己
        if (attacker == bAttacker)
            return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

        if (attacker.miType != CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER
            && attacker.miType != CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
            return MessageDefine.CampRela.NONE;
        if (bAttacker.miType != CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER
            && bAttacker.miType != CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
            return MessageDefine.CampRela.NONE;

        //功能NPC不参与攻击
        if (bFunctionNpc(attacker) || bFunctionNpc(bAttacker))
            return MessageDefine.CampRela.NONE;

        SceneAttackType sceneType = GetSceneType();
        if (sceneType == SceneAttackType.SCENE_ATTACK_TYPE_MAX)
            return MessageDefine.CampRela.NONE;

        //跟据不同场景类型返回结果
        
        //场景1
        if (sceneType == SceneAttackType.SCENE_ATTACK_ENEMY)
        {
            // Nation alone decides here, for players and NPCs alike.
            if (bSameNation(attacker, bAttacker))
                return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

            return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
        }

        //场景2
        if (sceneType == SceneAttackType.SCENE_ATTACK_NO_PLAYER)
        {
            // An NPC target is judged by nation, two players are always friends, and the remaining
            // case, an NPC attacking a player, is an enemy. Example: a player hitting a foreign
            // monster gets ENEMY, while hitting another player gets FRIEND.
            if (bAttacker.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
            {
                if (bSameNation(bAttacker, attacker))
                    return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
            }
            else if (attacker.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER && bAttacker.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER)
            {
                return MessageDefine.CampRela.NATION_BATTLE_FRIEND;
            }

            return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
        }

        //场景3
        if (sceneType == SceneAttackType.SCENE_ATTACK_NO_TEAMMATE)
        {
            // bInSameTeam is false for any non-player target, so NPCs are always enemies under
            // this rule.
            if (bInSameTeam(attacker, bAttacker))
                return MessageDefine.CampRela.NATION_BATTLE_FRIEND;
            
            return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
        }

        //场景4
        if (sceneType == SceneAttackType.SCENE_ATTACK_NO_FACTION)
        {
            // Guild alone decides; guildless objects are enemies of everyone but themselves.
            if (bSameGuild(attacker, bAttacker))
                return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

            return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
        }
        
        //场景5
        if (sceneType == SceneAttackType.SCENE_ATTACK_FOREIGNER)
        {
            // An NPC target is judged by nation. A player target is a friend when it stands in its
            // own nation's scene or shares the attacker's nation. Example: a foreign player inside
            // a scene whose Nation equals their own gets FRIEND.
            if (bAttacker.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
            {
                if (bSameNation(attacker, bAttacker))
                    return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
            }
            else
            {
                //是否在同国家区域
                if (bInSameNationByScene(bAttacker))
                    return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                if (bSameNation(attacker, bAttacker))
                    return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
            }
        }
        //场景6
        if (sceneType == SceneAttackType.SCENE_ATTACK_REVENGE)
        {
            if (bAttacker.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
            {
                if (bSameNation(attacker, bAttacker))
                    return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
            }
            else
            {
                // When the attacker is in its own nation's scene, only the nation comparison
                // counts. Otherwise a player target in its own nation's scene is a friend, and
                // after that nation decides.
                if (bInSameNationByScene(attacker))
                {
                    if (bSameNation(attacker, bAttacker))
                        return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                    return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
                }

                if (bInSameNationByScene( bAttacker))
                    return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                if (bSameNation(attacker, bAttacker))
                    return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

                return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
            }
        }

        //场景7
        if (sceneType == SceneAttackType.SCENE_ATTACK_CAMP)
        {
            // Camp alone decides.
            if (GetPlayerCampType(attacker, bAttacker))
                return MessageDefine.CampRela.NATION_BATTLE_FRIEND;

            return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
        }

        //场景8
        if (sceneType == SceneAttackType.SCENE_ATTACK_PKMODULE)
        {
            // Across nations, an NPC target that CNpcObject.bBattleNpc rejects is an enemy, and
            // any other target, including players and battle NPCs, is a friend.
            if (!bSameNation(attacker, bAttacker))
            {  
                if (bAttacker is CNpcObject)
                {
                     if (!CNpcObject.bBattleNpc(bAttacker) )
                     return MessageDefine.CampRela.NATION_BATTLE_ENEMY;  
                }
                return MessageDefine.CampRela.NATION_BATTLE_FRIEND;
            }
            else
            {
                //是否在策划配置的范围内且双方都是PK玩家
                if (bInSameNationByScene(attacker) && attacker.miPK == PKMode.PK && bAttacker.miPK == PKMode.PK)
                    return MessageDefine.CampRela.NATION_BATTLE_ENEMY;
                return MessageDefine.CampRela.NATION_BATTLE_FRIEND;
            }
        }

        return MessageDefine.CampRela.NONE;
    }
}
