/*
 * Groups what one tab needs: its button and label, selected and unselected visuals, the shared
 * panel, a red-point marker, the switch action and a gate delegate. It holds no logic of its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ToggleTab
{
    //这个是用来做切换的按钮
    public Button                   m_TabBtn;

    //文字属性
    public Text                     m_TabText;

    //这个选中的时候的状态图
    public GameObject               m_ActiveObj;

    //这个是非选中的时候的状态图
    public GameObject               m_NoActiveObj;

    //这个是公用的面板
    public GameObject               m_TabPanel;

    //切换处理
    public Action                   m_ToggleAction;

    //红点提示
    public GameObject               m_RedPoint;

    public delegate bool ToggleEnableAction();

    //toggle是否可继续
    public ToggleEnableAction m_ToggleEnableAction;

    //防止点击过快
    public float                    m_ProtectTime;
}
