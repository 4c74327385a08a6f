/// <summary>
/// Callback with an amount: gems bought for Purchaser, 0 from the ad networks, a user count for the
/// leaderboards.
/// </summary>
public delegate void OnMoneyPurchased(int amount);
