/*
 * Component that stores an enemy's pattern key and sprite, with no behaviour.
 */
using UnityEngine;

public class Enemy : MonoBehaviour 
{
	public string enemyPattern;
	public Sprite enemySprite;
}
