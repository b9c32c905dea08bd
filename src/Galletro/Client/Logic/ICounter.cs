namespace Galletro.Client.Logic
{
    /// <summary>A countdown driven by TimerCounter: begun, ticked every interval, ended.</summary>
    public interface ICounter
    {
        void OnBegin();
        void OnTick(long nCount);
        void OnEnd();
    }
}
