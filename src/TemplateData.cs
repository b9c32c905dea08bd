using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 
/// 模板基类：本类中定义了数据表的基本构造方法和基本属性和方法，
/// 所有的数据表的构造方法均可属性均来自于本类，并在Data对应的子类进行相关定制和处理。
/// 
/// </summary>
[System.Serializable]
public class TemplateData : ScriptableObject
{
    /// <summary>
    /// 构建方法：该方法用于构建数据表各实体对象。
    /// 在本方法内需要将构建数据表数据实体对象部分以及建立数据表间对应的关系，需要在构建之后进行相关初始化操作。
    /// </summary>
    /// <param name="text">数据表文本资源</param>
    public virtual void Build(TextAsset text)
    {

    }

    /// <summary>
    /// The default does nothing; subclasses that load from a string override it.
    /// </summary>
    public virtual void BuildString(string text)
    {
    }

    public virtual void BuildIni(string text)
    {

    }

    /// <summary>
    /// 初始化方法：该方法用于初始化数据表类的以及数据表本身相关逻辑与关系。
    /// 此方法用于定制与系统相关的表数据处理，或者需要在表间建立关系。
    /// </summary>
    public virtual void Init()
    {

    }

    /// <summary>
    /// 初始数据方法，此方法请在配置表中触发调用，用于配置表间联动刷新数据。
    /// </summary>
    public virtual void InitTemplates()
    {

    }

    /// <summary>
    /// 获取通用数据对象
    /// </summary>
    /// <returns>迭代器对象</returns>
    public virtual IEnumerable<object> GetData()
    {
        // The default yields nothing, so an empty sequence is returned rather than null.
        yield break;
    }

    /// <summary>
    /// 获取数据表中各模板对象组成的数组
    /// </summary>
    /// <returns>数据表中各模板对象组成的数组</returns>
    public virtual object[] GetAll()
    {
        // The default returns null, not an empty array; callers must handle that for tables that
        // do not override it.
        return null;
    }

    /// <summary>
    /// 该表是否为空
    /// </summary>
    /// <returns></returns>
    public virtual bool isEmpty()
    {
        // The default reports the table as empty.
        return true;
    }
}
