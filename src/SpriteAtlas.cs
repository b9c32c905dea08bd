using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class SpriteAtlas : MonoBehaviour
{
    /// <summary>
    /// 图片atlas整图对应的texture，用于读取大图信息，供编辑器内部使用
    /// </summary>
     
    [HideInInspector]
    [SerializeField]
    public Texture2D texture = null;
    /// <summary>
    /// 材质球，如果设置了材质球则优先使用材质球，一般是shader需要特殊处理的情况下设置
    /// </summary>
    public Material alphaChanelMaterial = null;

    /// <summary>
    /// 图集列表，在编辑模式下自动填充
    /// </summary>
    public DictionaryOfStringAndSprite spriteMap;

    /// <summary>
    /// Replaces the whole map, keyed by sprite name. Two sprites with the same name make Add throw
    /// and leave the map partly filled. Null input only logs and keeps the old map.
    /// </summary>
    public void SetData(List<Sprite> data)
    {
        if (data == null)
        {
            Debug.LogError("Sprites is null");
            return;
        }

        spriteMap = new DictionaryOfStringAndSprite();

        for (int i = 0; i < data.Count; i++)
        {
            spriteMap.Add(data[i].name, data[i]);
        }
    }

    /// <summary>
    /// Returns null when the map is unset or holds no such name.
    /// </summary>
    public Sprite GetSprite(string name)
    {
        Sprite sprite = null;

        if (spriteMap != null)
        {
            spriteMap.TryGetValue(name, out sprite);
        }

        return sprite;
    }

    /// <summary>
    /// Returns null, not an empty list, when the map is unset. An exact case-insensitive name match
    /// returns just that one name.
    /// </summary>
    public List<string> GetListOfSprites(string match)
    {
        if (spriteMap == null)
        {
            return null;
        }

        //Get list of sprites from dictionary 
        List<Sprite> sprites = spriteMap.Values.ToList<Sprite>();

        //Loop through sprites
        List<string> list = new List<string>();

        for (int i = 0, imax = sprites.Count; i < imax; ++i)
        {
            Sprite sp = sprites[i];
            if (sp != null && !string.IsNullOrEmpty(sp.name) && string.Equals(match, sp.name, StringComparison.OrdinalIgnoreCase))
            {
                list.Add(sp.name);
                return list;
            }
        }

        // Split the search into space-separated sections
        string[] keywords = match.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Keywords are lowercased to compare with the lowercased name, and each must be a
        // substring: "btn red" matches "Btn_Red_Big". An empty or all-space match gives no
        // keywords, so every named sprite is listed.
        for (int i = 0; i < keywords.Length; ++i) 
            keywords[i] = keywords[i].ToLower(); 

        //Loop through the sprites
        for (int i = 0, imax = sprites.Count; i < imax; ++i)
        {
            Sprite sp = sprites[i];

            //Make sure the sprite has a valid name
            if (sp != null && !string.IsNullOrEmpty(sp.name))
            {
                string tl = sp.name.ToLower();
                int matches = 0;

                //Figure out how many keywords match this sprite
                for (int b = 0; b < keywords.Length; ++b)
                {
                    if (tl.Contains(keywords[b]))
                        ++matches;
                }

                //If all the words match, add this entry
                if (matches == keywords.Length)
                    list.Add(sp.name);
            }
        }

        return list;
    }
}
