/*
 * Fills lists of sub-objects from compact text found in table cells. Each item is created with its
 * public Id field set from the text. One variant also sets named fields from the values that
 * follow the id. Another collects every row of another table whose given attribute equals the
 * text. SetStringValue assigns field values, converting the string according to the field's type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// XmlDataSet扩展类
/// </summary>
public static class XmlDataSetEx
{
    /// <summary>
    /// 设置子类数据
    /// </summary>
    public static void SetSubInfo<T>(string text, ref List<T> info) where T : class, new()
    {
        if (text.IsNullOrEmpty())
        {
            return;
        }

        // Each comma part becomes one item, in order: "3,5" adds items with Id 3 and 5. An empty
        // part still adds an item, with an empty or zero Id.
        var parts = text.Split(',');
        if (parts.Length == 0)
        {
            return;
        }

        foreach (var item in parts)
        {
            info.Add(CreateSubItem<T>(item));
        }

    }

    /// <summary>
    /// 设置子类缺省数据
    /// </summary>
    public static void SetSubInfo<T>(string text, string AttachedProperties, ref List<T> info) where T : class, new()
    {
        string logMsg = string.Empty;
        if (text.IsNullOrEmpty())
        {
            return;
        }
        // Groups separated by ';' are handled one by one through recursion. Each group then has no
        // ';' and takes the single-group path, and empty groups stop at the empty check.
        var textArray = text.Split(';');
        if (textArray.Length > 1)
        {
            foreach (var item in textArray)
            {
                SetSubInfo<T>(item, AttachedProperties, ref info);
            }
            return;
        }

        var idAndValues = text.Split(',');
        if (idAndValues.Length == 0)
        {
            return;
        }

        var info_0 = CreateSubItem<T>(idAndValues[0]);
        var properties = AttachedProperties.Split(',');
        // The first value is the Id and the rest map to AttachedProperties in order, so "7,2,5"
        // with "Count,Level" gives Id 7, Count 2, Level 5. Values beyond the listed fields are
        // ignored, and fields without a value keep their defaults.
        for (int i = 0; i < properties.Length; i++)
        {
            if (i + 1 < idAndValues.Length)
            {
                var field = typeof(T).GetField(properties[i]);
                if (field != null)
                {
                    field.SetStringValue(info_0, idAndValues[i + 1]);
                }
                else
                {
                    // Missing field names are gathered and logged once after the loop; the item is
                    // still added.
                    logMsg += "子数据{1}未找到属性{0}\n".FormatEx(properties[i], typeof(T).Name);
                }
            }
        }
        if (!logMsg.IsNullOrEmpty())
        {
            UnityEngine.Debug.LogErrorFormat(logMsg);
        }
        info.Add(info_0);

    }

    /// <summary>
    /// 根据类型值设置子类
    /// </summary>
    public static void SetKindInfo<T>(string text, string varsText, ref List<T> info) where T : class, new()
    {
        if (text.IsNullOrEmpty())
        {
            return;
        }

        // varsText names the table id, then the attribute to compare, e.g. "Item,Type".
        // XmlDataSet.Instance must be set; an unknown table id yields an empty table and no items.
        var tableAndAttribute = varsText.Split(',');
        var data = System.IO.XmlHelp.LoadDataSetXml(XmlDataSet.Instance.GetDataSetPath(tableAndAttribute[0]));
        foreach (var kv in data)
        {
            string value = string.Empty;
            // Matching is exact string equality on the attribute text. Each matching row key
            // becomes an item Id, in the cached table's enumeration order.
            if (kv.Value.TryGetValue(tableAndAttribute[1], out value) && value == text)
            {
                info.Add(CreateSubItem<T>(kv.Key));
            }
        }

    }

    /// <summary>
    /// 创建子项目
    /// </summary>
    public static T CreateSubItem<T>(string id) where T : new()
    {
        // For a class T, default(T) is null, so a new instance is created. T must have a public
        // field named Id.
        var info = default(T) != null ? default(T) : new T();
        typeof(T).GetField("Id").SetStringValue(info, id);
        return info;
    }

    /// <summary>
    /// 根据类型设置值
    /// </summary>
    public static void SetStringValue(this FieldInfo field, object obj, string value)
    {
        int intValue = 0;
        // Dispatch is on the CLR short type name, so int is "Int32" and float is "Single". Fields
        // of other non-enum types are left untouched.
        switch (field.FieldType.Name)
        {
            case "String":
                field.SetValue(obj, value);
                break;
            case "Int32":
                if (!string.IsNullOrEmpty(value))
                {
                    // Empty or unparsable text stores 0.
                    int.TryParse(value, out intValue);
                }
                field.SetValue(obj, intValue);
                break;
            case "Single":
            case "Float":
                float floatValue = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    // Invariant culture means "1.5" parses as 1.5 whatever the device locale.
                    float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatValue);
                }
                field.SetValue(obj, floatValue);
                break;
            default:
                // Enum fields with non-empty text go through Enum.Parse. It accepts member names,
                // numeric strings and comma-separated flag names, is case-sensitive and throws
                // ArgumentException on unknown text. Empty text leaves the field unchanged.
                if (field.FieldType.IsEnum && !value.IsNullOrEmpty())
                {
                    //字符串枚举
                    object enumValue = Enum.Parse(field.FieldType, value);
                    if (enumValue != null)
                    {
                        field.SetValue(obj, enumValue);
                    }
                    else
                    {
                        //整形枚举
                        if (!int.TryParse(value, out intValue))
                        {
                            return;
                        }
                        foreach (var item in Enum.GetValues(field.FieldType))
                        {
                            if ((int)item != intValue)
                            {
                                continue;
                            }

                            field.SetValue(obj, item);
                            return;
                        }
                    }
                }
                break;
        }
    }

}
