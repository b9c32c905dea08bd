/// <summary>Scene kinds (GameSceneManager.sceneType / GetSceneType()).</summary>
public enum SceneType
{
    Normal = 0,
    Multiplayer = 1,
    SCENE_TYPE_HORNBILL = 2,
}
