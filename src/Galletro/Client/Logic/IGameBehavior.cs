namespace Galletro.Client.Logic
{
    /// <summary>A visual behaviour run on a scene object, stepped until it is finished.</summary>
    public interface IGameBehavior
    {
        void Step(int nTick);
        bool IsFinish();
        void Finish();
    }
}
