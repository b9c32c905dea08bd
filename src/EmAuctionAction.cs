/// <summary>Sub-message of the client's auction request (same numbers as the server's CS_AUCTION replies).</summary>
public enum EmAuctionAction
{
    Search = 1,
    Buy = 2,
    PutOn = 3,
    PutOut = 4,
    GetPutOnItems = 5,
    OpenStall = 9,
    PreSaleList = 10,
    RePutOut = 13,
}
