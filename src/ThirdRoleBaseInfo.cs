/*
 * Decodes a flat VarList describing another player's role into display data. Named attributes go
 * into mRoleInfo and appearance values into mRoleModel. Equipment goes into eight position slots,
 * and a refine section then updates the slotted items and recomputes their battle ability. ToView
 * first resets every slot to a blank item and then parses fullData. The three sections follow one
 * another, each led by a record count and a record length, and RefreshPanel is called at the end
 * when set.
 */
using DataCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Galletro.CommonValue;
using Galletro.GameData;
using Galletro.Framework;
using Galletro.Client.Core.Util;

public class ThirdRoleBaseInfo : ThirdRoleData
{
    public RoleInfo mRoleInfo = new RoleInfo();

    public RoleModel mRoleModel = new RoleModel();

    /// <summary>
    /// Indexed by equipment position minus one, so it covers positions 1 to 8.
    /// </summary>
    public PackDataViewEquipmentItem[] mRoleEquipments = new PackDataViewEquipmentItem[8];

    protected override void ToView()
    {
        // Every slot gets a blank item before parsing, so equipment missing from the data shows
        // empty rather than left over from an earlier view.
        for (int i = 0; i < mRoleEquipments.Length; i++)
        {
            mRoleEquipments[i] = new PackDataViewEquipmentItem();
        }
        FreshRoleInfo(fullData);
    }

