/// <summary>Requests of the guild match board.</summary>
public enum GM_BOARD_REQ_CMD
{
    GM_BOARD_REQ_LIST = 1,
    GM_BOARD_REQ_SUB_LIST = 2,
}
