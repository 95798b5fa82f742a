/*
 * Serializable data for one achievement and its unlock conditions. Each Achievement holds a list
 * of Property entries, and each entry pairs a PROPERTY_TYPE with a string value.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Achievement 
{
	public string achieveID;
	public string achieveName;
	public string achieveDesc;	
	public List<Property> achieveProperty = new List<Property> ();
	public ACHIEVE_REWARD achieveReward;
	public string achieveRewardID;
	public int achieveRewardCount;
	public string achieveGoogleID;
	public int currentValue;
	public int maxValue;
	public bool isCompleted;
	public bool isSuccess = true;
}

[System.Serializable]
public class Property
{
	public PROPERTY_TYPE propertyType;
	public string propertyValue;
}
