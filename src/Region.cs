/// <summary>
/// The data of a region file (engine art, read by ResourceManagerEx.LoadRegionData). Its layout
/// belongs to the engine's export tools, so the bytes are kept as read.
/// </summary>
public class Region
{
    public byte[] bytes = new byte[0];

    public void Read(byte[] data)
    {
        bytes = data ?? new byte[0];
    }
}
