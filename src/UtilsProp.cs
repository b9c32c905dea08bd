#if UNITY_5
using UnityEngine.EventSystems;
using UnityEngine.UI;
#endif
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;
public class UtilsProp
{
    static char[] allYunsf = new char[] { '+', '-', '*', '/', '(', ')', '^' };
    static MatchCollection matchs;

    /// <summary>
    /// 计算战斗力
    /// </summary>
    /// <param name="propList"></param>
    /// <returns></returns>
    public static int CalcBattleAbility(Dictionary<string, int> propList)
    {
        float battelAbilReulst = 0;
        foreach (var item in propList)
        {
            battelAbilReulst += BaseCalcPower(item.Key, item.Value);
        }
        return Mathf.CeilToInt(battelAbilReulst);
    }

    /// <summary>
    /// 计算器石战斗力
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static int GetPackageBianStonePower(PackDataViewBaseItem item)
    {
        float pakResult = 0;
        if (item.basePackage > 0)
        {
            var pkg = PropManager.GetMeridianPack(item.basePackage + item.level);
            pakResult += GetBattleAbility(pkg);
        }

        foreach (var pair in item.packageDic)
        {
            if (pair.Key == 0)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (pair.Value[i] > 0)
                    {
                        var baseInfo = PropManager.GetBaseInfo(pair.Value[i]);
                        pakResult += BaseCalcPower(baseInfo.ValueName,
                            UtilTools.FloatParse(baseInfo.ValueNum));
                    }

                }
            }
            else
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (pair.Value[i] > 0)
                    {
                        var baseInfo = PropManager.GetBaseInfo(pair.Value[i]);
                        pakResult += BaseCalcPower(baseInfo.ValueName,
                            UtilTools.FloatParse(baseInfo.ValueNum));
                    }

                }
            }

        }
        return Mathf.CeilToInt(pakResult);
    }
    /// <summary>
    /// 获取自身装备战斗力
    /// </summary>
    /// <param name="equipInfo"></param>
    /// <param name="ignoreOtherProp"></param>
    /// <returns></returns>
    public static int GetSelfEquipBattleAbility(EquipItemInfo equipInfo, bool ignoreOtherProp)
    {
        int suitIdRecord = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("StrenSuitPkg", ref suitIdRecord);
        int pos = GetEquipPosition(equipInfo.strEquipType);

        int enchantPkg = 0;
        EnchantingInfo enchantItem = Instance.Get<RoleEquipmentInfo>().GetEnchantInfo(pos);
        if (enchantItem != null)
        {
            enchantPkg = int.Parse(enchantItem.strBasePackage);
        }

        float battleAbility = 0;
        if (pos - 1 < ObjectManager.mRole.refineApplyRecordData.Data.Count)
        {
            int[] refineData = new int[4];
            RefineApplyRecordItem item = ObjectManager.mRole.refineApplyRecordData.Data[pos - 1];
            refineData[0] = item.refineData1;
            refineData[1] = item.refineData2;
            refineData[2] = item.refineData3;
            refineData[3] = item.refineData4;

            battleAbility = GetEquipBattleAbility(equipInfo, GetEquipPosition(equipInfo.strEquipType),
                        suitIdRecord,
                        refineData,
                        Instance.Get<RoleEquipmentInfo>().GetBoxGemList(pos), enchantPkg, ignoreOtherProp);
        }
        else
        {
            battleAbility = GetEquipBattleAbility(equipInfo, GetEquipPosition(equipInfo.strEquipType),
                        suitIdRecord,
                        new int[0],
                        Instance.Get<RoleEquipmentInfo>().GetBoxGemList(pos), enchantPkg, ignoreOtherProp);

        }
        return Mathf.CeilToInt(battleAbility);
    }

    /// <summary>
    /// 计算装备属性
    /// </summary>
    /// <param name="strenLv"></param>
    /// <returns></returns>
    public static float GetEquipBattleAbility(EquipItemInfo equipInfo, int strenLv, int strenSuitPkg, int[] refineData, List<string> gemList, int enchantPkg, bool ignoreOtherProp)
    {
        if (equipInfo == null) return 0f;

        float battleAbility = 0;
        PropPackNew basePack = new PropPackNew();
        int basePackId = int.Parse(equipInfo.strBasePackage) + equipInfo.iColorLevel * 1000;
        var basepackCfg = TemplateManager.GetTemplateData<EquipBasePackData>().GetTemplate(basePackId);
        if (basepackCfg != null)
        {
            basePack = basePack.CombinePack(basepackCfg);
        }
        //装备加成
        PropPackNew addPack = new PropPackNew();
        var addpackCfg = TemplateManager.GetTemplateData<EquipAddPackData>().GetTemplate(equipInfo.strAddPackage);
        if (addpackCfg != null)
        {
            addPack = addPack.CombinePack(addpackCfg);
        }

        if (!string.IsNullOrEmpty(equipInfo.strModifyPackage))
        {
            string[] adjusetPackIDs = equipInfo.strModifyPackage.Split(',');
            for (int i = 0; i < adjusetPackIDs.Length; i++)
            {
                var info = PropManager.GetBaseInfo(int.Parse(adjusetPackIDs[i]));
                if (!string.IsNullOrEmpty(info.ValueName))
                {
                    battleAbility += BaseCalcPower(info.ValueName, UtilTools.FloatParse(info.ValueNum));
                }
            }
        }

        if (!ignoreOtherProp)
        {
            addPack = CombineRefinePropPkg(addPack, refineData);

            basePack = basePack.CombinePack(addPack);
            //强化加成
            var suitCfg = TemplateManager.GetTemplateData<EquipStrengthenPackData>().GetTemplate(strenSuitPkg);
            if (suitCfg != null)
            {
                basePack = basePack.CombinePack(suitCfg);
            }

            //宝石孔加成
            for (int i = 0; i < gemList.Count; i++)
            {
                int gemId = 0;
                matchs = Regex.Matches(gemList[i], @"\d\d*");
                if (matchs.Count > 0)
                {
                    gemId = int.Parse(matchs[0].Value);
                }
                var gemCfg = TemplateManager.GetTemplateData<JewelBasePackData>().GetTemplate(gemId);
                if (gemCfg != null)
                {
                    basePack = basePack.CombinePack(gemCfg);
                }
            }

            //附魔加成
            var enchantCfg = TemplateManager.GetTemplateData<EnchantBasePackData>().GetTemplate(enchantPkg);
            if (enchantCfg != null)
            {
                basePack = basePack.CombinePack(enchantCfg);
            }

            //强化塔属性
            int suitWeaponValue = 0;
            matchs = Regex.Matches(equipInfo.strID, @"\d\d*");
            if (matchs.Count > 0)
            {
                suitWeaponValue = int.Parse(matchs[0].Value) + 20000000;
            }
            var suitWeaponCfg = TemplateManager.GetTemplateData<EquipStrengthenPackData>().GetTemplate(suitWeaponValue);
            if (suitWeaponCfg != null)
            {
                battleAbility += GetBattleAbility(suitWeaponCfg, strenLv);
            }
        }
        else
        {
            basePack = basePack.CombinePack(addPack);
        }

        battleAbility += GetBattleAbility(basePack);

        return battleAbility;
    }

    /// <summary>
    /// 计算属性包战斗力
    /// </summary>
    /// <param name="propPack"></param>
    /// <param name="ratio"></param>
    /// <returns></returns>
    public static int GetBattleAbility(PropPackNew propPack, float ratio = 1)
    {
        float battleAbility = 0;

        if (propPack != null)
        {
            battleAbility += BaseCalcPower("Str", propPack.Str * ratio);
            battleAbility += BaseCalcPower("Ing", propPack.Ing * ratio);
            battleAbility += BaseCalcPower("Dex", propPack.Dex * ratio);
            battleAbility += BaseCalcPower("Sta", propPack.Sta * ratio);
            //点属性
            battleAbility += BaseCalcPower("HPAdd", propPack.HPAdd * ratio);
            battleAbility += BaseCalcPower("AttackAdd", propPack.AttackAdd * ratio);
            battleAbility += BaseCalcPower("MinAttackAdd", propPack.MinAttackAdd * ratio);
            battleAbility += BaseCalcPower("MaxAttackAdd", propPack.MaxAttackAdd * ratio);
            battleAbility += BaseCalcPower("DefendAdd", propPack.DefendAdd * ratio);
            battleAbility += BaseCalcPower("HitAdd", propPack.HitAdd * ratio);
            battleAbility += BaseCalcPower("MissAdd", propPack.MissAdd * ratio);
            battleAbility += BaseCalcPower("CritAdd", propPack.CritAdd * ratio);
            battleAbility += BaseCalcPower("TougAdd", propPack.TougAdd * ratio);
            battleAbility += BaseCalcPower("RunSpeedAdd", propPack.RunSpeedAdd * ratio);

            //百分比属性
            battleAbility += BaseCalcPower("AttackRate", propPack.AttackRate * ratio);
            battleAbility += BaseCalcPower("DefendRate", propPack.DefendRate * ratio);
            battleAbility += BaseCalcPower("BreakDefendRate", propPack.BreakDefendRate * ratio);
            battleAbility += BaseCalcPower("HPRate", propPack.HPRate * ratio);
            battleAbility += BaseCalcPower("MissRate", propPack.MissRate * ratio);
            battleAbility += BaseCalcPower("HitRate", propPack.HitRate * ratio);
            battleAbility += BaseCalcPower("CritRate", propPack.CritRate * ratio);
            battleAbility += BaseCalcPower("TougRate", propPack.TougRate * ratio);
            battleAbility += BaseCalcPower("HealRate", propPack.HealRate * ratio);

            //特殊属性
            battleAbility += BaseCalcPower("GaintValAdd", propPack.GaintValAdd * ratio);
        }
        return Mathf.CeilToInt(battleAbility) * UIHelp.UIShowPowerTimes;
    }


    /// <summary>
    /// 计算单条属性战斗力
    /// </summary>
    /// <param name="propName"></param>
    /// <param name="propValue"></param>
    /// <returns></returns>
    public static float BaseCalcPower(string propName, float propValue)
    {
        if (propValue == 0f)
        {
            return 0f;
        }
        RoleBattleAbilityValueTpl valueCfg;
        RoleBattleAbilityRateTpl rateCfg;

        if (!propName.Contains("Rate"))
        {
            valueCfg = TemplateManager.GetTemplateData<RoleBattleAbilityValueData>().GetTemplate(propName);
            if (valueCfg != null)
            {
                switch (ObjectManager.mRole.job)
                {
                    case 1:
                        return valueCfg.Rate1 * propValue;
                    case 2:
                        return valueCfg.Rate2 * propValue;
                    case 3:
                        return valueCfg.Rate3 * propValue;
                    default:

                        break;
                }
            }
        }
        else
        {
            rateCfg = TemplateManager.GetTemplateData<RoleBattleAbilityRateData>().GetTemplate(ObjectManager.mRole.mLevel);
            if (rateCfg != null)
            {
                switch (propName)
                {
                    case "AttackRate": return rateCfg.AttackRate * propValue;
                    case "DefendRate": return rateCfg.DefendRate * propValue;
                    case "BreakDefendRate": return rateCfg.BreakDefendRate * propValue;
                    case "HPRate": return rateCfg.HPRate * propValue;
                    case "HitRate": return rateCfg.HitRate * propValue;
                    case "MissRate": return rateCfg.MissRate * propValue;
                    case "CritRate": return rateCfg.CritRate * propValue;
                    case "TougRate": return rateCfg.TougRate * propValue;
                    default: break;
                }
            }
        }

        LogSystem.LogFormat("Unknown BattleAbility:{0}", propName);
        return 0;
    }

    /// <summary>
    /// 计算技能对战斗力贡献
    /// </summary>
    /// <param name="skillId"></param>
    public static int GetSkillBattleAbilityFormula(string skillId, int skillLv)
    {
        var skillFormulaValue = string.Empty;
        if (TemplateManager.GetTemplateData<RoleBattleAbilityFormulaData>().HasTemplate(skillId))
        {
            var tempFormula = TemplateManager.GetTemplateData<RoleBattleAbilityFormulaData>().GetTemplate(skillId);
            if (tempFormula != null)
            {
                skillFormulaValue = tempFormula.CalFormula;
            }
        }

        return !string.IsNullOrEmpty(skillFormulaValue) ? Mathf.FloorToInt(CaluFormula(skillFormulaValue, skillLv.ToString())) : 0;
    }

    /// <summary>
    /// 根据等级计算公式结果
    /// </summary>
    /// <param name="formula"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetRewardExpFormula(string formula, int level)
    {
        return !string.IsNullOrEmpty(formula) ? Mathf.FloorToInt(CaluFormula(formula, level.ToString())) : 0;
    }

    private static float CaluFormula(string formula, string args)
    {
        string[] formulaStrs = formula.Split(allYunsf, StringSplitOptions.RemoveEmptyEntries);
        List<string> opndList = new List<string>();
        List<string> optrList = new List<string>();
        char[] fromulaChars = formula.ToCharArray();
        for (int i = 0; i < fromulaChars.Length; i++)
        {
            if (BOperation(fromulaChars[i]))
            {
                optrList.Add(fromulaChars[i].ToString());
            }
        }
        opndList = HandleOpnd(formulaStrs, args);
        return Calculate(opndList, optrList);
    }

    private static List<string> HandleOpnd(string[] opnd, string args)
    {
        List<string> handleResult = new List<string>();

        for (int i = 0; i < opnd.Length; i++)
        {
            if (opnd[i].Contains("#"))
            {
                string[] strings = (opnd[i].Split('#'));
                switch (strings[1])
                {
                    case "Level":
                        handleResult.Add(args);
                        break;
                }
            }
            else if (opnd[i] == "P1")
            {
                handleResult.Add(args);
            }
            else if (Regex.IsMatch(opnd[i], "^[+-]?\\d*[.]?\\d*$"))
            {
                handleResult.Add(opnd[i]);
            }
        }
        return handleResult;
    }
    /// <summary>
    /// 根据公式剥离信息进行计算
    /// </summary>
    /// <param name="opnd">操作数列表</param>
    /// <param name="optr">操作符列表</param>
    /// <returns>公式结果</returns>
    private static float Calculate(List<string> opnd, List<string> optr)
    {

        Stack<string> Opnd = new Stack<string>();
        Stack<string> S = new Stack<string>();//计算栈
        S.Push("#");

        int numOpnd = 0;
        int numOptr = 0;


        int bracketCount = GetBracketNum(optr);
        for (int i = 0; i < bracketCount; i++)
        {
            S.Push(optr[numOptr++]);
        }

        //开头连续的(直接PUSH
        //当符号为)且栈顶符号为(时,同时POP
        Opnd.Push(opnd[numOpnd++]);
        while (S.Peek() != "#" || numOpnd < opnd.Count)
        {
            //如果还有符号,且当前符号的优先级比栈顶符号大
            if (numOptr < optr.Count && beforeStack(optr[numOptr]) > inStack(S.Peek()))
            {
                //连续的(直接PUSH
                while (numOptr < optr.Count && optr[numOptr] == "(")
                {
                    S.Push(optr[numOptr++]);
                }

                S.Push(optr[numOptr++]);
                Opnd.Push(opnd[numOpnd++]);
            }
            //括号配对,弹出(
            else if (numOptr < optr.Count && optr[numOptr] == ")" && S.Peek() == "(")
            {
                S.Pop();
                numOptr++;
            }
            else
            {
                //进行计算
                string a = Opnd.Pop();
                string b = Opnd.Pop();
                string c = S.Pop();
                double calResult = 0;
                switch (c)
                {
                    case "+":
                        calResult = double.Parse(b) + double.Parse(a);
                        break;
                    case "-":
                        calResult = double.Parse(b) - double.Parse(a);
                        break;
                    case "*":
                        calResult = double.Parse(b) * double.Parse(a);
                        break;
                    case "/":
                        calResult = double.Parse(b) / double.Parse(a);
                        break;
                    case "^":
                        calResult = Math.Pow(double.Parse(b), double.Parse(a));
                        break;
                }
                Opnd.Push(calResult.ToString());
                Debug.Log(b + c + a + "=" + calResult);
            }
        }
        return float.Parse(Opnd.Pop());

    }

    static bool BOperation(char cchar)
    {
        bool isOperator = false;
        for (int i = 0; i < allYunsf.Length; i++)
        {
            if (cchar == allYunsf[i])
            {
                isOperator = true;
                break;
            }
        }
        return isOperator;
    }

    static int beforeStack(string befSta)
    {
        switch (befSta)
        {
            case "#":
                return 0;
            case ")":
                return 1;
            case "+":
                return 2;
            case "-":
                return 3;
            case "*":
                return 4;
            case "/":
                return 5;
            case "^":
                return 6;
            case "(":
                return 7;
            default:
                return 0;
        }
    }

    static int inStack(string inSta)
    {
        switch (inSta)
        {
            case "#":
                return 0;
            case "(":
                return 1;
            case "+":
                return 2;
            case "-":
                return 3;
            case "*":
                return 4;
            case "/":
                return 5;
            case "^":
                return 6;
            case ")":
                return 7;
            default:
                return 0;
        }
    }
    static int GetBracketNum(List<string> getChar)
    {
        int count = 0;
        if (getChar.Count > 0)
        {
            while (getChar[count] == "(")
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// 生成物品信息
    /// </summary>
    /// <param name="strItemId"></param>
    /// <param name="quality"></param>
    /// <returns></returns>
    public static ItemInfo GetItemInfo(string strItemId, int quality = 0)
    {
        ItemInfo pItemInfo = null;
        ItemInfoType itemType = UtilsProp.GetTypeByItemId(strItemId);

        if (itemType == ItemInfoType.Equip)
        {
            if (quality != 0)
            {
                char[] idChars = strItemId.ToCharArray();
                if (idChars.Length > 9)
                {
                    idChars[9] = char.Parse(quality.ToString());
                    strItemId = new string(idChars);
                }
            }
            pItemInfo = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(strItemId);
        }
        else if (itemType == ItemInfoType.Item || itemType == ItemInfoType.Capital)
        {
            var itemCfgData = TemplateManager.GetTemplateData<ItemClientData>();
            if (itemCfgData != null && itemCfgData.HasTemplate(strItemId))
            {
                return itemCfgData.GetTemplate(strItemId);
            }
            else
            {
                return null;
            }
        }
        else if (itemType == ItemInfoType.BianStone)
        {
            pItemInfo = TemplateManager.GetTemplateData<BianstoneData>().GetItemInfo(strItemId, quality);
        }
        else if (itemType == ItemInfoType.Jewel)
        {
            var jewelCfgData = TemplateManager.GetTemplateData<JewelData>();
            if (jewelCfgData != null && jewelCfgData.HasTemplate(strItemId))
            {
                return jewelCfgData.GetTemplate(strItemId);
            }
            else
            {
                return null;
            }
        }
        else if (itemType == ItemInfoType.Enchanting)
        {
            var enchantingCfgData = TemplateManager.GetTemplateData<EnchantingData>();
            if (enchantingCfgData != null && enchantingCfgData.HasTemplate(strItemId))
            {
                return enchantingCfgData.GetTemplate(strItemId);
            }
            else
            {
                return null;
            }
        }

        return pItemInfo;
    }

    /// <summary>
    /// 获取某类器石对应槽位对应等级属性值
    /// </summary>
    /// <param name="attrName"></param>
    /// <param name="lib"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetMaxAttrValue(string attrName, int lib, int level = 0)
    {
        var propCfg = TemplateManager.GetTemplateData<PropMappingData>().GetTemplate(attrName);
        List<int> pakIdList = new List<int>();

        using (var enumerator = ((IEnumerable<TplBianstoneRandomPakLib>)TemplateManager.GetTemplateData<BianstoneRandomPakLibData>().GetAll()).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var next = enumerator.Current;
                if (next.MaxPakId.StartsWith(propCfg.Val) && next.Libid == lib)
                {
                    pakIdList.Add(int.Parse(next.MaxPakId));
                }
            }
        }
        pakIdList.Sort();
        pakIdList.Reverse();

        BasePackInfo basePackCfg = null;
        if (level > 0)
        {
            basePackCfg = PropManager.GetBaseInfo(pakIdList[level]);
        }
        else
        {
            basePackCfg = PropManager.GetBaseInfo(pakIdList[0]);
        }
        if (basePackCfg != null)
        {
            return UtilTools.IntParse(basePackCfg.ValueNum);
        }
        return 0;
    }

    /// <summary>
    /// 获取拍卖行信息模板
    /// </summary>
    /// <param name="up"></param>
    /// <param name="down"></param>
    /// <returns></returns>
    public static AuctionItemTpl GetItemInfoByTradeCate(long up, long down)
    {
        AuctionItemTpl auctionTpl = null;
        auctionTpl = TemplateManager.GetTemplateData<AuctionItemData>().Query((tempdata) =>
        {
            if (tempdata.TradeCate >= up && tempdata.TradeCate <= down)
            {
                return true;
            }
            return false;
        });
        return auctionTpl;
    }

    /// <summary>
    /// 获取拍卖行信息模板 汇率或其他单个类型
    /// </summary>
    /// <param name="tradeCate"></param>
    /// <returns></returns>
    public static AuctionItemTpl GetItemInfoByTradeCate(long tradeCate)
    {
        AuctionItemTpl auctionTpl = null;
        auctionTpl = TemplateManager.GetTemplateData<AuctionItemData>().Query((tempdata) =>
        {
            if (tempdata.TradeCate == tradeCate)
            {
                return true;
            }
            return false;
        });
        return auctionTpl;
    }

    /// <summary>
    /// 获取物品类别
    /// </summary>
    /// <param name="strItemId"></param>
    /// <returns></returns>
    public static ItemInfoType GetTypeByItemId(string strItemId)
    {
        if (strItemId.Contains("CapitalCopper") ||
            strItemId.Contains("CapitalSilver") ||
            strItemId.Contains("CapitalSmelt") ||
            strItemId.Contains("CapitalGuild") ||
            strItemId.Contains("CapitalExploit") ||
            strItemId.Contains("CapitalHonor") ||
            strItemId.Contains("CapitalBattleSoul") ||
            strItemId.Contains("Exp") ||
            strItemId.Contains("FrontierScore") ||
            strItemId.Contains("CapitalExploit") ||
            strItemId.Contains("CapitalChivalry") ||
            strItemId.Contains("FriendShip") ||
            strItemId.Contains("CapitalBattleHonor") ||
            strItemId.Contains("CapitalTradeSilver") ||
            strItemId.Contains("CapitalCampvalue") ||
            strItemId.Contains("CapitalWishScore"))
        {
            return ItemInfoType.Capital;
        }
        else if (strItemId.Contains("Equip"))
        {
            return ItemInfoType.Equip;
        }
        else if (strItemId.Contains("Item"))
        {
            return ItemInfoType.Item;
        }
        else if (strItemId.Contains("Jewel"))
        {
            return ItemInfoType.Jewel;
        }
        else if (strItemId.Contains("Soul"))
        {
            return ItemInfoType.Enchanting;
        }
        else if (strItemId.Contains("Mark"))
        {
            return ItemInfoType.Item;
        }
        else if (strItemId.Contains("BianStone"))
        {
            return ItemInfoType.BianStone;
        }
        return ItemInfoType.None;
    }

    /// <summary>
    /// 获取装备位置
    /// </summary>
    /// <param name="Type"></param>
    /// <returns></returns>
    public static int GetEquipPosition(string Type)
    {
        int position = 0;
        if (Type == "Weapon")
        {
            position = 1;
        }
        else if (Type == "Necklace")
        {
            position = 2;
        }
        else if (Type == "Ring")
        {
            position = 3;
        }
        else if (Type == "Glove")
        {
            position = 4;
        }
        else if (Type == "Helmet")
        {
            position = 5;
        }
        else if (Type == "Cloth")
        {
            position = 6;
        }
        else if (Type == "Pants")
        {
            position = 7;
        }
        else if (Type == "Shoes")
        {
            position = 8;
        }
        else if (Type == "Wing")
        {
            position = 9;
        }
        return position;
    }

    /// <summary>
    /// 获取装备提示框所需要的key值
    /// </summary>
    /// <param name="index">装备位置</param>
    /// <returns></returns>
    public static string GetEquipPositionName(int index)
    {
        return TextManager.GetUIString(UtilTools.StringBuilder("ComposePanel_Position", index));
    }

    /// <summary>
    /// 多余属性
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static List<object> GetEquipExtraProp(ItemInfo item)
    {
        List<object> result = new List<object>();
        var eqipment = item as EquipItemInfo;
        if (eqipment != null)
        {
            Dictionary<string, string> extraProp = new Dictionary<string, string>();
            //额外属性
            if (eqipment.strAddPackage > 0 && TemplateManager.GetTemplateData<EquipAddPackData>().HasTemplate(eqipment.strAddPackage))
            {
                var addPackTemp = TemplateManager.GetTemplateData<EquipAddPackData>().GetTemplate(eqipment.strAddPackage);
                if (addPackTemp != null)
                {
                    extraProp = TranlateBasePack(addPackTemp);
                }
            }

            //固定属性
            if (!string.IsNullOrEmpty(eqipment.strModifyPackage))
            {
                string[] extraPackPropIds = eqipment.strModifyPackage.Split(',');

                for (int i = 0; i < extraPackPropIds.Length; i++)
                {
                    var extraProId = PropManager.GetBaseInfo(int.Parse(extraPackPropIds[i]));

                    if (extraProp.ContainsKey(extraProId.ValueName))
                    {
                        extraProId.ValueNum = (UtilTools.IntParse(extraProId.ValueNum) + UtilTools.IntParse(extraProp[extraProId.ValueName])).ToString();
                        extraProp.Remove(extraProId.ValueName);
                    }
                    if (!string.IsNullOrEmpty(extraProId.ValueName))
                    {
                        result.Add(extraProId);
                    }
                }
            }

            foreach (var info in extraProp)
            {
                result.Add(new BasePackInfo
                {
                    ValueName = info.Key,
                    ValueNum = info.Value
                });
            }
        }

        return result;
    }

    public static string GetIconFramePath(ItemInfo item)
    {
        return UtilTools.StringBuilder(ResourceDefine.IconFramePath, item.iColorLevel < 0 || item.iColorLevel > 5 ? 0 : item.iColorLevel);
    }
    public static string GetIconFramePath(string itemId)
    {
        ItemInfo item = UtilsProp.GetItemInfo(itemId, 0);
        return UtilTools.StringBuilder(ResourceDefine.IconFramePath, item.iColorLevel < 0 || item.iColorLevel > 5 ? 0 : item.iColorLevel);
    }


    /// <summary>
    /// 获取装备Icon路径
    /// </summary>
    /// <param name="sex"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string GetEquipIconPath(int sex, EquipItemInfo info)
    {
        string path = string.Empty;
        switch (sex)
        {
            case 1:
                path = UtilTools.StringBuilder(ResourceDefine.IconEquipPath, info.strMalePhoto);
                break;
            case 2:
                path = UtilTools.StringBuilder(ResourceDefine.IconEquipPath, info.strFemalePhoto);
                break;
            default:
                LogSystem.LogError(string.Format("Get equip icon error, undefined gender {0}", sex));
                break;
        }
        return path;
    }

    /// <summary>
    ///  附魂
    /// </summary>
    /// <param name="job"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string GetEnchantIconPath(int job, EnchantingInfo info)
    {
        if (!string.IsNullOrEmpty(info.strEquipType))
        {
            if (info.strEquipType.Equals("Weapon"))
            {
                return string.Format("{0}{1}_{2}", ResourceDefine.IconItemPath, info.strPhoto, job);
            }
        }
        return UtilTools.StringBuilder(ResourceDefine.IconItemPath, info.strPhoto);
    }

    public static string GetItemIconPath(ItemInfo item)
    {
        return GetItemIconPath(item, ObjectManager.mRole.sex);
    }

    public static string GetItemIconPath(ItemInfo item, int sex)
    {

        if (item is EquipItemInfo)
        {
            if (ObjectManager.mRole == null)
            {
                return string.Empty;
            }
            return GetEquipIconPath(sex, item as EquipItemInfo);
        }
        else if (item is EnchantingInfo)
        {
            if (ObjectManager.mRole == null)
            {
                return string.Empty;
            }
            return GetEnchantIconPath(ObjectManager.mRole.job, item as EnchantingInfo);
        }
        else if (item.itemType == ItemInfoType.BianStone)
        {
            return UtilTools.StringBuilder(ResourceDefine.IconItemPath, item.strPhoto);
        }
        return UtilTools.StringBuilder(ResourceDefine.IconItemPath, item.strPhoto);
    }

    public static string GetItemIconPath(string id)
    {
        ItemInfo item = UtilsProp.GetItemInfo(id, 0);
        if (item is EquipItemInfo)
        {
            if (ObjectManager.mRole == null)
            {
                return string.Empty;
            }
            return GetEquipIconPath(ObjectManager.mRole.sex, item as EquipItemInfo);
        }
        return UtilTools.StringBuilder(ResourceDefine.IconItemPath, item.strPhoto);
    }

    /// <summary>
    /// 获取装备基础属性
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public static List<object> GetEquipBaseProperty(string itemId, int Quality)
    {
        List<object> results = new List<object>();
        var info = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(itemId);
        if (info != null)
        {
            int basePkg = int.Parse(info.strBasePackage) + Quality * 1000;
            var equipBase = TemplateManager.GetTemplateData<EquipBasePackData>().GetTemplate(basePkg);
            if (equipBase != null)
            {
                if (equipBase.HPAdd > 0)
                {
                    BasePackInfo hpAdd = new BasePackInfo();
                    hpAdd.ValueName = "HPAdd";
                    hpAdd.ValueNum = equipBase.HPAdd.ToString();
                    results.Add(hpAdd);
                }
                if (equipBase.MinAttackAdd > 0 && equipBase.MaxAttackAdd > 0)
                {
                    BasePackInfo attackAdd = new BasePackInfo();
                    attackAdd.ValueName = "Attack";
                    attackAdd.ValueNum = UtilTools.StringBuilder(equipBase.MinAttackAdd.ToString(), "~", equipBase.MaxAttackAdd.ToString());
                    results.Add(attackAdd);
                }
                if (equipBase.DefendAdd > 0)
                {
                    BasePackInfo defendAdd = new BasePackInfo();
                    defendAdd.ValueName = "DefendAdd";
                    defendAdd.ValueNum = equipBase.DefendAdd.ToString();
                    results.Add(defendAdd);
                }
                if (equipBase.HitAdd > 0)
                {
                    BasePackInfo hitAdd = new BasePackInfo();
                    hitAdd.ValueName = "HitAdd";
                    hitAdd.ValueNum = equipBase.HitAdd.ToString();
                    results.Add(hitAdd);
                }
                if (equipBase.MissAdd > 0)
                {
                    BasePackInfo missAdd = new BasePackInfo();
                    missAdd.ValueName = "MissAdd";
                    missAdd.ValueNum = equipBase.MissAdd.ToString();
                    results.Add(missAdd);
                }
                if (equipBase.CritAdd > 0)
                {
                    BasePackInfo critAdd = new BasePackInfo();
                    critAdd.ValueName = "CritAdd";
                    critAdd.ValueNum = equipBase.CritAdd.ToString();
                    results.Add(critAdd);
                }
                if (equipBase.TougAdd > 0)
                {
                    BasePackInfo tougAdd = new BasePackInfo();
                    tougAdd.ValueName = "TougAdd";
                    tougAdd.ValueNum = equipBase.TougAdd.ToString();
                    results.Add(tougAdd);
                }
                if (equipBase.BreakDefendRate > 0)
                {
                    BasePackInfo breakDefend = new BasePackInfo();
                    breakDefend.ValueName = "BreakDefendRate";
                    breakDefend.ValueNum = UtilTools.StringBuilder((equipBase.BreakDefendRate / 100).ToString(), "%");
                    results.Add(breakDefend);
                }
            }
        }
        return results;
    }

    public static List<object> GetEquipStrengthenIncrementByLv(PackDataViewBaseItem info, int strengthenLv)
    {
        int suitWeaponValue = 0;
        matchs = Regex.Matches(info.itemInfo.strID, @"\d\d*");
        if (matchs.Count > 0)
        {
            suitWeaponValue = int.Parse(matchs[0].Value) + 20000000;
        }

        List<object> baseProperty = new List<object>();

        var equipStrength = TemplateManager.GetTemplateData<EquipStrengthenPackData>().GetTemplate(suitWeaponValue);
        if (equipStrength != null)
        {
            if (equipStrength.HPAdd > 0)
            {
                BasePackInfo hpAdd = new BasePackInfo();
                hpAdd.ValueName = "HPAdd";
                hpAdd.ValueNum = (equipStrength.HPAdd * strengthenLv).ToString();
                baseProperty.Add(hpAdd);
            }
            if (equipStrength.MinAttackAdd > 0)
            {
                BasePackInfo attackAdd = new BasePackInfo();
                attackAdd.ValueName = "Attack";
                attackAdd.ValueNum = (equipStrength.MinAttackAdd * strengthenLv).ToString();
                baseProperty.Add(attackAdd);
            }
            if (equipStrength.DefendAdd > 0)
            {
                BasePackInfo defendAdd = new BasePackInfo();
                defendAdd.ValueName = "DefendAdd";
                defendAdd.ValueNum = (equipStrength.DefendAdd * strengthenLv).ToString();
                baseProperty.Add(defendAdd);
            }
            if (equipStrength.HitAdd > 0)
            {
                BasePackInfo hitAdd = new BasePackInfo();
                hitAdd.ValueName = "HitAdd";
                hitAdd.ValueNum = (equipStrength.HitAdd * strengthenLv).ToString();
                baseProperty.Add(hitAdd);
            }
            if (equipStrength.MissAdd > 0)
            {
                BasePackInfo missAdd = new BasePackInfo();
                missAdd.ValueName = "MissAdd";
                missAdd.ValueNum = (equipStrength.MissAdd * strengthenLv).ToString();
                baseProperty.Add(missAdd);
            }
            if (equipStrength.CritAdd > 0)
            {
                BasePackInfo critAdd = new BasePackInfo();
                critAdd.ValueName = "CritAdd";
                critAdd.ValueNum = (equipStrength.CritAdd * strengthenLv).ToString();
                baseProperty.Add(critAdd);
            }
            if (equipStrength.TougAdd > 0)
            {
                BasePackInfo tougAdd = new BasePackInfo();
                tougAdd.ValueName = "TougAdd";
                tougAdd.ValueNum = (equipStrength.TougAdd * strengthenLv).ToString();
                baseProperty.Add(tougAdd);
            }
        }
        return baseProperty;
    }


    /// <summary>
    /// 获取宝石基础属性
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public static List<object> GetJewelBaseProperty(string itemId)
    {
        int basePackageId = 0;
        matchs = Regex.Matches(itemId, @"\d\d*");
        if (matchs.Count > 0)
        {
            basePackageId = int.Parse(matchs[0].Value);
        }

        List<object> baseProperty = new List<object>();
        var jewelBase = TemplateManager.GetTemplateData<JewelBasePackData>().GetTemplate(basePackageId);
        if (jewelBase != null)
        {
            int strAdd = jewelBase.Str;
            int ingAdd = jewelBase.Ing;
            int dexAdd = jewelBase.Dex;
            int staAdd = jewelBase.Sta;
            int attackAdd = jewelBase.AttackAdd;
            int defendAdd = jewelBase.DefendAdd;
            int HPAdd = jewelBase.HPAdd;
            int hitAdd = jewelBase.HitAdd;
            int missAdd = jewelBase.MissAdd;
            int critAdd = jewelBase.CritAdd;
            int tougAdd = jewelBase.TougAdd;
            if (strAdd > 0)
            {
                var strItem = new BasePackInfo();
                strItem.ValueName = "Str";
                strItem.ValueNum = strAdd.ToString();
                baseProperty.Add(strItem);
            }
            if (staAdd > 0)
            {
                var staItem = new BasePackInfo();
                staItem.ValueName = "Sta";
                staItem.ValueNum = staAdd.ToString();
                baseProperty.Add(staItem);
            }
            if (ingAdd > 0)
            {
                var ingItem = new BasePackInfo();
                ingItem.ValueName = "Ing";
                ingItem.ValueNum = ingAdd.ToString();
                baseProperty.Add(ingItem);
            }
            if (dexAdd > 0)
            {
                var dexItem = new BasePackInfo();
                dexItem.ValueName = "Dex";
                dexItem.ValueNum = dexAdd.ToString();
                baseProperty.Add(dexItem);
            }
            if (attackAdd > 0)
            {
                var attackItem = new BasePackInfo();
                attackItem.ValueName = "AttackAdd";
                attackItem.ValueNum = attackAdd.ToString();
                baseProperty.Add(attackItem);
            }
            if (defendAdd > 0)
            {
                var defendItem = new BasePackInfo();
                defendItem.ValueName = "DefendAdd";
                defendItem.ValueNum = defendAdd.ToString();
                baseProperty.Add(defendItem);
            }
            if (HPAdd > 0)
            {
                var HPItem = new BasePackInfo();
                HPItem.ValueName = "HPAdd";
                HPItem.ValueNum = HPAdd.ToString();
                baseProperty.Add(HPItem);
            }
            if (hitAdd > 0)
            {
                var hitItem = new BasePackInfo();
                hitItem.ValueName = "HitAdd";
                hitItem.ValueNum = hitAdd.ToString();
                baseProperty.Add(hitItem);
            }
            if (missAdd > 0)
            {
                var missItem = new BasePackInfo();
                missItem.ValueName = "MissAdd";
                missItem.ValueNum = missAdd.ToString();
                baseProperty.Add(missItem);
            }
            if (critAdd > 0)
            {
                var critItem = new BasePackInfo();
                critItem.ValueName = "CritAdd";
                critItem.ValueNum = critAdd.ToString();
                baseProperty.Add(critItem);
            }
            if (tougAdd > 0)
            {
                var tougItem = new BasePackInfo();
                tougItem.ValueName = "TougAdd";
                tougItem.ValueNum = tougAdd.ToString();
                baseProperty.Add(tougItem);
            }
        }
        return baseProperty;
    }

    public static List<object> GetPropPack(PropPackNew markBasePack)
    {
        List<object> results = new List<object>();
        if (markBasePack != null)
        {
            int strAdd = markBasePack.Str;
            int ingAdd = markBasePack.Ing;
            int dexAdd = markBasePack.Dex;
            int staAdd = markBasePack.Sta;
            int attackAdd = markBasePack.AttackAdd;
            int defendAdd = markBasePack.DefendAdd;
            int HPAdd = markBasePack.HPAdd;
            int minAttackAdd = markBasePack.MinAttackAdd;
            int maxAttackAdd = markBasePack.MaxAttackAdd;
            int critAdd = markBasePack.CritAdd;
            int tougAdd = markBasePack.TougAdd;
            int missAdd = markBasePack.MissAdd;
            int hitAdd = markBasePack.HitAdd;
            int HPRate = markBasePack.HPRate;
            int tougRate = markBasePack.TougRate;
            int missRate = markBasePack.MissRate;
            int hitRate = markBasePack.HitRate;
            int healRate = markBasePack.HealRate;
            int defendRate = markBasePack.DefendRate;
            int critRate = markBasePack.CritRate;
            int attackRate = markBasePack.AttackRate;
            if (HPAdd > 0)
            {
                var HPItem = new BasePackInfo();
                HPItem.ValueName = "HPAdd";
                HPItem.ValueNum = HPAdd.ToString();
                results.Add(HPItem);
            }
            if (attackAdd > 0)
            {
                var attackItem = new BasePackInfo();
                attackItem.ValueName = "AttackAdd";
                attackItem.ValueNum = attackAdd.ToString();
                results.Add(attackItem);
            }
            if (defendAdd > 0)
            {
                var defendItem = new BasePackInfo();
                defendItem.ValueName = "DefendAdd";
                defendItem.ValueNum = defendAdd.ToString();
                results.Add(defendItem);
            }
            if (hitAdd > 0)
            {
                var hitItem = new BasePackInfo();
                hitItem.ValueName = "HitAdd";
                hitItem.ValueNum = hitAdd.ToString();
                results.Add(hitItem);
            }
            if (missAdd > 0)
            {
                var missItem = new BasePackInfo();
                missItem.ValueName = "MissAdd";
                missItem.ValueNum = missAdd.ToString();
                results.Add(missItem);
            }
            if (critAdd > 0)
            {
                var critItem = new BasePackInfo();
                critItem.ValueName = "CritAdd";
                critItem.ValueNum = critAdd.ToString();
                results.Add(critItem);
            }
            if (tougAdd > 0)
            {
                var tougItem = new BasePackInfo();
                tougItem.ValueName = "TougAdd";
                tougItem.ValueNum = tougAdd.ToString();
                results.Add(tougItem);
            }

            if (HPRate > 0)
            {
                var HPItem = new BasePackInfo();
                HPItem.ValueName = "HPRate";
                HPItem.ValueNum = (HPRate / 100f).ToString();
                results.Add(HPItem);
            }
            if (tougRate > 0)
            {
                var tougItem = new BasePackInfo();
                tougItem.ValueName = "TougRate";
                tougItem.ValueNum = (tougRate / 100f).ToString();
                results.Add(tougItem);
            }
            if (missRate > 0)
            {
                var missItem = new BasePackInfo();
                missItem.ValueName = "MissRate";
                missItem.ValueNum = (missRate / 100f).ToString();
                results.Add(missItem);
            }
            if (hitRate > 0)
            {
                var hitItem = new BasePackInfo();
                hitItem.ValueName = "HitRate";
                hitItem.ValueNum = (hitRate / 100f).ToString();
                results.Add(hitItem);
            }
            if (healRate > 0)
            {
                var healItem = new BasePackInfo();
                healItem.ValueName = "HealRate";
                healItem.ValueNum = (healRate / 100f).ToString();
                results.Add(healItem);
            }
            if (defendRate > 0)
            {
                var defendItem = new BasePackInfo();
                defendItem.ValueName = "DefendRate";
                defendItem.ValueNum = (defendRate / 100f).ToString();
                results.Add(defendItem);
            }
            if (critRate > 0)
            {
                var critItem = new BasePackInfo();
                critItem.ValueName = "CritRate";
                critItem.ValueNum = (critRate / 100f).ToString();
                results.Add(critItem);
            }
            if (attackRate > 0)
            {
                var attackItem = new BasePackInfo();
                attackItem.ValueName = "AttackRate";
                attackItem.ValueNum = (attackRate / 100f).ToString();
                results.Add(attackItem);
            }
            if (minAttackAdd > 0)
            {
                var minAttackItem = new BasePackInfo();
                minAttackItem.ValueName = "MinAttackAdd";
                minAttackItem.ValueNum = minAttackAdd.ToString();
                results.Add(minAttackItem);
            }
            if (maxAttackAdd > 0)
            {
                var maxAttackItem = new BasePackInfo();
                maxAttackItem.ValueName = "MaxAttackAdd";
                maxAttackItem.ValueNum = maxAttackAdd.ToString();
                results.Add(maxAttackItem);
            }
            if (strAdd > 0)
            {
                var strItem = new BasePackInfo();
                strItem.ValueName = "Str";
                strItem.ValueNum = strAdd.ToString();
                results.Add(strItem);
            }
            if (staAdd > 0)
            {
                var staItem = new BasePackInfo();
                staItem.ValueName = "Sta";
                staItem.ValueNum = staAdd.ToString();
                results.Add(staItem);
            }
            if (ingAdd > 0)
            {
                var ingItem = new BasePackInfo();
                ingItem.ValueName = "Ing";
                ingItem.ValueNum = ingAdd.ToString();
                results.Add(ingItem);
            }
            if (dexAdd > 0)
            {
                var dexItem = new BasePackInfo();
                dexItem.ValueName = "Dex";
                dexItem.ValueNum = dexAdd.ToString();
                results.Add(dexItem);
            }
        }
        return results;
    }

    /// <summary>
    /// 获取淬炼等级加成属性
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static Dictionary<string, int> GetSmeltLevelProperty(int level)
    {
        Dictionary<string, int> maps = new Dictionary<string, int>();
        if (level == 0)
        {
            maps.Add("GaintValAdd", 0);
            return maps;
        }

        var smeltLv = TemplateManager.GetTemplateData<SmeltLevelPropData>().GetTemplate(level);
        if (smeltLv != null)
        {
            int strAdd = smeltLv.Str;
            int ingAdd = smeltLv.Ing;
            int dexAdd = smeltLv.Dex;
            int staAdd = smeltLv.Sta;
            int attackAdd = smeltLv.AttackAdd;
            int defendAdd = smeltLv.DefendAdd;
            int HPAdd = smeltLv.HPAdd;
            int gaintValAdd = smeltLv.GaintValAdd;
            if (strAdd > 0)
            {
                maps.Add("Str", strAdd);
            }
            if (staAdd > 0)
            {
                maps.Add("Sta", staAdd);
            }
            if (ingAdd > 0)
            {
                maps.Add("Ing", ingAdd);
            }
            if (dexAdd > 0)
            {
                maps.Add("Dex", dexAdd);
            }
            if (attackAdd > 0)
            {
                maps.Add("AttackAdd", attackAdd);
            }
            if (defendAdd > 0)
            {
                maps.Add("DefendAdd", defendAdd);
            }
            if (HPAdd > 0)
            {
                maps.Add("HPAdd", HPAdd);
            }
            if (gaintValAdd > 0)
            {
                maps.Add("GaintValAdd", gaintValAdd);
            }
        }
        return maps;
    }

    /// <summary>
    /// 检测职业是否符合装备限制
    /// </summary>
    /// <param name="job"></param>
    /// <param name="limit"></param>
    /// <returns></returns>
    public static bool CheckSuitEquip(int job, int limit)
    {
        int byteValue = 0;
        while (limit != 0)
        {
            byteValue = limit % 10;
            if (byteValue == job)
            {
                return true;
            }
            limit = limit / 10;
        }
        return false;
    }

    /// <summary>
    /// 将整数转换成万以上带万字的字符串
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static string GetBigNum(long num)
    {
        if (num >= 100000)
        {
            return string.Format(TextManager.GetString("NormalItem_Wang"), num / 10000);
        }
        return num.ToString();
    }

    /// <summary>
    /// 获取附魂基础属性
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static List<object> GetEnchantBaseProperty(EnchantingInfo info)
    {
        PropPackNew basePack = TemplateManager.GetTemplateData<EnchantBasePackData>().GetTemplate(int.Parse(info.strBasePackage));
        return GetPropList(basePack);
    }

    /// <summary>
    /// 获取强化套装属性
    /// </summary>
    /// <param name="basePackage"></param>
    /// <returns></returns>
    public static List<object> GetEquipSuitBaseProperty(int basePackage)
    {
        PropPackNew pack = TemplateManager.GetTemplateData<EquipStrengthenPackData>().GetTemplate(basePackage);
        return GetPropList(pack);
    }

    /// <summary>
    /// 获取单条属性和值
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string GetPropNameAndValue(BasePackInfo info)
    {
        if (info.ValueName.Contains("Rate"))
        {
            return UtilTools.StringBuilder(TextManager.GetUIString(info.ValueName), "+", info.ValueNum, "%");
        }
        else
        {
            return UtilTools.StringBuilder(TextManager.GetUIString(info.ValueName), "+", info.ValueNum);
        }
    }

    /// <summary>
    /// 获取属性包的属性列表
    /// </summary>
    /// <param name="basePack"></param>
    /// <returns></returns>
    public static List<object> GetPropList(PropPackNew basePack)
    {
        List<object> result = new List<object>();
        if (basePack != null)
        {
            int strAdd = basePack.Str;
            int ingAdd = basePack.Ing;
            int dexAdd = basePack.Dex;
            int staAdd = basePack.Sta;
            int attackAdd = basePack.AttackAdd;
            int defendAdd = basePack.DefendAdd;
            int HPAdd = basePack.HPAdd;
            int minAttackAdd = basePack.MinAttackAdd;
            int maxAttackAdd = basePack.MaxAttackAdd;
            int critAdd = basePack.CritAdd;
            int tougAdd = basePack.TougAdd;
            int missAdd = basePack.MissAdd;
            int hitAdd = basePack.HitAdd;
            int HPRate = basePack.HPRate;
            int tougRate = basePack.TougRate;
            int missRate = basePack.MissRate;
            int hitRate = basePack.HitRate;
            int healRate = basePack.HealRate;
            int defendRate = basePack.DefendRate;
            int critRate = basePack.CritRate;
            int attackRate = basePack.AttackRate;
            int breakDefendRate = basePack.BreakDefendRate;
            if (HPAdd > 0)
            {
                var HPItem = new BasePackInfo();
                HPItem.ValueName = "HPAdd";
                HPItem.ValueNum = HPAdd.ToString();
                result.Add(HPItem);
            }
            if (attackAdd > 0)
            {
                var attackItem = new BasePackInfo();
                attackItem.ValueName = "AttackAdd";
                attackItem.ValueNum = attackAdd.ToString();
                result.Add(attackItem);
            }
            if (defendAdd > 0)
            {
                var defendItem = new BasePackInfo();
                defendItem.ValueName = "DefendAdd";
                defendItem.ValueNum = defendAdd.ToString();
                result.Add(defendItem);
            }
            if (hitAdd > 0)
            {
                var hitItem = new BasePackInfo();
                hitItem.ValueName = "HitAdd";
                hitItem.ValueNum = hitAdd.ToString();
                result.Add(hitItem);
            }
            if (missAdd > 0)
            {
                var missItem = new BasePackInfo();
                missItem.ValueName = "MissAdd";
                missItem.ValueNum = missAdd.ToString();
                result.Add(missItem);
            }
            if (critAdd > 0)
            {
                var critItem = new BasePackInfo();
                critItem.ValueName = "CritAdd";
                critItem.ValueNum = critAdd.ToString();
                result.Add(critItem);
            }
            if (tougAdd > 0)
            {
                var tougItem = new BasePackInfo();
                tougItem.ValueName = "TougAdd";
                tougItem.ValueNum = tougAdd.ToString();
                result.Add(tougItem);
            }

            if (HPRate > 0)
            {
                var HPItem = new BasePackInfo();
                HPItem.ValueName = "HPRate";
                HPItem.ValueNum = (HPRate / 100f).ToString();
                result.Add(HPItem);
            }
            if (tougRate > 0)
            {
                var tougItem = new BasePackInfo();
                tougItem.ValueName = "TougRate";
                tougItem.ValueNum = (tougRate / 100f).ToString();
                result.Add(tougItem);
            }
            if (missRate > 0)
            {
                var missItem = new BasePackInfo();
                missItem.ValueName = "MissRate";
                missItem.ValueNum = (missRate / 100f).ToString();
                result.Add(missItem);
            }
            if (hitRate > 0)
            {
                var hitItem = new BasePackInfo();
                hitItem.ValueName = "HitRate";
                hitItem.ValueNum = (hitRate / 100f).ToString();
                result.Add(hitItem);
            }
            if (healRate > 0)
            {
                var healItem = new BasePackInfo();
                healItem.ValueName = "HealRate";
                healItem.ValueNum = (healRate / 100f).ToString();
                result.Add(healItem);
            }
            if (defendRate > 0)
            {
                var defendItem = new BasePackInfo();
                defendItem.ValueName = "DefendRate";
                defendItem.ValueNum = (defendRate / 100f).ToString();
                result.Add(defendItem);
            }
            if (critRate > 0)
            {
                var critItem = new BasePackInfo();
                critItem.ValueName = "CritRate";
                critItem.ValueNum = (critRate / 100f).ToString();
                result.Add(critItem);
            }
            if (attackRate > 0)
            {
                var attackItem = new BasePackInfo();
                attackItem.ValueName = "AttackRate";
                attackItem.ValueNum = (attackRate / 100f).ToString();
                result.Add(attackItem);
            }
            if (breakDefendRate > 0)
            {
                var breakItem = new BasePackInfo();
                breakItem.ValueName = "BreakDefendRate";
                breakItem.ValueNum = (breakDefendRate / 100f).ToString();
                result.Add(breakItem);
            }
            if (minAttackAdd > 0)
            {
                var minAttackItem = new BasePackInfo();
                minAttackItem.ValueName = "MinAttackAdd";
                minAttackItem.ValueNum = minAttackAdd.ToString();
                result.Add(minAttackItem);
            }
            if (maxAttackAdd > 0)
            {
                var maxAttackItem = new BasePackInfo();
                maxAttackItem.ValueName = "MaxAttackAdd";
                maxAttackItem.ValueNum = maxAttackAdd.ToString();
                result.Add(maxAttackItem);
            }
            if (strAdd > 0)
            {
                var strItem = new BasePackInfo();
                strItem.ValueName = "Str";
                strItem.ValueNum = strAdd.ToString();
                result.Add(strItem);
            }
            if (staAdd > 0)
            {
                var staItem = new BasePackInfo();
                staItem.ValueName = "Sta";
                staItem.ValueNum = staAdd.ToString();
                result.Add(staItem);
            }
            if (ingAdd > 0)
            {
                var ingItem = new BasePackInfo();
                ingItem.ValueName = "Ing";
                ingItem.ValueNum = ingAdd.ToString();
                result.Add(ingItem);
            }
            if (dexAdd > 0)
            {
                var dexItem = new BasePackInfo();
                dexItem.ValueName = "Dex";
                dexItem.ValueNum = dexAdd.ToString();
                result.Add(dexItem);
            }
        }

        return result;
    }

    public static string GetItemColor(int iColorLevel)
    {
        var result = string.Empty;
        switch ((ItemQuality)iColorLevel)
        {
            case ItemQuality.Green:
                result = "#6BDE44FF"; break;
            case ItemQuality.Blue:
                result = "#36BAEBFF"; break;
            case ItemQuality.Purple:
                result = "#C049F2FF"; break;
            case ItemQuality.Orange:
                result = "#E7851CFF"; break;
            default:
                result = "#EEEBE9FF"; break;
        }
        return result;
    }

    public static MoneyRecordData.CapitalType GetCapitalTypeByItemId(string itemId)
    {
        MoneyRecordData.CapitalType type = MoneyRecordData.CapitalType.CAPITAL_COPPER;
        ItemInfo info = GetItemInfo(itemId, 0);
        if (info != null && info.itemType == ItemInfoType.Capital)
        {
            switch (itemId)
            {
                case "CapitalCopper":
                    type = MoneyRecordData.CapitalType.CAPITAL_COPPER;
                    break;
                case "CapitalTradeSilver":
                    type = MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER;
                    break;
                case "CapitalSilver":
                    type = MoneyRecordData.CapitalType.CAPITAL_Gold;
                    break;
                case "CapitalSmelt":
                    type = MoneyRecordData.CapitalType.CAPITAL_SMELT;
                    break;
                case "CapitalGuild":
                    break;
                case "CapitalExploit":
                    type = MoneyRecordData.CapitalType.CAPITAL_HONOR;
                    break;
                case "CapitalBattleSoul":
                    break;
                case "CapitalChivalry":
                    type = MoneyRecordData.CapitalType.CAPITAL_CHIVALRY;
                    break;
                case "CapitalWishScore":
                    break;
                case "BlackMarket":
                    break;
                case "FrontierScore":
                    break;
                case "FriendShip":
                    break;
                case "GuildCapital":
                    break;
                case "GuildExp":
                    break;
                case "GuildBossExp":
                    break;
                default:
                    break;
            }
            return type;
        }
        return type;
    }

    /// <summary>
    /// 分割处理带道具消息
    /// </summary>
    /// <param name="st"></param>
    /// <param name="itemInfos"></param>
    /// <returns></returns>
    public static bool GetItemInfoByString(string st, ref Dictionary<ItemInfo, int> itemInfos)
    {
        bool isNull = true;
        string[] strs = st.Split(';');
        if (strs.Length == 0)
        {
            return false;
        }
        foreach (var str in strs)
        {
            string[] strInfo = str.Split(',');
            if (strInfo.Length < 2)
            {
                continue;
            }
            var info = GetItemInfo(strInfo[0]);
            if (info == null)
            {
                continue;
            }
            if (itemInfos.ContainsKey(info))
            {
                itemInfos[info] += int.Parse(strInfo[1]);
            }
            else
            {
                itemInfos.Add(info, int.Parse(strInfo[1]));
            }
            isNull = false;
        }
        return !isNull;
    }

    /// <summary>
    /// 分割处理带道具消息
    /// </summary>
    /// <param name="st"></param>
    /// <param name="itemInfos"></param>
    /// <returns></returns>
    public static bool GetItemInfoByStr(string st, ref Dictionary<ItemInfo, int> itemInfos)
    {
        bool isNull = true;
        string[] strs = st.Split(';');
        if (strs.Length == 0)
        {
            return false;
        }
        foreach (var str in strs)
        {
            string[] strInfo = str.Split(':');
            if (strInfo.Length < 2)
            {
                continue;
            }
            var info = GetItemInfo(strInfo[0]);
            if (info == null)
            {
                continue;
            }
            if (itemInfos.ContainsKey(info))
            {
                itemInfos[info] += int.Parse(strInfo[1]);
            }
            else
            {
                itemInfos.Add(info, int.Parse(strInfo[1]));
            }
            isNull = false;
        }
        return !isNull;
    }

    /// <summary>
    /// 叠加精炼信息
    /// </summary>
    /// <param name="propPack"></param>
    /// <param name="refineData"></param>
    /// <returns></returns>
    public static PropPackNew CombineRefinePropPkg(PropPackNew propPack, int[] refineData)
    {
        int index = 0;
        PropPackNew result = new PropPackNew().CombinePack(propPack);
        if (propPack.Str != 0 && index < refineData.Length)
        {
            result.Str = propPack.Str + refineData[index];
            index++;
        }

        if (propPack.Ing != 0 && index < refineData.Length)
        {
            result.Ing = propPack.Ing + refineData[index];
            index++;
        }

        if (propPack.Dex != 0 && index < refineData.Length)
        {
            result.Dex = propPack.Dex + refineData[index];
            index++;
        }

        if (propPack.Sta != 0 && index < refineData.Length)
        {
            result.Sta = propPack.Sta + refineData[index];
            index++;
        }

        if (propPack.HPAdd != 0 && index < refineData.Length)
        {
            result.HPAdd = propPack.HPAdd + refineData[index];
            index++;
        }

        if (propPack.AttackAdd != 0 && index < refineData.Length)
        {
            result.AttackAdd = propPack.AttackAdd + refineData[index];
            index++;
        }

        if (propPack.MinAttackAdd != 0 && index < refineData.Length)
        {
            result.MinAttackAdd = propPack.MinAttackAdd + refineData[index];
            index++;
        }

        if (propPack.MaxAttackAdd != 0 && index < refineData.Length)
        {
            result.MaxAttackAdd = propPack.MaxAttackAdd + refineData[index];
            index++;
        }

        if (propPack.DefendAdd != 0 && index < refineData.Length)
        {
            result.DefendAdd = propPack.DefendAdd + refineData[index];
            index++;
        }

        if (propPack.HitAdd != 0 && index < refineData.Length)
        {
            result.HitAdd = propPack.HitAdd + refineData[index];
            index++;
        }

        if (propPack.MissAdd != 0 && index < refineData.Length)
        {
            result.MissAdd = propPack.MissAdd + refineData[index];
            index++;
        }

        if (propPack.CritAdd != 0 && index < refineData.Length)
        {
            result.CritAdd = propPack.CritAdd + refineData[index];
            index++;
        }

        if (propPack.TougAdd != 0 && index < refineData.Length)
        {
            result.TougAdd = propPack.TougAdd + refineData[index];
            index++;
        }

        if (propPack.RunSpeedAdd != 0 && index < refineData.Length)
        {
            result.RunSpeedAdd = propPack.RunSpeedAdd + refineData[index];
            index++;
        }

        if (propPack.AttackRate != 0 && index < refineData.Length)
        {
            result.AttackRate = propPack.AttackRate + refineData[index];
            index++;
        }

        if (propPack.DefendRate != 0 && index < refineData.Length)
        {
            result.DefendRate = propPack.DefendRate + refineData[index];
            index++;
        }

        if (propPack.BreakDefendRate != 0 && index < refineData.Length)
        {
            result.BreakDefendRate = propPack.BreakDefendRate + refineData[index];
            index++;
        }

        if (propPack.HPRate != 0 && index < refineData.Length)
        {
            result.HPRate = propPack.HPRate + refineData[index];
            index++;
        }

        if (propPack.MissRate != 0 && index < refineData.Length)
        {
            result.MissRate = propPack.MissRate + refineData[index];
            index++;
        }

        if (propPack.HitRate != 0 && index < refineData.Length)
        {
            result.HitRate = propPack.HitRate + refineData[index];
            index++;
        }

        if (propPack.CritRate != 0 && index < refineData.Length)
        {
            result.CritRate = propPack.CritRate + refineData[index];
            index++;
        }

        if (propPack.TougRate != 0 && index < refineData.Length)
        {
            result.TougRate = propPack.TougRate + refineData[index];
            index++;
        }

        if (propPack.HealRate != 0 && index < refineData.Length)
        {
            result.HealRate = propPack.HealRate + refineData[index];
            index++;
        }

        if (propPack.GaintValAdd != 0 && index < refineData.Length)
        {
            result.GaintValAdd = propPack.GaintValAdd + refineData[index];
            index++;
        }

        return result;
    }


    /// <summary>
    /// 翻译整数属性包
    /// </summary>
    /// <param name="equipPack"></param>
    /// <returns></returns>
    public static Dictionary<string, string> TranlateBasePack(PropPackNew equipPack)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (equipPack.Str > 0)
        {
            result.Add("Str", equipPack.Str.ToString());
        }

        if (equipPack.Ing > 0)
        {
            result.Add("Ing", equipPack.Ing.ToString());
        }

        if (equipPack.Dex > 0)
        {
            result.Add("Dex", equipPack.Dex.ToString());
        }

        if (equipPack.Sta > 0)
        {
            result.Add("Sta", equipPack.Sta.ToString());
        }

        if (equipPack.HPAdd > 0)
        {
            result.Add("HPAdd", equipPack.HPAdd.ToString());
        }

        if (equipPack.HPRate > 0)
        {
            result.Add("HPRate", equipPack.HPRate.ToString());
        }

        if (equipPack.AttackAdd > 0)
        {
            result.Add("AttackAdd", equipPack.AttackAdd.ToString());
        }

        if (equipPack.AttackRate > 0)
        {
            result.Add("AttackRate", equipPack.AttackRate.ToString());
        }

        if (equipPack.DefendAdd > 0)
        {
            result.Add("DefendAdd", equipPack.DefendAdd.ToString());
        }

        if (equipPack.DefendRate > 0)
        {
            result.Add("DefendRate", equipPack.DefendRate.ToString());
        }

        if (equipPack.HitAdd > 0)
        {
            result.Add("HitAdd", equipPack.HitAdd.ToString());
        }

        if (equipPack.HitRate > 0)
        {
            result.Add("HitRate", (equipPack.HitRate).ToString());
        }

        if (equipPack.MissAdd > 0)
        {
            result.Add("MissAdd", (equipPack.MissAdd).ToString());
        }

        if (equipPack.MissRate > 0)
        {
            result.Add("MissRate", (equipPack.MissRate).ToString());
        }

        if (equipPack.CritAdd > 0)
        {
            result.Add("CritAdd", equipPack.CritAdd.ToString());
        }

        if (equipPack.CritRate > 0)
        {
            result.Add("CritRate", (equipPack.CritRate).ToString());
        }

        if (equipPack.TougAdd > 0)
        {
            result.Add("TougAdd", equipPack.TougAdd.ToString());
        }

        if (equipPack.TougRate > 0)
        {
            result.Add("TougRate", (equipPack.TougRate).ToString());
        }

        if (equipPack.HealRate > 0)
        {
            result.Add("HealRate", (equipPack.HealRate).ToString());
        }

        if (equipPack.RunSpeedAdd > 0)
        {
            result.Add("RunSpeed", equipPack.RunSpeedAdd.ToString());
        }
        return result;
    }
}
