/*
 * After the base table loads, Init groups every activity row by BookID into
 * MysticalBookActivityDic, so all rows of one book can be fetched together. Rows enter each list
 * in the order of data. Single rows are still reached by their template key through GetTpl.
 */
using System.Collections.Generic;
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;


public class MysticalBookActivityData : TemplateDict<string,TplMysticalBookActivity>
{
    
    public Dictionary<int, List<TplMysticalBookActivity>> MysticalBookActivityDic = new Dictionary<int, List<TplMysticalBookActivity>>();
    public override void Init()
    {
        base.Init();
        for (int i = 0; i < data.Length; i++)
        {
            // Example: rows with BookID 3 at levels 1 and 2 end up in one list under key 3. The
            // first row for a book creates its list, and each later row is appended to it.
            if (MysticalBookActivityDic.ContainsKey(data[i].BookID))
            {
                MysticalBookActivityDic[data[i].BookID].Add(data[i]);
            }
            else
            {
                List<TplMysticalBookActivity> list = new List<TplMysticalBookActivity>();
                list.Add(data[i]);
                MysticalBookActivityDic[data[i].BookID] = list;
            }
        }
    }

    public List<TplMysticalBookActivity> GetTplMysticalBookActivityList(int id)
    {
        List<TplMysticalBookActivity> list = null;
        // An unknown book ID gives null, not an empty list.
        if (MysticalBookActivityDic.TryGetValue(id,out list))
        {    
            return list;
        }
        return null;
    }

    public TplMysticalBookActivity GetTpl(string id)
    {
        if (HasTemplate(id))
            return GetTemplate(id);
        return null;
    }
}
