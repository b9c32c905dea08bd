/*
 * Loads the answer text table into a static key-to-text map and serves lookups from it;
 * GetAnswerString finds keys only after Init's load has finished. ReadString separately parses raw
 * "key=value" text into a caller's map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//异民族答题
public class AnswerManager
{
    static Dictionary<string, string> m_answerString = new Dictionary<string, string>();
    public static void Init(Action completeCallback)
    {
        m_answerString.Clear();

        // One slot per file; the post-increment hands OnStringFileLoaded slot 0 along with this
        // array.
        bool[] loadStatus = new bool[1];
        int index = 0;
        ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.LanguagePath, "AnswerString"), (object[] param) =>
        {
            // A failed load leaves the map empty but still marks the slot and signals completion.
            if (param != null)
            {
                TemplateDict<string, TxtTemplate> loadTemplateData = param[0] as TemplateDict<string, TxtTemplate>;
                for (int i = 0; i < loadTemplateData.data.Length; i++)
                {
                    TxtTemplate temp = loadTemplateData.data[i];
                    m_answerString[temp.Key] = temp.Value;
                }
                DestroyUtils.AssetDestroy(loadTemplateData);
            }
            loadStatus[index] = true;
            UtilTools.OnStringFileLoaded(completeCallback, index++, loadStatus);
        }, LoadedWeight.Low, TYPERES.ETE_ACTION);
    }

    public static void ReadString(String strText, ref Dictionary<string, string> DictMap)
    {
        if (string.IsNullOrEmpty(strText))
        {
            LogSystem.LogWarning("Config error , not found TaskString text!");
            return;
        }
        string[] tsrArrayLine = strText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < tsrArrayLine.Length; i++)
        {
            // Split limit 2 keeps any later '=' in the value: "a=b=c" gives key "a" and value
            // "b=c". A line with an empty side yields one part and is skipped, and for a duplicate
            // key the first value wins.
            string[] tmpArray = tsrArrayLine[i].Split(new string[] { "=" }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (tmpArray.Length != 2)
            {
                continue;
            }
            if (DictMap.ContainsKey(tmpArray[0]))
            {
                LogSystem.Log("the key is echo in local file!!! please check the key = ", tmpArray[0]);
                continue;
            }
            tmpArray[1] = tmpArray[1].Replace("[n]", "\n");

            DictMap[tmpArray[0]] = tmpArray[1];
        }
    }

    public static string GetAnswerString(string key)
    {
        if (m_answerString.ContainsKey(key))
        {
            return m_answerString[key];
        }
        else
        {
            LogSystem.LogError(key, " not found");
            // A missing key is logged and returned as the text.
            return key;
        }
    }
}
