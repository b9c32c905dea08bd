/// <summary>Animator layers by index.</summary>
public enum AnimatorStateLayerName
{
    BaseLayer = 0,
}
