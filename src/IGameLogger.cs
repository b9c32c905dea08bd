/// <summary>Sink of Game.TraceLog; GameLogger and UnityLogger implement it.</summary>
public interface IGameLogger
{
    void TraceLog(int nLogType, string format, params object[] args);
}
