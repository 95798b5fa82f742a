/*
 * Plain data record for a boss: its texts, image and unlock flag.
 */
using UnityEngine;

public class BossInfo 
{
	public string bossName;
	public string stageStart;
	public string bossDesc;
	public string bossShadow;
	public Sprite bossImage;
	public bool isUnlock;
}
