/// <summary>
/// Reasons sent with RPSC_TAKE_RED_PACKET_FAILED when taking a red packet fails.
/// </summary>
public enum TakeRPResult
{
    TRPR_NONE_FAILED = 0,
    TRPR_FAILED_NOT_EXIST = 1,
    TRPR_FAILED_EMPTY = 2,
    TPPR_FAILED_WRONG_KEY = 3,
}
