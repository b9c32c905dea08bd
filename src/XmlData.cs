/*
 * A ScriptableObject asset that lists XML data tables, each with an id, data file path, structure
 * file and category, plus a list of categories. An enabled asset with at least one table becomes
 * the static Instance, which other code uses to turn a table id into a file path or structure
 * name. LoadXml replaces this asset's lists with another asset's while keeping the local notLoad
 * and notCode choices per table id.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.IO;
using UnityEngine;

/// <summary>
/// Xml加载链接文件
/// </summary>
[CreateAssetMenu(menuName = "火龙开发/DataSet/XmlDataSet")]
public class XmlDataSet : ScriptableObject
{
    public static string dataPathwayPath
    {
        get
        {
            // "/proj/client/Assets" becomes "/proj/SelroRel/DataPathway.xml". A data path without
            // "client/Assets" is used unchanged.
            return Application.dataPath.Replace("client/Assets","SelroRel") + "/DataPathway.xml";
        }
    }

    public bool IsLoading;
    public static XmlDataSet Instance = null;       //当前引用实例
    public static string templatePath = string.Format("AssetData/Configs/Tables/DataSet/");

    public List<XmlDataPathClass> Classe = new List<XmlDataPathClass>();
    public List<XmlDataPathInfo> Property = new List<XmlDataPathInfo>();

    /// <summary>
    /// 链接文件档案
    /// </summary>
    public bool IsNew { get { return Property.Count == 0; } }

    /// <summary>
    /// 获取子目录文件路径
    /// </summary>
    public string GetDataSetPath(string id)
    {
        // The first entry with a matching id wins. Its Data path is joined to the project root,
        // taken as dataPath with the text "Assets" removed. An unknown id gives an empty string.
        var info = Property.Find(a => a.Id == id);
        if (info != null)
        {
            return "{0}/{1}".FormatEx(Application.dataPath.Replace("Assets", string.Empty), info.Data);
        }
        return string.Empty;
    }

    /// <summary>
    /// An asset with no tables does not become Instance here and does not clear it in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        //正式版不引用
        if (IsNew)
        {
            return;
        }

        Instance = this;
    }

    private void OnDisable()
    {
        if (IsNew)
        {
            return;
        }
        Instance = null;
    }

    /// <summary>
    /// 加载XmL数据
    /// </summary>
    public void LoadXml(XmlDataSet xmlDataSet)
    {
        if (xmlDataSet == null)
        {
            return;
        }

        // Takes over Instance only when none is set.
        if (Instance == null)
        {
            Instance = this;
        }

        // The lists are shared with the source asset, not copied, and the flag carry-over below
        // writes into the source's entries.
        Classe = xmlDataSet.Classe;
        for (int i = 0; i < xmlDataSet.Property.Count; i++)
        {
            // Flags are matched by Id against this asset's current list before it is replaced.
            // Source entries without a match keep their own flags.
            var info = Property.Find(a => a.Id == xmlDataSet.Property[i].Id);
            if (info != null)
            {
                xmlDataSet.Property[i].notLoad = info.notLoad;
                xmlDataSet.Property[i].notCode = info.notCode;
            }
        }

        Property = xmlDataSet.Property;
    }

    /// <summary>
    /// 获取结构名称
    /// </summary>
    public string GetStructName(string id)
    {
        // Only the text before the first comma is the id, so "Item,3" looks up "Item". The result
        // is the Struct file name without folder or extension.
        var info = Property.Find(a => a.Id == id.Split(',')[0]);
        if (info != null)
        {
            return Path.GetFileNameWithoutExtension(info.Struct);
        }
        return string.Empty;
    }

}

/// <summary>
/// Xml链接文件数据存储
/// </summary>
[Serializable]
public class XmlDataPathInfo
{
    public string Id;
    public string Name;
    public string Data;
    public string Struct;
    public string Define;
    public string Class;
    /// <summary>
    /// notLoad and notCode are kept across LoadXml for matching ids.
    /// </summary>
    public bool notLoad;
    public bool notCode;
}

/// <summary>
/// Xml数据文件分类
/// </summary>
[Serializable]
public class XmlDataPathClass
{
    public string Id;
    public string Name;
    public string Class;
}
