/*
 * Serializable record of one bomb: its texts, timing values, unlock stage, gold and cash prices,
 * and icon sprite.
 */
using UnityEngine;

[System.Serializable]
public class Bomb 
{
	public string name;
	public string desc;
	public BOMB_TYPE bombType;
	public float bombTime;
	public float timeCharge;
	public float timeChargeInc;
	public int timeCount;
	public int stageUnlock;
	public bool isUnlock;
	public bool isGod;
	public int priceGold;
	public int priceCash;
	public Sprite bombImage;
}
