/*
 * Runs the final-action button, which charges over the action's coolTime and then fires it.
 * OnEnable loads the equipped action, finds the boss FSM and the player's "ChargedEffect" child,
 * and sets the button sprite. It also pushes the effect and damage prefabs into the two FSMs.
 * Update fills the image from unscaled time while the game is not paused. A press while
 * interactable calls OnClick, which sends an event named after the action and resets the charge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonFACharger : MonoBehaviour, IPointerDownHandler {

	private Button button;
	private Image buttonImage;
	private FinalAction finalAction;
	private float timer;
	public PlayMakerFSM finalAttackController;
	private PlayMakerFSM bossFsm;
	public GameObject chargedEffect;


	private static ButtonFACharger _instance;

	public static ButtonFACharger instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType (typeof(ButtonFACharger)) as ButtonFACharger;
			}
			return _instance;
		}
	}


	public void OnEnable() {
		finalAction = DataManager.instance.finalAction [DataManager.instance.playerInfo.userFA];
		bossFsm = DataManager.instance.bossObject.GetComponent<PlayMakerFSM> ();
		chargedEffect = DataManager.instance.playerObject.transform.Find ("ChargedEffect").gameObject;

		button = gameObject.GetComponent <Button> ();
		buttonImage = gameObject.GetComponent <Image> ();
		buttonImage.sprite = finalAction.faImage;

		buttonImage.SetMaterialDirty ();    // very important!!

		finalAttackController.Fsm.GetFsmGameObject("effectPrefab").Value = finalAction.faPrefab;
		bossFsm.Fsm.GetFsmGameObject ("damagedPrefab").Value = finalAction.faDamagedPrefab;
    }

	void Update ()	{
		// Skips frames until OnEnable has found the button.
		if (button == null)
			return;

		if (Time.timeScale > 0) {
			timer += Time.unscaledDeltaTime;
		}

		if (buttonImage.fillAmount >= 1) {	// fill complete

			if (button.interactable == true) {
				return;
			}

			button.interactable = true;

			if (!chargedEffect.activeInHierarchy) {
				chargedEffect.SetActive (true);
			}
		}
		else {
			button.interactable = false;
			// With timer 5 and coolTime 10 the fill is 0.5; it reaches 1 after coolTime seconds.
			buttonImage.fillAmount = timer / finalAction.coolTime;
		}
    }
		

	void OnDisable() {
		TimerReset ();
	}


	public void OnClick() {
		// The prefabs are set again right before the event, so the FSMs get this action's prefabs
		// even if another script changed them.
		finalAttackController.Fsm.GetFsmGameObject("effectPrefab").Value = finalAction.faPrefab;
		bossFsm.Fsm.GetFsmGameObject ("damagedPrefab").Value = finalAction.faDamagedPrefab;
		finalAttackController.SendEvent (DataManager.instance.playerInfo.userFA);
		chargedEffect.SetActive (false);

		TimerReset ();
	}

	public void TimerReset() {
		timer = 0;
		button.interactable = false;
		buttonImage.fillAmount = 0;
		chargedEffect.SetActive (false);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (button.IsInteractable ()) {
			OnClick ();
		}
	}
}
