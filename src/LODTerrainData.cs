/// <summary>
/// The data of a scene's terrain file (engine art). Its layout belongs to the engine's export
/// tools, so the bytes are kept as read; an empty or missing file gives an empty terrain.
/// </summary>
public class LODTerrainData
{
    public byte[] bytes = new byte[0];

    public void Read(byte[] data)
    {
        bytes = data ?? new byte[0];
    }
}
