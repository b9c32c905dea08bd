/*
 * Small UI and rendering types for button events, a Button/Text pair, detail render modes and
 * dynamic units.
 */
using System.Collections.Generic;

public enum BtnEventType
{
    Press = 0,
    Click = 1,
    Up = 2,
}

public struct ButtonGroup
{
    public UnityEngine.UI.Button button;
    public UnityEngine.UI.Text text;
}

public enum DetailRenderMode
{
    kDetailBillboard,
    kDetailQuad,
    kDetailMeshLit,
    /// <summary>
    /// kDetailRenderModeCount is 3, the number of modes declared before it.
    /// </summary>
    kDetailRenderModeCount
}

public enum DynamicUnitType
{
    None,
    Player,               // 玩家的gameobject
    LowPlayer,            // 优化模型显示
    Partner,              // 伙伴，生命公告使用
    Other,                // 比如战利品类
};
