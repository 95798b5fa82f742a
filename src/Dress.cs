/*
 * Plain record of three strings: dress name, description and boss.
 */
using UnityEngine;

public class Dress 
{
	public string dressName;
	public string dressDesc;
	public string dressBoss;
}
