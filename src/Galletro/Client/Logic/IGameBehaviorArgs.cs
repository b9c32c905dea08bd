namespace Galletro.Client.Logic
{
    /// <summary>Arguments of a visual behaviour (e.g. VisualBehaviorStateChange).</summary>
    public interface IGameBehaviorArgs
    {
    }
}
