/*
 * Describes, per nation, which scenes can be transferred to and at what price, read from XML
 * Property rows keyed by nationID. Each SceneTransfer keeps a raw comma-separated list of
 * "target$price" pairs, and IsTargetSceneValid parses that list on every call. NationSceneData
 * scans every nation's list to map a scene back to its nation. Nothing is cached, so a change to
 * transferInfo takes effect on the next check.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 国家场景模板
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class NationSceneTemplate : ITemplate<string>
{
    [SerializeField]
    string _nationID;
    [XmlAttribute("NationId")]
    public string nationID
    {
        get { return _nationID; }
        set { _nationID = value; }
    }
    [SerializeField]
    List<SceneTransfer> _DataList;
    /// <summary>
    /// Serialized as a SceneTransfers wrapper element with one entry per scene of this nation;
    /// GetNationIDBySceneID walks this list.
    /// </summary>
    [XmlArray("SceneTransfers")]
    public List<SceneTransfer> DataList
    {
        get { return _DataList; }
        set { _DataList = value; }
    }
    [SerializeField]
    string _nationName;
    /// <summary>
    /// 报错调试 名字
    /// </summary>
    [XmlAttribute("Name")]
    public string nationName
    {
        get { return _nationName; }
        set { _nationName = value; }
    }
    public string GetKey()
    {
        return nationID;
    }

    public void Init()
    {
    }
	
	
	/// <summary>
	/// Holds a target scene id together with its transfer price.
	/// </summary>
	public class TransferParm
	{
		public int transferPrice;
		public int targetSceneId;
	}
}

[System.Serializable]
[XmlRoot("SceneTransfer")]
public class SceneTransfer
{
    [SerializeField]
    int _sceneID;
    [XmlAttribute("SceneId")]
    public int sceneID
    {
        get { return _sceneID; }
        set { _sceneID = value; }
    }
    [SerializeField]
    string _transferInfo;
    [XmlAttribute("Transfer")]
    public string transferInfo
    {
        get { return _transferInfo; }
        set { _transferInfo = value; }
    }

    /// <summary>
    /// 检测 传送位置
    /// </summary>
    /// <param name="targetSceneId"></param>
    /// <param name="transferPrice"></param>
    /// <returns></returns>
    public bool IsTargetSceneValid(int targetSceneId, out int transferPrice)
    {
        // A null or empty transferInfo means no transfer from this scene, so the method reports
        // price 0 and false.
        if (string.IsNullOrEmpty(transferInfo))
        {
            transferPrice = 0;
            return false;
        }
        // Entries are read in order, and an entry whose id parses to 0 sets a fallback price for
        // targets that no entry names. Example with "0$500,1001$200": target 1001 returns price
        // 200 and true, and target 2002 returns 500 and true. Without the 0 entry, 2002 would
        // return 0 and false.
        int tempTransferPrice = 10000;
        bool isHaveSameDefaultTransPrice = false;

        string[] transferInfoArr = transferInfo.Split(',');
        for (int i = 0; i < transferInfoArr.Length; ++i)
        {
            string[] transfer = transferInfoArr[i].Split('$');
            // A malformed entry logs a warning and stops the scan, so no later entry is read,
            // including a later default.
            if (transfer.Length != 2)
            {
                LogSystem.LogWarning("transferInfo member count should be 2");
                break;
            }
            int targetSceneIdTemp = TemplateUtilTools.IntParse(transfer[0], 0);
            if (targetSceneIdTemp == 0)
            {
                tempTransferPrice = TemplateUtilTools.IntParse(transfer[1], 0);
                isHaveSameDefaultTransPrice = true;
            }

            if (targetSceneId == targetSceneIdTemp)
            {
                transferPrice = TemplateUtilTools.IntParse(transfer[1], 0);
                return true;
            }
        }
        if (isHaveSameDefaultTransPrice)
        {
            transferPrice = tempTransferPrice;
            return true;
        }
        transferPrice = 0;
        return false;
    }
}

/// <summary>
/// 场景传送点信息
/// </summary>
public class NationSceneData : TemplateDict<string, NationSceneTemplate>
{
    public override void Init()
    {
        base.Init();
    }
	
	/// <summary>
	/// Returns the nationID, parsed as an int, of the first nation in data order whose DataList
	/// holds this sceneID. Returns 0 when no nation lists the scene.
	/// </summary>
	public int GetNationIDBySceneID(int id)
	{
	    for (int i = 0; i < data.Length; i++)
	    {
	        for (int j = 0; j < data[i].DataList.Count; j++)
	        {
	            if (data[i].DataList[j].sceneID == id)
	                return int.Parse(data[i].nationID);
	        }
	    }
	    return 0;
	}
}
