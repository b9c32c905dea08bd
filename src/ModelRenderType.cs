/// <summary>How ModelUIFactory shows a UI model.</summary>
public enum ModelRenderType
{
    Normal = 0,
    RenderTexture,
    CreateRole,
}
