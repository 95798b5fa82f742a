/*
 * Makes its button clickable only outside guest play, or always in the editor, and adds a Button
 * when the object has none.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonEnableGuestMode : MonoBehaviour {

	private Button button;

	void OnEnable() {
		if (button == null) {
			button = GetComponent<Button> ();

			if (button == null)
				button = gameObject.AddComponent <Button>();
		}

		if (DataManager.instance.isGuestPlay == false) {
			button.interactable = true;
		} else {
			button.interactable = false;
		}

		if (Application.isEditor) {
			button.interactable = true;
		}

	}
}
