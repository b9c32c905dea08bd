/*
 * Holds a string-to-Sprite map whose entries are a list of key/value pair objects with their key
 * and value in serialized fields, so Unity can save the map with its owning component. The base
 * dictionary type reaches that list through the KeyValuePairs override.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DictionaryOfStringAndSprite : SerializedDictionary<DictionaryOfStringAndSpriteKeyValuePair, string, Sprite>
{
    [SerializeField]
    private List<DictionaryOfStringAndSpriteKeyValuePair> m_keyValuePairs = new List<DictionaryOfStringAndSpriteKeyValuePair>();

    protected override List<DictionaryOfStringAndSpriteKeyValuePair> KeyValuePairs
    {
        get
        {
            return m_keyValuePairs;
        }
    }

    public override void Add(string key, Sprite value)
    {
        // Duplicate keys are refused rather than overwritten, so a sprite list with two equal
        // names makes Add throw.
        if (ContainsKey(key))
        { 
            throw new System.ArgumentException("The dictionary already contains an entry with the specified key");
        }

        KeyValuePairs.Add(new DictionaryOfStringAndSpriteKeyValuePair(key, value));
    }
}

[System.Serializable]
public class DictionaryOfStringAndSpriteKeyValuePair : SerializedKeyValuePair<string, Sprite>
{
    [SerializeField]
    private string m_key;
    public override string Key
    {
        get
        {
            return this.m_key;
        }
        set
        {
            this.m_key = value;
        }
    }

    [SerializeField]
    private Sprite m_value;
    public override Sprite Value
    {
        get
        {
            return this.m_value;
        }
        set
        {
            this.m_value = value;
        }
    }

    public DictionaryOfStringAndSpriteKeyValuePair(string key, Sprite value)
        : base(key, value)
    {
    }
}
