/// <summary>When game resources are updated (platform setting "resourceUpdateMethod"): Launch = at start.</summary>
public enum ResourceUpdateMethod
{
    Launch = 0,
}
