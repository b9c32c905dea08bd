/*
 * Holds a versioned asset list read from XML whose root is Assets, with a Version attribute and
 * one element per asset carrying Asset, Md5, Id, Size, Patch and an optional DLC. Both loaders
 * build an instance and run Parse(XmlDocument), returning null for empty text, a missing file or a
 * wrong root. Parse fills the name and id lookups and the sorted DLC levels. Differ compares two
 * lists by Patch, and Save writes the list back in the same attribute layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;

public class ResourceVersionListInfo
{
    public int version; 
    public Dictionary<string, VersionAssetData> name2assets; //资源名和资源数据
    public Dictionary<int, VersionAssetData> id2assets;      //资源Id和资源数据
    public List<int> dlcLevels;                               //各个dlc level
    /// <summary>
    /// Stays -1 until a level is seen; Parse raises it to the highest level found.
    /// </summary>
    public int maxDLCLevel = -1;                            //最高的dlc level

    static public ResourceVersionListInfo LoadFromXmlText(string xml)
    {	
        if(string.IsNullOrEmpty(xml))
        {
            return null;
        }
        
        ResourceVersionListInfo self = new ResourceVersionListInfo();
        XmlDocument doc = new XmlDocument();

        doc.LoadXml(xml);

        if (self.Parse(doc))
        {
            return self;
        }        

        return null;
    }	

    static public ResourceVersionListInfo LoadFromXmlPath(string path)
    {
		// A missing file gives null, but malformed XML still throws from Load.
		if(!File.Exists(path))
		{
			return null;
		}
        ResourceVersionListInfo self = new ResourceVersionListInfo();
        XmlDocument doc = new XmlDocument();

        doc.Load(path);

        if (self.Parse(doc))
        {
            return self;
        }

        return null;
    }
    
    private bool Parse(XmlDocument doc)
    {
        name2assets = new Dictionary<string, VersionAssetData>();
        id2assets = new Dictionary<int, VersionAssetData>();
        Dictionary<int, bool> tmpLevels = new Dictionary<int, bool>();
        dlcLevels = new List<int>();

        // The root is read from doc.FirstChild, so a leading XML declaration or comment is taken
        // as the first node and fails this check.
        if (doc.FirstChild.Name != "Assets")
        {
            return false;
        }

        version = int.Parse(((XmlElement)doc.FirstChild).GetAttribute("Version"));

        foreach (XmlElement element in doc.FirstChild.ChildNodes)
        {
            // Every attribute except DLC is required: GetAttribute returns an empty string for a
            // missing one, and int.Parse then throws. A child of the root that is not an element
            // fails the foreach cast, and a repeated Asset or Id makes Add throw.
            VersionAssetData data = new VersionAssetData(element.GetAttribute("Asset"), element.GetAttribute("Md5"), int.Parse(element.GetAttribute("Id")), int.Parse(element.GetAttribute("Size")), int.Parse(element.GetAttribute("Patch")), element.HasAttribute("DLC") ? int.Parse(element.GetAttribute("DLC")) : -1);
            name2assets.Add(data.Name, data);
            id2assets.Add(data.Id, data);
            // tmpLevels only removes duplicates, and an asset without DLC adds level -1.
            tmpLevels[data.DLC] = true;
        }

        // Example: DLC values 2, missing, 0 and 2 give dlcLevels [-1, 0, 2] and maxDLCLevel 2.
        foreach(var key in tmpLevels.Keys)
        {
            dlcLevels.Add(key);
            if(key >= maxDLCLevel)
            {
                maxDLCLevel = key;
            }
        }
        dlcLevels.Sort();

        return true;
    }
    
    /// <summary>
    /// Fills only the two lookups; dlcLevels and maxDLCLevel keep whatever values they had.
    /// </summary>
    private bool Parse(string xml)
    {
        name2assets = new Dictionary<string, VersionAssetData>();
        id2assets = new Dictionary<int, VersionAssetData>();
        XmlDocument doc = new XmlDocument();
		
        doc.LoadXml(xml);
		if(doc.FirstChild.Name != "Assets")
        {
            return false;
        }
        
        version = int.Parse(((XmlElement)doc.FirstChild).GetAttribute("Version"));
		
		foreach(XmlElement element in doc.FirstChild.ChildNodes)
        {
			VersionAssetData data = new VersionAssetData(element.GetAttribute("Asset"), element.GetAttribute("Md5"), int.Parse(element.GetAttribute("Id")), int.Parse(element.GetAttribute("Size")), int.Parse(element.GetAttribute("Patch")), element.HasAttribute("DLC")? int.Parse(element.GetAttribute("DLC")):-1);
            name2assets.Add(data.Name, data);
            id2assets.Add(data.Id, data);
        }     
        return true;
    }
    
    /// <summary>
    /// 另外一个resource list
    /// </summary>
    public IEnumerable<KeyValuePair<VersionAssetData, VersionAssetData>> Differ(ResourceVersionListInfo other)
    {
        // Nothing runs until the result is enumerated. With no other list, or an empty one, every
        // entry is paired with null.
        if(other == null || other.name2assets == null || other.name2assets.Count == 0)
        {
            foreach(var kv in name2assets)
            {
                yield return new KeyValuePair<VersionAssetData, VersionAssetData>(kv.Value, null);
            }
            yield break;
        }
        
        foreach(var kv in name2assets)
        {
            VersionAssetData ov = null;
            // Only Patch is compared, not Md5 or Size, and entries present only in other are never
            // yielded. Example: a at Patch 3 here and 2 there yields both versions of a, b at an
            // equal Patch is skipped, and c absent there yields c with null.
            if(!other.name2assets.TryGetValue(kv.Value.Name, out ov) || ov.Patch != kv.Value.Patch)
            {
                yield return new KeyValuePair<VersionAssetData, VersionAssetData>(kv.Value, ov);
            }
        }
    }

	public void Save(string path)
	{
		XmlDocument xmldoc = new XmlDocument();
		XmlNode slectNode = xmldoc.CreateElement("Assets");
		XmlAttribute slectAttr = xmldoc.CreateAttribute("Version");
		slectAttr.Value = version.ToString();		
        slectNode.Attributes.Append(slectAttr);
		// Count is written to the file, but Parse never reads it.
		slectAttr = xmldoc.CreateAttribute("Count");
		slectAttr.Value = name2assets.Count.ToString();
		slectNode.Attributes.Append(slectAttr);
		foreach (KeyValuePair<string, VersionAssetData> data in name2assets) 
		{
			// Elements are named Bundle, and Parse accepts any element name under Assets.
			XmlNode subNode = xmldoc.CreateElement("Bundle");
			XmlAttribute subAttr = xmldoc.CreateAttribute("Asset");
			subAttr.Value = data.Value.Name;
			subNode.Attributes.Append(subAttr);	
			subAttr = xmldoc.CreateAttribute("Md5");
			subAttr.Value = data.Value.Md5;
			subNode.Attributes.Append(subAttr);	
			subAttr = xmldoc.CreateAttribute("Size");
			subAttr.Value = data.Value.Size.ToString();
			subNode.Attributes.Append(subAttr);	
			subAttr = xmldoc.CreateAttribute("Patch");
			subAttr.Value = data.Value.Patch.ToString();
			subNode.Attributes.Append(subAttr);
			subAttr = xmldoc.CreateAttribute("Id");
			subAttr.Value = data.Value.Id.ToString();
			subNode.Attributes.Append(subAttr);
            // Level -1 is left out, and Parse reads a missing DLC back as -1, so the value
            // survives a save and reload.
            if(data.Value.DLC >= 0)
            {
                subAttr = xmldoc.CreateAttribute("DLC");
                subAttr.Value = data.Value.DLC.ToString();
                subNode.Attributes.Append(subAttr);
            }
			slectNode.AppendChild(subNode);
		}		
		xmldoc.AppendChild(slectNode);
		xmldoc.Save(path);
	}
}
