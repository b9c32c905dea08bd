/// <summary>Styles of the info centre message tip.</summary>
public static class InfoConterConfig
{
    /// <summary>Network problem style.</summary>
    public const int symbol_net = 1;
}
