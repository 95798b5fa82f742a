/*
 * Plain record holding three text fields: text_k, text_e and text_j.
 */
using UnityEngine;

public class Descriptions 
{
	public string text_k;
	public string text_e;
	public string text_j;
}
