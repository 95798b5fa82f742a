/*
 * Component holding global game settings: versions, frame rate, coin and banana caps, prices, hit
 * size and language.
 */
using UnityEngine;

[System.Serializable]
public class GameInfo : MonoBehaviour 
{
	public string gameVersion;
	public string dataVersion;
	public int frameRate = 100;
	public int maxCoins;
	public int maxBanana;
	public int maxDress;
	public int continuePrice;
	public int continuePlus;
	public float defaultHit;
	public LANGUAGE language;
}
