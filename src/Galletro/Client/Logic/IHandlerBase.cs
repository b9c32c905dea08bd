namespace Galletro.Client.Logic
{
    /// <summary>A handler owned by a logic (LogicBase): set up with it, updated each tick, released with it.</summary>
    public interface IHandlerBase
    {
        bool Initilize(LogicBase logic);
        bool Release();
        void Update(int nTick);
    }
}
