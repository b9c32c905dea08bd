/*
 * Reads XML table files whose rows are /Object/Property elements. LoadDataSetXml turns a file into
 * a cached map from each row's ID or Id attribute to all of that row's attributes. LoadXml fills
 * new objects of a type by matching public field names to attributes, without caching. Both use
 * GetXmlDocument, which chooses GB2312 or UTF-8 from the first line, drops lines mentioning XMLSpy
 * and returns null for missing or unparsable files. Init empties the cache so files are read
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Text;

namespace System.IO
{
    /// <summary>
    /// XML数据读取类
    /// </summary>
    public class XmlHelp
    {
        /// <summary>
        /// 所有的xml静态数据
        /// </summary>
        public static Dictionary<string, Dictionary<string, Dictionary<string, string>>> XmlDic = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        /// <summary>
        /// 做一些初始化
        /// </summary>
        public static void Init()
        {
            XmlDic.Clear();
        }

        /// <summary>
        /// 加在数据结构xml
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> LoadDataSetXml(string path)
        {
            Dictionary<string, Dictionary<string, string>> dataDic = null;
            // The cached dictionary itself is returned, so changes a caller makes to it are seen
            // by every later caller for the same path.
            if (XmlDic.TryGetValue(path, out dataDic))
            {
                return dataDic;
            }

            dataDic = new Dictionary<string, Dictionary<string, string>>();
            XmlDocument xmlDoc = GetXmlDocument(path, Encoding.Default);
            // A missing or unparsable file yields an empty map that is not cached, so the next
            // call reads the file again.
            if (xmlDoc == null) return dataDic;
            XmlNodeList Propertys = xmlDoc.SelectNodes("/Object/Property");
            foreach (XmlElement Property in Propertys)
            {
                Dictionary<string, string> dataInfo = new Dictionary<string, string>();
                // ID takes precedence; Id is consulted only when ID is absent or empty.
                string key = Property.HasAttribute("ID") ? Property.GetAttribute("ID") : string.Empty;
                if (key == string.Empty)
                {
                    key = Property.HasAttribute("Id") ? Property.GetAttribute("Id") : string.Empty;
                }
                if (string.IsNullOrEmpty(key))
                {
                    UnityEngine.Debug.LogErrorFormat("Xml未找到Id数据\n Path: {0}", path);
                }
                else
                {
                    // With duplicate keys the first row wins and later rows are skipped.
                    if (dataDic.ContainsKey(key))
                    {
                        continue;
                    }
                    // Every attribute, including the key attribute itself, goes into the row map
                    // under its exact name.
                    foreach (XmlAttribute attr in Property.Attributes)
                    {
                        dataInfo.Add(attr.Name, attr.Value);
                    }
                    dataDic.Add(key, dataInfo);
                }

            }
            XmlDic.Add(path, dataDic);
            return dataDic;
        }

        /// <summary>
        /// 加载数据赋值给结构
        /// </summary>
        public static List<T> LoadXml<T>(string path, string Nodes) where T : class, new()
        {
            List<T> dataList = new List<T>();
            // Nodes is an XPath expression; each selected element yields one new object, in
            // document order.
            XmlDocument xmlDoc = GetXmlDocument(path, Encoding.Default);
            if (xmlDoc == null) return dataList;
            XmlNodeList Propertys = xmlDoc.SelectNodes(Nodes);
            foreach (XmlElement Property in Propertys)
            {
                T data = new T();
                // Public fields are matched to attributes by exact name. int and float fields are
                // parsed; string fields get the attribute text, or null when the attribute is
                // absent. A field whose type does not fit the text keeps its default value.
                foreach (FieldInfo field in typeof(T).GetFields())  //遍历结构进行参数获取
                {
                    string valueText = Property.HasAttribute(field.Name) ? Property.GetAttribute(field.Name) : null;
                    object value = TrySetValue(valueText, field.FieldType);
                    // For an int field, "7" arrives as a boxed 7 and is assigned. "7.5" arrives as
                    // a string, fails IsInstanceOfType and is skipped.
                    if (value == null || field.FieldType.IsInstanceOfType(value))
                    {
                        field.SetValue(data, value);
                    }
                }
                dataList.Add(data);
            }
            return dataList;
        }

        public static List<T> LoadDataSetXml<T>(string path) where T : class, new()
        {
            return LoadXml<T>(path, "/Object/Property");
        }

        private static XmlDocument GetXmlDocument(string path, Encoding encoding)
        {
            // A missing file gives null without logging.
            if (!File.Exists(path)) return null;

            // The file is first decoded as GB2312. It is re-read as UTF-8 only when line one
            // contains "UTF-8" or "utf-8".
            string[] readLines = File.ReadAllLines(path, Encoding.GetEncoding("GB2312"));
            if (readLines[0].Contains("UTF-8") || readLines[0].Contains("utf-8"))
            {
                readLines = File.ReadAllLines(path, Encoding.UTF8);
            }

            StringBuilder szLocalisationSettings = new StringBuilder();
            for (int i = 0; i < readLines.Length; i++)
            {
                // Any line containing XMLSpy is removed whole before parsing.
                if (readLines[i].Contains("XMLSpy")) continue; //过滤XMLSpy生成的
                szLocalisationSettings.AppendLine(readLines[i]);
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(szLocalisationSettings.ToString());
            }
            catch (Exception err)
            {
                // Parse failures are logged with the path and become a null document, which both
                // loaders treat as an empty result.
                UnityEngine.Debug.LogErrorFormat("Path : {0}\n{1}\n{2}", path, err.Message, err.StackTrace);
                doc = null;
            }

            return doc;
        }

        /// <summary>
        /// Returns a boxed int or float when the field has that type and the text parses, otherwise
        /// the original text, which may be null. Float parsing uses the current culture.
        /// </summary>
        private static object TrySetValue(string valueText, Type fieldType)
        {
            //整数
            int intValue = 0;
            if (fieldType == typeof(int) && int.TryParse(valueText, out intValue))
            {
                return intValue;
            }

            //浮点
            float floatValue = 0;
            if (fieldType == typeof(float) && float.TryParse(valueText, out floatValue))
            {
                return floatValue;
            }

            return valueText;
        }



    }
}
