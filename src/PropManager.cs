/*
 * Provides static lookups for attribute packs in several template tables, plus a decoder that
 * turns a packed integer into an attribute name and value. Each pack getter returns null when its
 * table is not loaded or has no entry for the id, so callers must check the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropManager
{
    public static Dictionary<string, string> mPropTypeTable = new Dictionary<string, string>();
    public static Dictionary<string, PropPack> mSkillDescPropDict = new Dictionary<string, PropPack>();


    public static PropPackNew GetMarkExtraPack(int id)
    {
        MarkLevelExtraData markExtraPackTemplateData = TemplateManager.GetTemplateData<MarkLevelExtraData>();
        // HasTemplate is checked first, so a missing id gives null.
        if (markExtraPackTemplateData != null && markExtraPackTemplateData.HasTemplate(id))
        {
            return markExtraPackTemplateData.GetTemplate(id);
        }
        return null;
    }

    public static PropPackNew GetFashionPropPack(int id)
    {
        FashionBasePackData fashionPackTemplateData = TemplateManager.GetTemplateData<FashionBasePackData>();
        if (fashionPackTemplateData != null && fashionPackTemplateData.HasTemplate(id))
        {
            return fashionPackTemplateData.GetTemplate(id);
        }
        return null;
    }

    public static PropPackNew GetMeridianPack(int id)
    {
        BianstoneAttributePackData meridianPackTemplateData = TemplateManager.GetTemplateData<BianstoneAttributePackData>();
        if (meridianPackTemplateData != null && meridianPackTemplateData.HasTemplate(id))
        {
            return meridianPackTemplateData.GetTemplate(id);
        }
        return null;
    }

    public static PropPackNew GetRankPropPack(int id)
    {
        PeeragePropData rankPropTemplateData = TemplateManager.GetTemplateData<PeeragePropData>();
        if (rankPropTemplateData != null && rankPropTemplateData.HasTemplate(id))
        {
            return rankPropTemplateData.GetTemplate(id);
        }
        return null;
    }

    public static PropPackNew GetTitlePropPack(int id)
    {
        TitlePropData titlePropPackTemplateData = TemplateManager.GetTemplateData<TitlePropData>();
        if (titlePropPackTemplateData != null && titlePropPackTemplateData.HasTemplate(id))
        {
            return titlePropPackTemplateData.GetTemplate(id);
        }
        return null;
    }

    public static PropPackNew GetTitleBasePack(int id)
    {
        TitleBasePackData titleBasePackTemplateData = TemplateManager.GetTemplateData<TitleBasePackData>();
        if (titleBasePackTemplateData != null && titleBasePackTemplateData.HasTemplate(id))
        {
            return titleBasePackTemplateData.GetTemplate(id);
        }
        return null;
    }

    /// <summary>
    /// packageID packs two numbers: the part above 100000 picks the PropAnalysis entry, and the low
    /// five digits count steps. Example: 300025 with Step 2 gives entry 3 and ValueNum "50". With
    /// no entry, both fields stay empty strings.
    /// </summary>
    public static BasePackInfo GetBaseInfo(int packageID)
    {
        BasePackInfo baseInfo = new BasePackInfo { ValueName = string.Empty, ValueNum = string.Empty };
        int temp = packageID / 100000;
        if (TemplateManager.GetTemplateData<PropAnalysisData>().HasTemplate(temp))
        {
            PropAnalysisTpl reader = TemplateManager.GetTemplateData<PropAnalysisData>().GetTemplate(temp);
            baseInfo.ValueName = reader.PropName;
            baseInfo.ValueNum = ((packageID % 100000) * reader.Step).ToString();
        }

        return baseInfo;
    }
}
