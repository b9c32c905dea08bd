namespace Define
{
    /// <summary>Main ids of server messages that panels listen to.</summary>
    public enum CMD
    {
        /// <summary>The daily activity custom message (same id as CustomHeader.CLIENT_CUSTOMMSG_DAILY_ACTIVITY).</summary>
        CMD_CUSTOMMSG = 228,
    }
}
