/*
 * Resolves equipment IDs whose tenth character encodes a dye level. GetEquipItemInfo zeroes that
 * digit to find the base template, then returns a copy with the dye level set and the add-package
 * digit replaced. GetEquipModelPath picks a model from that result by sex.
 */
using UnityEngine;

public class EquipClientData : TemplateDict<string, EquipItemInfo>
{
    public EquipClientData() { }

    public override void Init()
    {
        base.Init();
    }

    public EquipItemInfo GetEquipItemInfo(string strID)
    {
        char[] charTemp = strID.ToCharArray();
        int colorLevel = 0;
        char correspondLvlChar = '0';
        // For example, ID 1000000003 gives colorLevel 3 and lookup key 1000000000, and an add
        // package of 12340 then becomes 12343. If the ID is shorter than ten characters or has 0
        // at index 9, the digit written into the add package is 0.
        if (charTemp.Length > 9 && charTemp[9] != '0')
        {
            correspondLvlChar = charTemp[9];
            colorLevel = TemplateUtilTools.IntParse(charTemp[9].ToString(), 0);
            ///将染色等级代表的值赋为0
            charTemp[9] = '0';
            strID = new string(charTemp);
        }

        if (this.HasTemplate(strID))
        {
            //这里将克隆一个拷贝
            EquipItemInfo equipItemInfo = this.GetTemplate(strID).CopyEquipInfo();
            //替换染色等级
            equipItemInfo.iColorLevel = colorLevel;
            //替换 + 级别 
            charTemp = equipItemInfo.strAddPackage.ToString().ToCharArray();
            if (charTemp.Length > 4)
            {
                charTemp[4] = correspondLvlChar;
            }
            equipItemInfo.strAddPackage = TemplateUtilTools.IntParse(new string(charTemp), 0);

            return equipItemInfo;
        }
        // Unknown IDs return null, which GetEquipModelPath turns into an empty path.
        return null;
    }

    public string GetEquipModelPath(string strID, int sex)
    {
        string modelPath = string.Empty;

        EquipItemInfo equipItem = GetEquipItemInfo(strID);
        if (equipItem != null)
        {
            // Sex 1 picks the male model and 2 the female model; any other value gives an empty
            // string.
            if (sex == 1)
            {
                modelPath = equipItem.strOriMaleModel2;
            }
            else if (sex == 2)
            {
                modelPath = equipItem.strOriFemaleModel2;
            }
        }

        return modelPath;
    }

}