    public void FreshRoleInfo(VarList args)
    {
        if (args == null)
        {
            return;
        }
        // Slot 6 holds the attribute record count and slot 7 the length of each record; records
        // start at slot 8, with the key first and the value next. With 3 records of length 2, keys
        // sit at 8, 10 and 12 and values at 9, 11 and 13.
        int infoCount = args.GetInt32(6, 0);
        int infoLength = args.GetInt32(7, 0);

        int index = 8;
        for (int i = 0; i < infoCount; i++)
        {
            string key = args.GetString(index + i * infoLength, string.Empty);
            if (key == null) continue;
            // Unrecognised keys are skipped, and a repeated key overwrites the earlier value.
            switch (key)
            {
                case "Name": mRoleInfo.name = args.GetWideStr(index + i * infoLength + 1, string.Empty).ToString(); continue;
                case "Resource": mRoleModel.modelId = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "Sex": mRoleModel.gender = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Job": mRoleInfo.job = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Level": mRoleInfo.level = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Nation": mRoleInfo.nation = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "BattleAbility": mRoleInfo.power = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Weapon": mRoleModel.weapenModel = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "Cloth": mRoleModel.clothModel = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "SoulWeapon": mRoleModel.weapenEff = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "SoulCloth": mRoleModel.clothEff = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "HP": mRoleInfo.HP = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "MaxHP": mRoleInfo.maxHP = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Str": mRoleInfo.STR = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Ing": mRoleInfo.INT = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Dex": mRoleInfo.AGL = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Sta": mRoleInfo.STA = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "MinAttack": mRoleInfo.minATK = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "MaxAttack": mRoleInfo.maxATK = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Defend": mRoleInfo.DEF = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Hit": mRoleInfo.HIT = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Miss": mRoleInfo.DODGE = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Crit": mRoleInfo.CRIT = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "Toug": mRoleInfo.CRITR = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "VipLevel": mRoleInfo.vip = args.GetInt32(index + i * infoLength + 1, 0); continue;
                case "PlayerSign": mRoleInfo.mstrPlayerSign = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "ActiveMarker": mRoleModel.markId = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "MarkerSkinID": mRoleModel.markerSkinId = args.GetString(index + i * infoLength + 1, string.Empty); continue;
                case "StrenSuitPkg": mRoleModel.StrenSuitPkg = args.GetInt32(index + i * infoLength + 1, 0); continue;
                default: continue;
            }
        }

        // The equipment header follows the attribute block. With 3 records of length 2, the block
        // ends before slot 14, so the count is read from 15, the record length from 16, and the
        // first equipment record starts at 17.
        int equipNum = args.GetInt32(index + infoCount * infoLength + 1, 0);
        int equipLength = args.GetInt32(index + infoCount * infoLength + 2, 0);
        for (int i = 0; i < equipNum; i++)
        {
            PackDataViewEquipmentItem equipItem = new PackDataViewEquipmentItem();
            EquipItemInfo equipInfo = new EquipItemInfo();
            equipItem.uniqueId = string.Empty;
            // Equipment record fields by offset are: 0 item ID, 1 color level, 2 add package, 3
            // modify package, 4 strength level, 5 comma-separated mount IDs, and 6 enchant ID. An
            // empty ID skips the record and leaves that slot blank.
            equipInfo.strID = args.GetString(index + infoCount * infoLength + 3 + i * equipLength, string.Empty);
            if (equipInfo.strID == string.Empty || equipInfo.strID == null)
            {
                continue;
            }
            equipInfo.iColorLevel = args.GetInt32(index + infoCount * infoLength + 3 + i * equipLength + 1, 0);
            EquipItemInfo tempEqip = UtilsProp.GetItemInfo(equipInfo.strID, equipInfo.iColorLevel) as EquipItemInfo;
            if (tempEqip != null)
            {
                // When a template is found, it replaces the parsed info and supplies the slot
                // position from its equip type.
                equipInfo = tempEqip;
                equipItem.equipPos = UtilsProp.GetEquipPosition(tempEqip.strEquipType);
                char[] changeId = equipInfo.strID.ToCharArray();
                // For IDs longer than nine characters, the tenth character becomes the first digit
                // of the color level, so level 4 writes 4 and level 12 writes 1.
                if (changeId.Length > 9)
                {
                    int colorLvl = equipInfo.iColorLevel;
                    char[] arr = colorLvl.ToString().ToCharArray();

                    if (arr.Length > 0)
                    {
                        changeId[9] = arr[0];
                    }
                    equipInfo.strID = new string(changeId);
                }
            }

            equipItem.strLevel = args.GetInt32(index + infoCount * infoLength + 3 + i * equipLength + 4, 0);
            string[] mountInfo = args.GetString(index + infoCount * infoLength + 3 + i * equipLength + 5, string.Empty).Split(',');
            equipItem.mountInfos = new List<ItemInfo>();
            // The mount field must split into at least four entries, and each ID is looked up with
            // level 0.
            for (int j = 0; j < 4; j++)
            {
                equipItem.mountInfos.Add(UtilsProp.GetItemInfo(mountInfo[j], 0));
            }
            equipItem.enchantId = args.GetString(index + infoCount * infoLength + 3 + i * equipLength + 6, string.Empty);
            equipInfo.strAddPackage = args.GetInt32(index + infoCount * infoLength + 3 + i * equipLength + 2, 0);
            equipInfo.strModifyPackage = args.GetString(index + infoCount * infoLength + 3 + i * equipLength + 3, string.Empty);
            equipItem.itemInfo = equipInfo;
            // equipPos must lie between 1 and 8 here, and a later record for the same position
            // replaces the earlier one.
            mRoleEquipments[equipItem.equipPos - 1] = equipItem;
        }

        // The refine header skips one slot after the equipment records. With the attribute block
        // ending before 14 and 2 equipment records of length 7 in slots 17 to 30, the count is
        // read from 32, the length from 33, and records start at 34.
        int refineNum = args.GetInt32(index + infoCount * infoLength + 4 + equipNum * equipLength, 0);
        int refineLength = args.GetInt32(index + infoCount * infoLength + 5 + equipNum * equipLength, 0);
        for (int i = 0; i < refineNum; i++)
        {
            // Each refine record holds an equipment position followed by four refine values;
            // records for positions with no slotted item are skipped.
            int equipIndex = args.GetInt32(index + infoCount * infoLength + 6 + equipNum * equipLength + i * refineLength, 0);
            PackDataViewEquipmentItem equipData = GetEquipmentInfoByPosition(equipIndex);
            if (equipData == null)
            {
                continue;
            }
            equipData.refineData.Clear();
            int refine1 = args.GetInt32(index + infoCount * infoLength + 6 + equipNum * equipLength + i * refineLength + 1, 0);
            int refine2 = args.GetInt32(index + infoCount * infoLength + 6 + equipNum * equipLength + i * refineLength + 2, 0);
            int refine3 = args.GetInt32(index + infoCount * infoLength + 6 + equipNum * equipLength + i * refineLength + 3, 0);
            int refine4 = args.GetInt32(index + infoCount * infoLength + 6 + equipNum * equipLength + i * refineLength + 4, 0);
            equipData.refineData.Add(refine1);
            equipData.refineData.Add(refine2);
            equipData.refineData.Add(refine3);
            equipData.refineData.Add(refine4);
            // Battle ability is recomputed here rather than during equipment parsing, so it
            // includes the four refine values along with the strength level, the role's
            // StrenSuitPkg, the mounted jewel IDs and the enchant base pack.
            equipData.battleAbility = (int)UtilsProp.GetEquipBattleAbility((EquipItemInfo)equipData.itemInfo, equipData.strLevel, mRoleModel.StrenSuitPkg, equipData.refineData.ToArray(), GetMountJewelID(equipData.mountInfos), equipData.enchantBasePack, false);
        }

        if (RefreshPanel != null)
        {
            RefreshPanel();
        }
    }

    /// <summary>
    /// Collects the IDs of non-null mount entries in order, so [a, null, b] gives the IDs of a and
    /// b; a null list gives an empty list.
    /// </summary>
    private List<string> GetMountJewelID(List<ItemInfo> infos)
    {
        List<string> list = new List<string>();
        if (infos == null)
        {
            return list;
        }
        for (int i = 0; i < infos.Count; i++)
        {
            if (infos[i] == null)
            {
                continue;
            }
            list.Add(infos[i].strID);
        }
        return list;
    }

    /// <summary>
    /// Scans the slots in order and returns the first whose equipPos matches, or null when none
    /// does or the array is missing.
    /// </summary>
    PackDataViewEquipmentItem GetEquipmentInfoByPosition(int equipPos)
    {
        if (mRoleEquipments == null)
        {
            return null;
        }
        int equipLength = mRoleEquipments.Length;
        for (int i = 0; i < equipLength; ++i)
        {
            if (mRoleEquipments[i] != null)
            {
                PackDataViewEquipmentItem tempData = mRoleEquipments[i];
                if (tempData == null)
                {
                    continue;
                }
                else
                {
                    if (tempData.equipPos == equipPos)
                    {
                        return tempData;
                    }
                }
            }
        }
        return null;
    }
}
