/// <summary>
/// Purchase stages, running from Idle through the product lookup to an outcome.
/// </summary>
public enum PurchaseState
{
    Idle = 0,
    GettingProductInfo = 1,
    PurchasingItem = 2,
    Success = 3,
    Canceled = 4,
    Failure = 5,
    FullGamePurchased = 6,
}
