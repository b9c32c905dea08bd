/// <summary>Definitions for the SNS (player card) custom message.</summary>
public static class SnsDefine
{
    /// <summary>Sub-commands of the SNS data custom message.</summary>
    public enum SnsAction
    {
        REVIEW_GET_PERSON_INFO_MORE_INFO_REQ = 1,
    }
}
