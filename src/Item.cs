/*
 * Plain data record for an item: counts, effect values, gold and cash prices, and unlock flags.
 */
using UnityEngine;

public class Item 
{
	public string itemName;
	public string itemDesc;
	public int itemCount;
	public float itemCoin;
	public float itemHitPoint;
	public float itemTime;
	public int itemBomb;
	public int priceGold;
	public int priceCash;
	public bool isUnlock;
	public bool isGod;
}
