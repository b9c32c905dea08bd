/*
 * Parses the assembled partner list into one ThirdPartnerInfo for the partner whose id matches
 * CurLookPartnerID, then runs the stored callback. Records of eight items each start at position
 * 8. Skills and gifts arrive as comma-separated strings, which ParsePetSkill and ParsePetGift
 * read.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core.net;
using Galletro.Client.Core.Util;
using System;
public class ThirdRolePetInfo : ThirdRoleData
{
    public ThirdRolePetInfo()
    {
    }
    private ThirdPartnerInfo petVo = null;
    public ThirdPartnerInfo PetVo
    {
        get { return petVo; }
    }
    /// <summary>
    /// Must be set before the final segment arrives, because assembly parses the list at once.
    /// </summary>
    private string curLookPartnerID = string.Empty;
    public string CurLookPartnerID
    {
        set { curLookPartnerID = value; }
        get { return curLookPartnerID; }
    }

    protected override void ToView()
    {
        FreshPetInfo(fullData);
    }
    private void FreshPetInfo(VarList args)
    {
        if (args == null)
        {
            return;
        }
        int index = 8;
        int count = args.GetCount();
        // A fresh object is made on each pass, so if no record matches, PetVo holds only default
        // values.
        petVo = new ThirdPartnerInfo();
        while (index < count)
        {
            string petID = args.GetString(index++, string.Empty);
            if (petVo == null) petVo = new ThirdPartnerInfo();
            // Record layout is id, level, star, step, fight state, score, skills, gifts. With
            // records at 8 and 16, a mismatch on the first moves index from 9 to 16.
            if (petID == CurLookPartnerID)
            {
                petVo.partnerID = petID;
                petVo.level = args.GetInt32(index++, 0);
                petVo.starLevel = args.GetInt32(index++, 0);
                petVo.stepLevel = args.GetInt32(index++, 0);
                petVo.fightState = args.GetInt32(index++, 0);
                petVo.score = args.GetInt32(index++, 0);
                ParsePetSkill(petVo, args.GetString(index++, string.Empty));
                ParsePetGift(petVo, args.GetString(index++, string.Empty));
            }
            else
            {
                index += 7;
            }
        }
        if (RefreshPanel != null)
        {
            RefreshPanel();
        }
    }
    /// <summary>
    /// 解析技能
    /// </summary>
    void ParsePetSkill(ThirdPartnerInfo vo, string str)
    {
        if (vo == null) return;
        if (string.IsNullOrEmpty(str)) return;
        try
        {
            // Expects pairs such as 101:2,102:4, which give skilllDic entries 101 to 2 and 102 to
            // 4. Pieces without exactly one colon are skipped, and a repeated id keeps its last
            // value.
            String[] strs = str.Split(',');
            if (strs == null) return;
            int len = strs.Length;
            if (len > 0)
            {
                for (int i = 0; i < len; i++)
                {
                    String[] ss = strs[i].Split(':');
                    if (ss == null || ss.Length != 2)
                        continue;
                    if (vo.skilllDic.ContainsKey(ss[0]))
                    {
                        vo.skilllDic[ss[0]] = UtilTools.IntParse(ss[1]);
                    }
                    else
                    {
                        vo.skilllDic.Add(ss[0], UtilTools.IntParse(ss[1]));
                    }
                }
            }
        }
        catch (System.Exception)
        {
            // A failure logs the raw string. Entries added before the failure stay in the
            // dictionary.
            LogSystem.LogError("ThirdRolePetContainer.ParsePetSkill   Error-->" + str);
        }
    }
    /// <summary>
    /// 解析天赋
    /// </summary>
    void ParsePetGift(ThirdPartnerInfo vo, string str)
    {
        if (vo == null) return;
        if (string.IsNullOrEmpty(str)) return;
        try
        {
            // The gifts array is replaced by the split values. A null or empty string leaves the
            // previous array in place.
            vo.gifts = str.Split(',');
        }
        catch (System.Exception)
        {
            LogSystem.LogError("ThirdRolePetContainer.ParsePetGift   Error-->" + str);
        }
    }

}
