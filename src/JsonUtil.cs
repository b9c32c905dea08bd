/*
 * Converts between flat string-to-string dictionaries and JSON object text with LitJson's
 * JsonMapper, parsing by copying each top-level key and its value's ToString() text into a new
 * dictionary.
 */
using System.Collections.Generic;

using UnityEngine;

using LitJson;

public class JsonUtil {

    // 将字典转换成json字符串[json]
    public static string DictionaryToJsonParams(Dictionary<string, string> maps) {
        return JsonMapper.ToJson(maps);
    }

    // 将json字符串转为字典类型
    public static Dictionary<string, string> JsonParamsToDictionary(string json) {
        Dictionary<string, string> maps = new Dictionary<string, string>();
        JsonData jsonParameter = JsonMapper.ToObject(json);

        foreach (string key in jsonParameter.Keys) {
            maps.Add(key.ToString(), jsonParameter[key].ToString());
        }

        return maps;
    }

}
