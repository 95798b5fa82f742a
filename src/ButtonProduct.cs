/*
 * Holds the text and icon of one store product; a click hands its productID to the assigned
 * panelCash.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class ButtonProduct : MonoBehaviour {

	public Text textTitle;
	public Text textDescription;
	public Text textPrice;
	public Image iconProduct;

	[HideInInspector]
	public PanelCash panelCash;

	[HideInInspector]
	public string productID;

	[HideInInspector]
	public string itemID;

	public void OnClick() {
		panelCash.OnPurchaseClicked (productID);
	}
}
