using System;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“答题器表”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器AnswerData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.Answer 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable, XmlTypeAttribute("Property")]
public class Answer : ITemplate<int>
{
    /// <summary>
    /// 问题ID
    /// </summary>
    [SerializeField]
    private int _ID;

    /// <summary>
    /// 问题
    /// </summary>
    [SerializeField]
    private string _question;

    /// <summary>
    /// 题型
    /// </summary>
    [SerializeField]
    private int _gameType;

    /// <summary>
    /// 答案-A
    /// </summary>
    [SerializeField]
    private string _answer_a;

    /// <summary>
    /// 答案-B
    /// </summary>
    [SerializeField]
    private string _answer_b;

    /// <summary>
    /// 答案-C
    /// </summary>
    [SerializeField]
    private string _answer_c;

    /// <summary>
    /// 答案-D
    /// </summary>
    [SerializeField]
    private string _answer_d;

    /// <summary>
    /// 问题ID
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public int answerId
    {
        get
        {
            return _ID;
        }
        set
        {
            _ID = value;
        }
    }

    /// <summary>
    /// 问题
    /// </summary>
    [XmlAttributeAttribute("Question")]
    public string question
    {
        get
        {
            return _question;
        }
        set
        {
            _question = value;
        }
    }

    /// <summary>
    /// 题型
    /// </summary>
    [XmlAttributeAttribute("GameType")]
    public int gameType
    {
        get
        {
            return _gameType;
        }
        set
        {
            _gameType = value;
        }
    }

    /// <summary>
    /// 答案-A
    /// </summary>
    [XmlAttributeAttribute("Answer_A")]
    public string answer_a
    {
        get
        {
            return _answer_a;
        }
        set
        {
            _answer_a = value;
        }
    }

    /// <summary>
    /// 答案-B
    /// </summary>
    [XmlAttributeAttribute("Answer_B")]
    public string answer_b
    {
        get
        {
            return _answer_b;
        }
        set
        {
            _answer_b = value;
        }
    }

    /// <summary>
    /// 答案-C
    /// </summary>
    [XmlAttributeAttribute("Answer_C")]
    public string answer_c
    {
        get
        {
            return _answer_c;
        }
        set
        {
            _answer_c = value;
        }
    }

    /// <summary>
    /// 答案-D
    /// </summary>
    [XmlAttributeAttribute("Answer_D")]
    public string answer_d
    {
        get
        {
            return _answer_d;
        }
        set
        {
            _answer_d = value;
        }
    }


    /// <summary>
    /// Keyed by the question ID.
    /// </summary>
    public int GetKey()
    {
        return answerId;
    }

    /// <summary>
    /// 将数据进行初始化，便于游戏使用。
    /// 本部分内容在模板对象创建完成后被系统自动调用，如果需要在载入模板完成后进行数据计算等功能。
    /// 请在本函数内填写相关代码。
    /// 本函数默认为空函数，需要的时候请重写，不需要时请移除本函数。
    /// </summary>
    public void Init()
    {

    }
}
