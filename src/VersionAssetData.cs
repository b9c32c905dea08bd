/// <summary>One bundle of the resource version list (RVL): name, checksum, id, size in bytes, patch and DLC level.</summary>
public class VersionAssetData
{
    public string Name;
    public string Md5;
    public int Id;
    public int Size;
    public int Patch;
    /// <summary>DLC level the bundle belongs to; -1 when it is part of the base package.</summary>
    public int DLC;
    /// <summary>Set when a download of it failed its checksum.</summary>
    public bool bLoadError;

    public VersionAssetData(string name, string md5, int id, int size, int patch, int dlc)
    {
        Name = name;
        Md5 = md5;
        Id = id;
        Size = size;
        Patch = patch;
        DLC = dlc;
    }

    /// <summary>Path of the bundle below the bundle folder (local cache, streaming assets, server).</summary>
    public string Path
    {
        get { return Name; }
    }
}
