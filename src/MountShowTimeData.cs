/*
 * After the base table loads, Init collects the SceneID of every non-null MountShowTimeTpl row
 * into canMountScenes as an int.
 */
using System.Collections.Generic;
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;


public class MountShowTimeData : TemplateDict<string, MountShowTimeTpl>
{
    public List<int> canMountScenes = new List<int>();

    public override void Init()
    {
        base.Init();

        canMountScenes.Clear();
        // Clearing the list first keeps a second Init from adding each scene twice. int.Parse
        // throws if any SceneID is not a whole number.
        for (int i = 0; i<data.Length; ++i)
        {
            if (data[i] != null)
            {
                canMountScenes.Add(int.Parse(data[i].SceneID));
            }
        }
    }
}
