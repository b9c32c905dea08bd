/*
 * Keeps a key-to-text table of task strings and looks up task templates. Init clears the table,
 * loads the TaskString language asset asynchronously and copies each key/value pair into it. It
 * then reports completion through UtilTools.OnStringFileLoaded. GetString reads from the table, so
 * until the load finishes every lookup returns its key unchanged.
 */
using CTask;
using Galletro.GameData;
using System;
using System.Collections.Generic;
using Galletro;
using UnityEngine;


public class TaskManager
{
    // save task template
    static Dictionary<string, string> m_TaskString = new Dictionary<string, string>();
	public static void Init(Action completeCallback)
	{
        m_TaskString.Clear();
        // A single load slot: loadStatus[0] is marked and index 0 is passed on.
        bool[] loadStatus = new bool[1];
        int index = 0;

		ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.LanguagePath, "TaskString"), param =>
			{  
                // Completion is reported even when param is null, so a failed load leaves an empty
                // table and the caller still continues.
                if (param != null)
                {
                    TemplateDict<string, TxtTemplate> actionData = param[0] as TemplateDict<string, TxtTemplate>;
                    for (int i = 0; i < actionData.data.Length; i++)
                    {
                        TxtTemplate temp = actionData.data[i];
                        // Later duplicate keys overwrite earlier ones; the asset is destroyed once
                        // its pairs are copied.
                        m_TaskString[temp.Key] = temp.Value;
                    }
                    DestroyUtils.AssetDestroy(actionData);
                }
                loadStatus[index] = true;
                UtilTools.OnStringFileLoaded(completeCallback, index++, loadStatus);
            }, LoadedWeight.Low, TYPERES.ETE_ACTION);
	}

    public static void ReadString(string strText,ref Dictionary<string, string> DictMap)
    {
        if (string.IsNullOrEmpty(strText))
        {
            LogSystem.LogWarning("Config error , not found TaskString text!");
            return;
        }
        // Lines are split only on CRLF, and each line is cut at its first '=', so "a=b=c" stores
        // "b=c" under "a". Lines lacking either side are skipped, a key already present keeps its
        // first value and is only logged, and "[n]" in a value becomes a newline.
        string[] strLines = strText.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < strLines.Length; ++i)
        {
            string[] strLine = strLines[i].Split(new String[] { "=" }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (strLine.Length == 2)
            {
                if (DictMap.ContainsKey(strLine[0]))
                {
                    LogSystem.Log("the key is echo in local file!!! please check the key = " , strLine[0]);
                    continue;
                }
                else
                {
                    strLine[1] = strLine[1].Replace("[n]", "\n");
                    DictMap[strLine[0]] = strLine[1];
                }

            }
        }
    }


	public static int GetTaskTypeById( int id)
	{
		// Returns 0 when no task template has this id.
		Task task =TemplateManager.GetTemplateData<TaskData>().GetTemplate(id);
		if (task != null)
			return task.Type;

		return 0;
	}


    public static string GetString(string key)
    {
        if (m_TaskString.ContainsKey(key))
            return m_TaskString[key];
        // A missing key falls back to the key itself, so callers still get displayable text.
        return key;
    }
}
