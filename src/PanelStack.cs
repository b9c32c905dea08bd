/*
 * Records which panels were opened with a push type, in a static list whose last entry is the top.
 * Awake registers the single instance. Pushing and reading the top go through that instance, so
 * both do nothing or return null while no PanelStack is alive, even if the list still holds
 * entries. The count, emptiness, lookup and removal helpers read the list directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelStack : MonoBehaviour
{
    private class PanelStackInfo
    {
        public PanelLogic panel;

        public object[] showParams;

        public PanelStackInfo(PanelLogic panel, object[] showParams)
        {

            this.panel = panel;
            this.showParams = showParams;
        }
    }

    //单例
    static private PanelStack Instance = null;

    /// <summary>
    /// The list is static, so its entries outlive any one instance; OnDestroy clears them. The same
    /// panel may appear more than once.
    /// </summary>
    static private List<PanelStackInfo> panelStacks = new List<PanelStackInfo>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
        panelStacks.Clear();
    }

    public static void Clear()
    {
        panelStacks.Clear();
    }

    public static int GetCount()
    {
        return panelStacks.Count;
    }

    static public PanelLogic GetTopPanel()
    {
        PanelStackInfo info = null;

        if (GetTopPanel(out info) == true)
        {
            // The panel of the top stack entry is returned.
            return info.panel;
        }

        return null;
    }


    static public void PushPanel(PanelLogic panel, bool closePrev, object[] showParams)
    {
        if(Instance != null)
        {
            Instance.PushPanelInternal(panel, closePrev, showParams);
        }
    }

    

    /// <summary>
    /// With closePrev, the current top is hidden through UIManager.HidePanel before the new entry
    /// is added. For example, pushing B onto [A] hides A and leaves [A, B]; this method does not
    /// remove A's entry.
    /// </summary>
    private void PushPanelInternal(PanelLogic panel, bool closePrev, object[] showParams)
    {
        if (panel == null)
        {
            return;
        }

        PanelStackInfo info = null;
        if (closePrev && GetTopPanel(out info))
        {
            UIManager.HidePanel(info.panel, true);
        }

        panelStacks.Add(new PanelStackInfo(panel, showParams));
    }

    static private bool GetTopPanel(out PanelStackInfo info)
    {
        if(Instance != null)
        {
            return Instance.GetTopPanelInternal(out info);
        }
        else
        {
            info = null;
            return false;
        }
    }
    private bool GetTopPanelInternal(out PanelStackInfo info)
    {
        // The top is the last entry; an empty list yields null and false.
        if (panelStacks.Count > 0)
        {
            info = panelStacks[panelStacks.Count - 1];
            return true;
        }

        info = null;
        return false;
    }

    /// <summary>
    /// 检测堆栈里是否还有面板
    /// </summary>
    /// <returns></returns>
    public static bool CheckPanelStacksEmpty()
    {
        if (panelStacks.Count > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 检测该panel是否在堆栈中
    /// </summary>
    /// <param name="panel"></param>
    /// <returns></returns>
    public static bool ChePanelInStuck(PanelLogic panel)
    {
        bool haveDate = false;

        foreach (PanelStackInfo data in panelStacks)
        {
            if (data.panel == panel)
            {
                haveDate = true;
            }
        }

        return haveDate;
    }

    /// <summary>
    /// 移除该PANEL
    /// </summary>
    /// <param name="panel"></param>
    public static void RemovePanelInStuck(PanelLogic panel)
    {
        // When the panel appears more than once, the loop keeps the last match, so only its most
        // recent entry is removed.
        if (ChePanelInStuck(panel) == true)
        {
            PanelStackInfo dataInfo = null;
            foreach (PanelStackInfo data in panelStacks)
            {
                if (data.panel == panel)
                {
                    dataInfo = data;
                }
            }

            panelStacks.Remove(dataInfo);
        }
    }
}
