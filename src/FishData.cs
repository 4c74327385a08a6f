/*
 * Serializable fish settings built on CardData, covering prices, income, hit and movement values,
 * linked fish, prefabs and a localized name. Two helpers derive a numbered order label and the
 * scaled hit income.
 */
using System;
using System.Numerics;
using GameToolkit.Localization;
using UnityEngine;

[Serializable]
public class FishData : CardData
{
	public string fishName = "FISH";

	public ulong basePrice = 10;

	public ulong hitIncome = 1;

	public int hitStrength = 1;

	public float startSpeed = 3f;

	public float fishRelativeScale = 0.3f;

	public ulong priceModifier = 15;

	public float mass = 1;

	public ulong priceLongMultiplier = 1; 

	public int maxFishes = 200;

	public int diamondsPrice = 1;

	public int amountForDiamonds = 1;

	public FishData fishOne;
	public FishData fishTwo;

	public int heroTime = 1;
	public GameObject fishModel;

	public GameObject fishPrefab;

	public GameObject icon;

	public bool isSpecialHero;

	public FishData[] releatedHeroes;

	public BoosterData booster;

	public FishData prefHero;

	public int attackStrength;

	public LocalizedText localizedName;

	public string getOrderName()
	{
		string ID = (this.dataId + 1).ToString();
		string padding = string.Empty;
		// Left-pads to three digits, so dataId 4 gives "#005"; ids of three or more digits get no
		// padding.
		for (int i = ID.Length; i < 3; i++)
		{
			padding += "0";
		}
		return "#" + padding + ID;
	}

	public BigInteger getHitIncome()
	{
		// Income per hit is the base income times the multiplier, so 2 times 3 gives 6.
		return hitIncome * priceLongMultiplier;
	}
}
