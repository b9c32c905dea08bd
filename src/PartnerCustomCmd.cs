/// <summary>
/// Sub-commands of the pet custom message, client to server.
/// </summary>
public enum PartnerCustomCmd
{
    Home = 7,
    Back = 8,
}
