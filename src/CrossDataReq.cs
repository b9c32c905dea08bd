/// <summary>
/// Sub-commands of the cross-server guild fight custom message, client to server.
/// </summary>
public enum CrossDataReq
{
    GCFSIGNUP = 1,
    GCFINFOSTATE = 2,
    GCFGROUPINFO = 3,
    GCFCHANGETEAM = 4,
    GCFLIST = 5,
    GCFCALL = 6,
    GCFCALLRESULT = 7,
    GCFLOCKADJUST = 8,
    GCFEXIT = 9,
}
