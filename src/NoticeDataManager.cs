/*
 * Fills two static lists of NoticeInfo at startup: server notices from a JSON string and agreement
 * entries from an XML string, both read from Config. Init runs both parsers synchronously and then
 * calls the callback. Each list is cleared only once its input has parsed, so empty or unparseable
 * input leaves earlier contents in place.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
using GameDataEditor.MiniJSON;
using UnityEngine;

public class NoticeDataManager
{
    public static List<NoticeInfo> NoticeInfos = new List<NoticeInfo>();

    public static List<NoticeInfo> Protocol = new List<NoticeInfo>();

    public static void Init(Action completeCallback)
    {
        SetNotice(Config.mstrServerNotice);
        SetProtocol(Config.mstrProtocol);
        if (completeCallback != null)
        {
            completeCallback();
        }
    }

    static private void SetNotice(string content)
    {
        if (string.IsNullOrEmpty(content))
        {
            return;
        }

        // Expects a JSON array of objects; anything else leaves the list untouched.
        List<object> contentList = Json.Deserialize(content) as List<object>;

        if (contentList == null)
        {
            return;
        }

        if (NoticeInfos != null)
        {
            NoticeInfos.Clear();
        }

        for (int n = 0; n < contentList.Count; n++)
        {
            Dictionary<string, System.Object> noticeDictationary = contentList[n] as Dictionary<string, System.Object>;
            if (noticeDictationary == null)
            {
                continue;
            }

            NoticeInfo noticeInfo = new NoticeInfo();

            // Each object needs "id", "title" and "content" keys, and the id must parse as an int.
            // Elements that are not objects are skipped.
            noticeInfo.index = int.Parse(noticeDictationary["id"].ToString());
            noticeInfo.strName = noticeDictationary["title"].ToString();
            noticeInfo.strText = noticeDictationary["content"].ToString();
            NoticeInfos.Add(noticeInfo);
        }
    }

    static private void SetProtocol(string xmlString)
    {
        if (string.IsNullOrEmpty(xmlString))
        {
            return;
        }

        // Skips anything before the first '<'; with no '<', the agreement is ignored.
        int index = xmlString.IndexOf('<');
        if (index < 0)
        {
            return;
        }
        xmlString = xmlString.Substring(index);

        xmlString.Trim();

        XMLParser xmlParser = new XMLParser();
        XMLNode root = xmlParser.Parse(xmlString);

        if (root == null)
        {
            return;
        }
        if (Protocol != null)
        {
            Protocol.Clear();
        }
        // Each node returned for this path becomes one entry built from its Index, Name, Text and
        // Icon attributes.
        XMLNodeList properties = root.GetNodeList("Object>0>Protocol>0>Property");

        if (properties != null)
        {
            foreach (XMLNode node in properties)
            {
                NoticeInfo noticeInfo = new NoticeInfo();
                noticeInfo.index = UtilTools.IntParse(node.GetValue("@Index"), 0);
                noticeInfo.strName = node.GetValue("@Name");
                noticeInfo.strText = node.GetValue("@Text");

                string icon = node.GetValue("@Icon");
                if (!string.IsNullOrEmpty(icon))
                {
                    // Icon is a comma-separated list of numbers, each cast to EnumNoticeIcon in
                    // order, so "1,3" gives two icons. Without the attribute, sIcon stays null.
                    string[] ss = icon.Split(new char[] { ',' });
                    noticeInfo.sIcon = new EnumNoticeIcon[ss.Length];
                    for (int i = 0; i < ss.Length; ++i)
                    {
                        int iType = UtilTools.IntParse(ss[i], 0);
                        noticeInfo.sIcon[i] = (EnumNoticeIcon)iType;
                    }
                }

                Protocol.Add(noticeInfo);
            }
        }
        else
        {
            LogSystem.LogWarning("not find Activity");
        }
    }
}
