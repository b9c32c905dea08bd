/// <summary>Result code of an auction request; other codes show the text "AuctionResultNN".</summary>
public enum EmAuctionResult
{
    AR_OK = 0,
    EM_AUCTION_RESULT_LACK_GOLD = 1,
}
