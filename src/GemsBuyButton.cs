/*
 * Depending on buyForVideo, buys a consumable gem product at its store price or shows a video that
 * rewards diamVal diamonds.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemsBuyButton : MonoBehaviour {

	public Text prizeLabel;
	public bool buyForVideo;
	public ProductsConsumable product;
	public int diamVal = 20;

	public void init(Purchaser purchaser)
	{
		if(!buyForVideo)
		{
			prizeLabel.text = purchaser.getProductPrice(product);
		}
	}

	public void handlePressed()
	{
		if(!buyForVideo)
		{
			GameEngine.instance.handleBuyProduct(product);
		}
		else
		{
			GameEngine.instance.showVideoForGems(diamVal);
		}
	}
}
