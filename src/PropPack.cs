/*
 * Stores named values of any type in mProps and can merge another pack into this one. SetPropValue
 * keeps the first non-null value for a key. CombinePack adds numbers stored under the same key and
 * type, and otherwise copies the other pack's value. Sort rewrites the dictionary in key order
 * once.
 */
using System;
using System.Collections.Generic;
using DataStructDef;
using UnityEngine;

public class PropPack
{
    public PropPack()
    {
    }

    /// <summary>
    /// Seeds the pack with keys A and B; a null string from the skill pack is skipped.
    /// </summary>
    public PropPack(SkillDescPack pack)
    {
        this.SetPropValue("A", pack.strA);
        this.SetPropValue("B", pack.strB);
    }
    public Dictionary<string, System.Object> mProps = new Dictionary<string, System.Object>();
    /// <summary>
    /// 获取恢复包属性值
    /// </summary>
    /// <param name="strPropKey"> key值 </param>
    public System.Object GetPropValue(string strPropKey)
    {
        System.Object vlu;
        if (mProps.TryGetValue(strPropKey, out vlu))
            return vlu;
        return null;
    }


    /// <summary>
    /// 设置恢复包属性值
    /// </summary>
    /// <param name="strPropKey"> key值 </param>
    /// <param name="oValue"> 属性值 </param>
    public void SetPropValue(string strPropKey, System.Object oValue)
    {
        // Null values are ignored and an existing key is never overwritten, so the first value set
        // wins.
        if (oValue == null)
            return;
        if (!mProps.ContainsKey(strPropKey))
        {
            mProps.Add(strPropKey, oValue);
        }
    }

    public bool Contains(string strPropKey)
    {
        return mProps.ContainsKey(strPropKey);
    }

    /// <summary>
    /// 合并属性包
    /// </summary>
    /// <param name="propPack"></param>
    public void CombinePack(PropPack propPack)
    {
        if (propPack == null) 
            return;
        Dictionary<string, System.Object> otherPack = propPack.mProps;
        foreach (string key in otherPack.Keys)
        {
            if (mProps.ContainsKey(key))
            {
                System.Object thisValue = mProps[key];
                // The operation depends on this pack's value type, and the other value is unboxed
                // to that same type, so a different boxed type, such as an int against a float,
                // throws InvalidCastException. With this pack holding A as 3 and the other holding
                // A as 4 and B as x, A becomes 7 and B is added.
                System.Type vlueType = thisValue.GetType();
                if (vlueType == typeof(Int16))
                {
                    Int16 newValue = (Int16)thisValue;
                    // In the default unchecked context an Int16 total above 32767 wraps to a
                    // negative value.
                    newValue += (Int16)otherPack[key];
                    mProps[key] = newValue;
                }
                else if (vlueType == typeof(UInt16))
                {
                    UInt16 newValue = (UInt16)thisValue;
                    newValue += (UInt16)otherPack[key];
                    mProps[key] = newValue;
                }
                else if (vlueType == typeof(Int32))
                {
                    Int32 newValue = (Int32)thisValue;
                    newValue += (Int32)otherPack[key];
                    mProps[key] = newValue;
                }
                else if (vlueType == typeof(UInt32))
                {
                    UInt32 newValue = (UInt32)thisValue;
                    newValue += (UInt32)otherPack[key];
                    mProps[key] = newValue;
                }
                else if (vlueType == typeof(float))
                {
                    float newValue = (float)thisValue;
                    newValue += (float)otherPack[key];
                    mProps[key] = newValue;
                }
                else if (vlueType == typeof(double))
                {
                    double newValue = (double)thisValue;
                    newValue += (double)otherPack[key];
                    mProps[key] = newValue;
                }
                else
                {
                    // Non-numeric values are replaced by the other pack's value.
                    mProps[key] = propPack.mProps[key];
                }
            }
            else
            {
                mProps.Add(key, propPack.mProps[key]);
            }
        }
    }
    private bool sorted = false;
    /// <summary>
    /// 属性排序
    /// </summary>
    public void Sort()
    {
        // Once sorted is set it is never cleared, so keys added later are not re-sorted by another
        // call.
        if (sorted)
            return;
        // SortedDictionary orders the keys with the default string comparer; the values are then
        // re-added to mProps in that order.
        SortedDictionary<string, System.Object> sortedDate = new SortedDictionary<string, System.Object>(mProps);
        mProps.Clear();
        foreach (KeyValuePair<string, System.Object> kvp in sortedDate)
        {
            mProps[kvp.Key] = kvp.Value;
        }
        sorted = true;
    }
}
