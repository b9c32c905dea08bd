using System;

/// <summary>Channel data reported by the platform SDK (JSON).</summary>
[Serializable]
public class SDKChannelInfo
{
    public string channelName;
}
