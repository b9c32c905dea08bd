/// <summary>Camera view mode: free orbit, or the scene's fixed view (SceneConfig.CameraView 1).</summary>
public enum EnumView
{
    Free = 0,
    Fixed = 1,
}
