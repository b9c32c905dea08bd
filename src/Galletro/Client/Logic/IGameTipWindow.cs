/*
 * Declares the tip calls the logic layer makes on the view. Box calls take an Action<int> handler,
 * while ShowLoadding and ShowProcess return an int id that the matching hide and update calls take
 * back.
 */
using System;
using System.Collections.Generic;

namespace Galletro.Client.Logic
{
    /// <summary>Message boxes, loading and progress tips that the logic layer shows.</summary>
    public interface IGameTipWindow
    {
        void ShowMessageTip(string title, string content, int nFlag, int style);
        void ShowMessageBox(string title, string content, int nFlag, Action<int> handler, int style);
        void ShowMessageBoxEx(string title, string content, List<TipBtnInfo> btns, Action<int> handler, int style);
        int ShowLoadding(string strMsg, bool bTranslateText, int style);
        void HideLoadding(int nLoadingId);
        int ShowProcess(int nMinValue, int nMaxValue, string strMsg, bool bTranslateText, int style);
        void UpdateProcess(int nProcessId, int nValue);
        void HideProcess(int nProcessId);
    }
}
