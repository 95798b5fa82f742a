/*
 * Drives a popup for choosing and buying either a final action or a bomb, depending on popupType.
 * Start clones the inactive dummy PopupItem once for each entry in the matching DataManager
 * dictionary, joins each clone to the toggle group and links it back to this popup. It then fills
 * the description for the currently equipped item. currentItem holds the selection:
 * RefreshDescPanel displays it, EquipSelectedItem charges gold and equips it, and RefreshItems and
 * CheckIsChanged compare it with the equipped ID to set isChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Equip selection popup
/// </summary>
public class EquipPopup : MonoBehaviour 
{
	public PopupItem dummy;
	public POPUP_TYPE popupType;
	public ToggleGroup toggleGroup;

	public Text nameText;
	public Text descText;
	public Text coinText;
	public TextConverter panelConverter;
	public PlayMakerFSM readyScene;

	public Button buttonEquip;

	public string currentItem = string.Empty;
	public bool isChanged = false;

	/// <summary>
	/// Set up buttons
	/// </summary>
	public void Start()
	{
		// Replaces any inspector value with the ToggleGroup on this same object.
		toggleGroup = transform.GetComponent<ToggleGroup>();

		PopupItem popupItem = null;
		switch(popupType)
		{
			case POPUP_TYPE.FINAL_ACTION:
				// The selection starts on whatever the player has equipped.
				currentItem = DataManager.instance.playerInfo.userFA;
				foreach(KeyValuePair<string, FinalAction> pair in DataManager.instance.finalAction)
				{
					// The dummy template itself is left untouched; each clone is activated once
					// its fields are set.
					popupItem = Instantiate( dummy.gameObject ).GetComponent<PopupItem>();
					popupItem.transform.SetParent(transform, false);
					popupItem.popupType = this.popupType;

					popupItem.itemID = pair.Key;
					popupItem.name = pair.Key;
					popupItem.toggle.group = toggleGroup;
					popupItem.equipPopup = this;

					popupItem.gameObject.SetActive(true);
				}
				break;
			case POPUP_TYPE.BOMB:
				currentItem = DataManager.instance.playerInfo.userBomb;
				foreach(KeyValuePair<string, Bomb> pair in DataManager.instance.bomb)
				{
					popupItem = Instantiate( dummy.gameObject ).GetComponent<PopupItem>();
					popupItem.transform.SetParent(transform, false);
					popupItem.popupType = this.popupType;

					popupItem.itemID = pair.Key;
					popupItem.name = pair.Key;
					popupItem.toggle.group = toggleGroup;
					popupItem.equipPopup = this;

					popupItem.gameObject.SetActive(true);
				}
				break;
		}

		// When currentItem is empty, RefreshDescPanel returns early, so the direct call on the
		// next line still runs the converter.
		RefreshDescPanel();
		panelConverter.OnEnable();
	}

	/// <summary>
	/// Update the description panel
	/// </summary>
	public void RefreshDescPanel()
	{
		// With nothing selected, the texts and the converter are left unchanged.
		if(currentItem == string.Empty) return;

		switch(popupType)
		{
			case POPUP_TYPE.FINAL_ACTION:
				// Writes the item's name and desc fields behind the Names= and Descs= prefixes,
				// then runs panelConverter.OnEnable on the panel.
				nameText.text = "Names=" + DataManager.instance.finalAction[currentItem].faName;
				descText.text = "Descs=" + DataManager.instance.finalAction[currentItem].faDesc;
				break;
			case POPUP_TYPE.BOMB:
				nameText.text = "Names=" + DataManager.instance.bomb[currentItem].name;
				descText.text = "Descs=" + DataManager.instance.bomb[currentItem].desc;
				break;
		}
		panelConverter.OnEnable();
	}

	/// <summary>
	/// Set the item equipped
	/// </summary>
	public void EquipSelectedItem()
	{
		// currentItem must be a key in the matching dictionary; an empty or unknown key throws
		// KeyNotFoundException.
		switch(popupType)
		{
			case POPUP_TYPE.FINAL_ACTION:
				// Buying and equipping happen together only when gold covers priceGold; for
				// example, 500 gold and a price of 300 leaves 200. Otherwise only an error is
				// logged.
				if(DataManager.instance.playerInfo.userGold >= DataManager.instance.finalAction[currentItem].priceGold)
				{
					DataManager.instance.playerInfo.userGold -= DataManager.instance.finalAction[currentItem].priceGold;
					DataManager.instance.playerInfo.userFA = currentItem;

					// Send payment event
					string eventName = "SonnaBanana.buyFA";
					// The event reports gold after the deduction and the item's text_k name,
					// looked up in DataManager.names.
					Analytics.CustomEvent(eventName, new Dictionary<string, object>
					{
						{"currentBanana", DataManager.instance.playerInfo.userGold},
						{"boughtFA", DataManager.instance.names[DataManager.instance.finalAction[currentItem].faName].text_k},
						{"price", DataManager.instance.finalAction[currentItem].priceGold}
					});
				}
				else
				{
					Debug.LogError("Price Incorrect. Check chip's value.");
				}
				break;
			case POPUP_TYPE.BOMB:
				if(DataManager.instance.playerInfo.userGold >= DataManager.instance.bomb[currentItem].priceGold)
				{
					DataManager.instance.playerInfo.userGold -= DataManager.instance.bomb[currentItem].priceGold;
					DataManager.instance.playerInfo.userBomb = currentItem;

					// Send payment event
					string eventName = "SonnaBanana.buyBomb";
					Analytics.CustomEvent(eventName, new Dictionary<string, object>
					{
						{"currentBanana", DataManager.instance.playerInfo.userGold},
						{"boughtBomb", DataManager.instance.names[DataManager.instance.bomb[currentItem].name].text_k},
						{"price", DataManager.instance.bomb[currentItem].priceGold}
					});
				}
				else
				{
					Debug.LogError("Price Incorrect. Check chip's value.");
				}
				break;
		}

		// Runs whether or not the purchase succeeded, so the shown gold matches the current value.
		coinText.text = DataManager.instance.playerInfo.userGold.ToString();
	}

	/// <summary>
	/// Update the list of items (unlocked)
	/// </summary>
	public void RefreshItems()
	{
		// Every toggle is cleared first; then only the one whose ID matches the equipped item is
		// turned back on.
		foreach(PopupItem popupItem in transform.GetComponentsInChildren<PopupItem>())
		{
			popupItem.toggle.isOn = false;

			switch(popupType)
			{
				case POPUP_TYPE.FINAL_ACTION:
					
					if(popupItem.itemID == DataManager.instance.playerInfo.userFA)
					{
						popupItem.toggle.isOn = true;
						// isChanged is set only when the equipped item is found among the
						// children. It is true when the selection differs from the equipped item.
						isChanged = (popupItem.itemID == currentItem)? false : true;
					}

					break;

				case POPUP_TYPE.BOMB:

					if(popupItem.itemID == DataManager.instance.playerInfo.userBomb)
					{
						popupItem.toggle.isOn = true;
						isChanged = (popupItem.itemID == currentItem)? false : true;
					}

					break;
			}
		}
	}

	/// <summary>
	/// Determine whether the item state has been changed
	/// </summary>
	public void CheckIsChanged()
	{
		switch(popupType)
		{
			case POPUP_TYPE.FINAL_ACTION:

				// true when the selected ID differs from the equipped ID; currentItem must be
				// non-null for Equals.
				isChanged = (currentItem.Equals(DataManager.instance.playerInfo.userFA))? false : true;

				break;
			
			case POPUP_TYPE.BOMB:

				isChanged = (currentItem.Equals(DataManager.instance.playerInfo.userBomb))? false : true;

				break;
		}
	}
}
