/*
 * Runs one shop button for the item in itemID. Start takes the button sprite from
 * DataManager.buttons by matching name, fills the price and checks ownership. RefreshButton shows
 * a check mark or a coloured price and sets the button from ownership, lock state, gold and
 * god-only status. OnClick fills the ready scene's dialog and sends either a purchase event or a
 * god-version event. Purchase spends the gold, records the item and logs an analytics event.
 * Ownership is read again on enable and cleared on disable.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ButtonBuyItem : MonoBehaviour {

	public string itemID = "item002";

	private Button button;
	public Image buttonImage;
	public Image imageCheck;
	public Text priceText;
	public PlayMakerFSM readyScene;

	private Item item;
	private bool hasIt;

	void Start() {
		button = transform.GetComponent<Button> ();
		// Replaces whatever Image was assigned in the inspector with this object's own Image.
		buttonImage = GetComponent<Image> ();

		// Uses the first sprite whose name equals itemID; if none matches, the sprite is left
		// unchanged.
		for (int i = 0; i < DataManager.instance.buttons.Length; i ++) {
			if (DataManager.instance.buttons [i].name.Equals(itemID)) {
				buttonImage.sprite = DataManager.instance.buttons [i];
				break;
			}
		}

		priceText.text = DataManager.instance.item [itemID].priceGold.ToString ();

		if (DataManager.instance.userItem.Contains (itemID)) {
			hasIt = true;
		}
	}


	public void RefreshButton ()
	{
		
		// item has owned
		if (hasIt) {
			imageCheck.enabled = true;
			priceText.enabled = false;
			button.interactable = false;
		}
		else {

			// not unlock
			if (DataManager.instance.item [itemID].isUnlock == false) {
				// A locked item is only disabled; the check mark and price keep their current
				// state.
				button.interactable = false;
			}
			else {
				imageCheck.enabled = false;
				priceText.enabled = true;

				// With 50 gold and a price of 80, the button is disabled and the price turns
				// reddish.
				if (DataManager.instance.playerInfo.userGold < DataManager.instance.item [itemID].priceGold) {
					button.interactable = false;
					priceText.color = new Color (1, 0.4f, 0.4f);
				} else {
					button.interactable = true;
					priceText.color = new Color (0.98039216f, 1, 0.654902f);
				}

				// God-only items stay clickable without the god version, even when gold is short,
				// so OnClick can offer the god version.
				if (DataManager.instance.item [itemID].isGod &&
					DataManager.instance.isGodVersion == false) {
					button.interactable = true;
				}
			}
		}
	}

	public void OnClick() {
		readyScene.Fsm.GetFsmGameObject ("buttonPurchase").Value = gameObject;
		readyScene.Fsm.GetFsmGameObject ("textItemName").Value.GetComponent<Text> ().text = "Names=" + DataManager.instance.item[itemID].itemName;
		readyScene.Fsm.GetFsmGameObject ("textItemDesc").Value.GetComponent<Text> ().text = "Descs=" + DataManager.instance.item[itemID].itemDesc;

		if (DataManager.instance.item [itemID].isGod &&
			DataManager.instance.isGodVersion == false) {
			readyScene.Fsm.Event ("open god version");
		} else {
			readyScene.Fsm.Event ("purchase item");
		}
	}

	public void Purchase() {
		// The price is subtracted without comparing gold here; that comparison is made only in
		// RefreshButton's interactable state.
		DataManager.instance.playerInfo.userGold -= DataManager.instance.item [itemID].priceGold;
		DataManager.instance.userItem.Add (itemID);
		DataManager.instance.SetUserItem ();
		hasIt = true;
		
		string eventName = "SonnaBanana.buyItem";
		Dictionary <string, object> myEvent = new Dictionary<string, object> ();
		// The payload joins the item's English name from the names table with its gold price.
		myEvent.Add ("boughtItem", DataManager.instance.names [DataManager.instance.item [itemID].itemName].text_e
            + ", itemPrice : " + DataManager.instance.item [itemID].priceGold);
		
		UnityEngine.Analytics.Analytics.CustomEvent (eventName, myEvent);
	}
	
	/// <summary>
	/// Set again from the owned items whenever the button is enabled.
	/// </summary>
	public void OnEnable() {
		hasIt = DataManager.instance.userItem.Contains (itemID);
	}

	/// <summary>
	/// OnEnable recomputes the flag from userItem, so clearing it here loses nothing.
	/// </summary>
	public void OnDisable() {
		hasIt = false;
	}


	public void BuyGodVersion() {
		// Starts a store purchase of the god-version product through PurchaseManager's controller.
		PurchaseManager.instance.controller.InitiatePurchase ("lab.melsario.sonnabanana.godversion");
	}
}
