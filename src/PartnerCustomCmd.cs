/// <summary>
/// Sub-commands of the pet custom message, client to server.
/// </summary>
public enum PartnerCustomCmd
{
    Home = 1,
    Back = 2,
}
