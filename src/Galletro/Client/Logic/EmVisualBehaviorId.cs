namespace Galletro.Client.Logic
{
    /// <summary>Kinds of visual behaviour that GameVisualObjectController can run.</summary>
    public enum EmVisualBehaviorId
    {
        EM_VISUAL_BEHAVIOR_STATE = 0,
    }
}
