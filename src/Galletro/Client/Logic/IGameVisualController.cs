namespace Galletro.Client.Logic
{
    /// <summary>The view side that the game logic drives: UI states and behaviours of registered objects.</summary>
    public interface IGameVisualController
    {
        void OnSetUIState(int nControlId, int nFlag, int nDuration = 0, bool bAppendText = false);
        void OnSetUIState(string strName, int nFlag, int nDuration = 0, bool bAppendText = false);
        void OnVisualObjectBehavior(int nVisualId, int nBehaviorId, IGameBehaviorArgs args);
        void OnVisualObjectBehavior(string strName, int nBehaviorId, IGameBehaviorArgs args);
    }
}
