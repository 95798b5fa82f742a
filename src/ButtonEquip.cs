/*
 * Shows the sprite of the equipped final action or bomb, picked by popupType. Refresh runs as a
 * coroutine that waits for player info and for the chosen id to be longer than one character
 * before reading the sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ButtonEquip : MonoBehaviour {

	public POPUP_TYPE popupType;

	private Image image;

	void Start() {
		image = transform.GetComponent<Image> ();
		RefreshButton ();
	}

	public void RefreshButton ()
	{
		StartCoroutine (Refresh ());
	}
		

	IEnumerator Refresh ()
	{
		yield return new WaitUntil (() => DataManager.instance.playerInfo != null);

		// Popup types other than these two leave the sprite unchanged.
		switch (popupType) {
		case POPUP_TYPE.FINAL_ACTION:
			yield return new WaitUntil (() =>  DataManager.instance.playerInfo.userFA.Length > 1);
			image.sprite = DataManager.instance.finalAction [DataManager.instance.playerInfo.userFA].faImage;
			break;
		case POPUP_TYPE.BOMB:
			yield return new WaitUntil (() =>  DataManager.instance.playerInfo.userBomb.Length > 1);
			image.sprite = DataManager.instance.bomb [DataManager.instance.playerInfo.userBomb].bombImage;
			break;
		}
	}
}
