/*
 * Loads a list of named template tables through ResourceManagerEx, caches each result, registers
 * it in TemplateManager.TemplateDataDic by its runtime type and calls its Init. Callers add table
 * names with AddData, then call StartLoadResourceScriptObjects, which stores the completion
 * callback before starting the loads. A shared status array records which loads have answered, and
 * the callback runs once every slot is marked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiteTo.Dralatra.Templates
{
    public class TemplateLoader : MonoBehaviour
    {
        public List<string> tableNeedtoLoad = new List<string>();
        System.Action completeCallback;
        #region 调试指令
        /// <summary>
        /// Running sum of every count passed to CCount; it is static, so it accumulates across all
        /// loaders.
        /// </summary>
        public static long totalCount = 0;
        public static void CCount(string name, long count)
        {
            totalCount += count;
            LogSystem.LogFormat("total count is {0}, {1} count is {2}", totalCount, name, count);
        }
        #endregion
        #region 外部接口
        /// <summary>
        /// 添加需要加载的表
        /// </summary>
        /// <param name="tableName"></param>
        public void AddData(string tableName)
        {
            tableNeedtoLoad.Add(tableName);
        }

        public void StartLoadResourceScriptObjects(System.Action completeCallback)
        {
            this.completeCallback = completeCallback;
            LoadResourceScriptObjects();
        }
        #endregion


        public void LoadResourceScriptObjects()
        {
            // One flag per table, shared by all load callbacks; an empty list starts no load, so
            // the completion check never runs.
            bool[] loadStatus = new bool[tableNeedtoLoad.Count];

            for (int i = 0; i < tableNeedtoLoad.Count; i++)
            {
                // Copies the loop variable so each callback marks its own slot rather than the
                // final value of i.
                int index = i;
                string strPath = TemplateUtilTools.StringBuilder(ResourceDefine.TablePath, tableNeedtoLoad[i]);
                ResourceManagerEx.LoadTemplateData(strPath, new AssetCallBack((object[] args) => {
                    if (args != null && args.Length > 0 && args[0] != null)
                    {
                        try
                        {
                            TemplateData data = (TemplateData)args[0];
                            string dataName = (string)args[1];
                            CacheObjects.PushForeverCache(dataName, data);
                            Type dataType = data.GetType();
                            // Only the first loaded data of a given type is registered; a later
                            // one of the same type is still cached and initialized but not added.
                            if (!TemplateManager.TemplateDataDic.ContainsKey(dataType))
                            {
                                TemplateManager.TemplateDataDic.Add(dataType, data);
                            }

                            data.Init();
                        }
                        catch (Exception e)
                        {
                            LogSystem.LogErrorFormat("Init template error! path:{0}, exception is : \n {1} ", strPath, e.ToString());
                        }
                    }
                    else
                    { 
                        LogSystem.LogErrorFormat("Init template error! {0} not found", strPath);
                    }
                    // Set even after a missing asset or an exception, so one failed table does not
                    // hold back completion.
                    loadStatus[index] = true;
                    OnStringFileLoaded(loadStatus);
                }));
            }
        }
        void OnStringFileLoaded(bool[] args)
        {
            bool isFinish = true;
            for (int k = 0; k < args.Length; k++)
            {
                if (!args[k])
                {
                    isFinish = false;
                    break;
                }
            }
            if (isFinish && completeCallback != null)
                completeCallback();

        }
    }
}
