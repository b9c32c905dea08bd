/*
 * Plain record of one hit: attacker, target, damage text, hit type.
 */
using UnityEngine;

public class AttackedData
{
    //攻击者ID
    public string objectId;
    //被攻击者ID
    public string targetObjId;
    //伤害量
    public string hurt;

    //解析前普通击中、暴击
    public MessageDefine.EHIT_TYPE type;
}
