/*
 * Holds the entries of the player's shared content, parsed from a TinyBinaryXml document into a
 * static dictionary keyed by each entry's ID. Each parse clears the dictionary first, so it only
 * ever holds the latest document.
 */
using System.Collections.Generic;
using UnityEngine;
using TinyBinaryXml;

public class PhoneShareDataManager
{
    /// <summary>
    /// Values are PhoneShareDate instances, stored as object, so readers must cast them.
    /// </summary>
    public static Dictionary<string,object> mPhoneShareData = new Dictionary<string, object>();
    /// <summary>
    /// 清理玩家分享内容
    /// </summary>
    public static void ClearPhoneShareData()
    {
        mPhoneShareData.Clear();
    }

    /// <summary>
    /// 解析玩家分享出来的内容
    /// </summary>
    public static void ParsePhoneShareData(byte[] strContent)
    {
        mPhoneShareData.Clear();
        TbXmlNode xmlData = TbXml.Load(strContent).docNode;

        // Each "Object/Property" node gives one entry; if there are none, the dictionary stays
        // empty after the clear.
        List<TbXmlNode> nodes = xmlData.GetNodes("Object/Property");
        if (nodes != null)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                TbXmlNode nd = nodes[i];
                PhoneShareDate pdata = new PhoneShareDate();
                pdata.ID = nd.GetStringValue("ID");
                pdata.Award = nd.GetStringValue("Award");
                // For duplicate IDs, the later node replaces the earlier one.
                if (!mPhoneShareData.ContainsKey(pdata.ID))
                {
                    mPhoneShareData.Add(pdata.ID, pdata);
                }
                else
                {
                    mPhoneShareData[pdata.ID] = pdata;
                }
            }
        }
    }
}

public class PhoneShareDate
{
    public string ID;
    public string Award;
}
