/// <summary>
/// Colour levels of the mount feed items (item iColorLevel). Levels 1 to 3 have a VIP feed limit
/// each ("vip_mount_feed_num1".."3"); level 4 has none.
/// </summary>
public enum FeedItemT
{
    ColorLV1 = 1,
    ColorLV2 = 2,
    ColorLV3 = 3,
    ColorLv4 = 4,
}
