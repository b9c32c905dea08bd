/// <summary>Function of a GRR_FUNC request to the cross-server ranking service (second value of the request).</summary>
public enum CS_GLOBALRANK_FUNCTION
{
    SET_ROLESCORE = 0,
    GET_GLOBALRANK,
    GET_ROLERANK,
    GET_EXTRA,
    GET_USERINFO,
}
