using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The shop's link to the store: the gem packs (arrays indexed by ProductsConsumable) and the weekly
/// VIP subscription. Products are known from Awake on; the store answers each purchase through the
/// callbacks given.
/// </summary>
public class Purchaser : MonoBehaviour {

	public string[] productIds = { "gems_small", "gems_medium", "gems_big", "gems_huge" };
	public float[] productPrices = { 0.99f, 2.99f, 7.99f, 19.99f };
	public int[] productGems = { 100, 300, 1000, 3000 };

	public string subscriptionId = "vip_weekly";
	public float subscriptionPrice = 4.99f;

	protected Product[] products;
	protected Product subscription;

	void Awake(){
		products = new Product[productIds.Length];
		for (int i = 0; i < productIds.Length; i++) {
			products [i] = Store.DefineProduct (productIds [i], ProductType.Consumable, (decimal)productPrices [i]);
		}
		subscription = Store.DefineProduct (subscriptionId, ProductType.Subscription, (decimal)subscriptionPrice);
	}

	public string getProductPrice(ProductsConsumable product){
		return products [(int)product].localizedPriceString;
	}

	/// <summary>
	/// onPurchased gets the pack's gem count; onFailed gets 0.
	/// </summary>
	public void buyProduct(ProductsConsumable product, OnMoneyPurchased onPurchased, OnMoneyPurchased onFailed){
		int gems = productGems [(int)product];
		Store.Purchase (products [(int)product], success => {
			if (success) {
				onPurchased.Invoke (gems);
			} else {
				onFailed.Invoke (0);
			}
		});
	}

	public string getSubscriptionPrice(){
		return subscription.localizedPriceString;
	}

	public bool isSubscriptionActive(){
		return subscription.hasReceipt;
	}

	/// <summary>
	/// Both callbacks get 0.
	/// </summary>
	public void buySubscription(OnMoneyPurchased onPurchased, OnMoneyPurchased onFailed){
		Store.Purchase (subscription, success => {
			if (success) {
				onPurchased.Invoke (0);
			} else {
				onFailed.Invoke (0);
			}
		});
	}
}
