/*
 * Runs the bomb button, which fills its image over time and then fires the equipped bomb. OnEnable
 * loads the equipped bomb from DataManager and sets the bomb count and charge time, adding the
 * bonus fields to each. Update adds unscaled time only while the game is not paused and drives
 * fillAmount. It enables the button and the charged effect once the fill is full. A press calls
 * OnClick only while the button is interactable. OnClick updates the count balloon, hands the bomb
 * data to the PlayMaker controller, sends an event named after the bomb, resets the charge and
 * makes the next charge longer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

using CodeStage.AntiCheat.ObscuredTypes;

public class ButtonBombCharger : MonoBehaviour, IPointerDownHandler {

	private Button button;
	private Image buttonImage;
	private Bomb bomb;
	private Material backgroundMaterial;
	/// <summary>
	/// Seconds since the last TimerReset, measured in unscaled time so a slowed time scale does not
	/// slow the charge.
	/// </summary>
	private float timer;

	/// <summary>
	/// Starts at bomb.timeCharge + bonusTimeCharge in OnEnable and grows by bomb.timeChargeInc
	/// after each use. For example, 10 + 2 gives 12, then 15 after one use with an increment of 3.
	/// </summary>
	[HideInInspector]
	public ObscuredFloat totalTimeCharge;  // time == timeCharge + bonusTimeCharge

	[HideInInspector]
	public ObscuredFloat bonusTimeCharge;
	
	[HideInInspector]
	public ObscuredInt bonusMaxBombCount;

	/// <summary>
	/// The default of 3 holds only until OnEnable overwrites it with bomb.timeCount +
	/// bonusMaxBombCount.
	/// </summary>
	[HideInInspector]
	public ObscuredInt maxBombCount = 3;

	/// <summary>
	/// Raised on each OnClick outside the god version; nothing in this class sets it back to zero.
	/// </summary>
	[HideInInspector]
	public ObscuredInt currentBombCount = 0;

	public PlayMakerFSM bombController;
	public GameObject speechBalloon;
	private TextMesh speechBalloonTextMesh;

	private GameObject bombChargedEffect;


	private static ButtonBombCharger _instance;

	public static ButtonBombCharger instance
	{
		get
		{
			// Unity's bool check also treats a destroyed component as false, so a stale reference
			// triggers a new scene search.
			if (!_instance)
			{
				_instance = FindObjectOfType (typeof(ButtonBombCharger)) as ButtonBombCharger;
			}
			return _instance;
		}
	}



	public void Awake() {
		speechBalloonTextMesh = speechBalloon.GetComponentInChildren<TextMesh> ();

		// The player object must have a child named "BombChargedEffect", or this line throws.
		bombChargedEffect = DataManager.instance.playerObject.transform.Find ("BombChargedEffect").gameObject;
	}

	/// <summary>
	/// Reads the equipped bomb and the bonuses again on each enable, so a new run takes them.
	/// </summary>
	public void OnEnable() {
		bomb = DataManager.instance.bomb [DataManager.instance.playerInfo.userBomb];
		maxBombCount = bomb.timeCount + bonusMaxBombCount;
		totalTimeCharge = bomb.timeCharge + bonusTimeCharge;
		
		button = gameObject.GetComponent<Button> ();
		
		if (button != null) {
			buttonImage = button.image;
		}

		buttonImage.sprite = bomb.bombImage;
		// Marks the image's material for rebuild so the new sprite is drawn with it.
		buttonImage.SetMaterialDirty ();    // very important!!
	}

	void Update ()	{
		if (Time.timeScale > 0) {
			timer += Time.unscaledDeltaTime;
		}

		if (buttonImage.fillAmount >= 1) {	// fill complete

			// Only the first full frame enables the button and the effect; later frames return
			// here until a reset.
			if (button.interactable == true) {
				return;
			}

			button.interactable = true;

			if (!bombChargedEffect.activeInHierarchy) {
				bombChargedEffect.SetActive (true);
			}
		}
		else {
			button.interactable = false;
			// With timer 6 and totalTimeCharge 12 the fill is 0.5. The Image clamps the value to
			// 0..1.
			buttonImage.fillAmount = timer / totalTimeCharge;
		}
    }


	/// <summary>
	/// Clears the fill so that re-enabling starts an empty charge.
	/// </summary>
	void OnDisable() {
		TimerReset ();
	}


	/// <summary>
	/// The remaining-count balloon only appears outside the god version; at zero or below, or once
	/// the boss has gone mad, it shows "!!" in red instead of a number.
	/// </summary>
	public void OnClick() {

		if (DataManager.instance.isGodVersion == false) {
			currentBombCount ++;

			// With maxBombCount 3, the first click shows 2 and the third shows 0, which the next
			// check turns into "!!".
			speechBalloonTextMesh.text = (maxBombCount - currentBombCount).ToString();
			speechBalloonTextMesh.color = Color.black;

			if (maxBombCount - currentBombCount <= 0 || maxBombCount == int.MaxValue) {
				speechBalloonTextMesh.text = "!!";
				speechBalloonTextMesh.color = Color.red;
			}
			speechBalloon.SetActive (true);
		}

		// The FSM variable is set before SendEvent so the triggered state reads this bomb's time.
		bombController.Fsm.GetFsmFloat ("bombTime").Value = bomb.bombTime;
		bombChargedEffect.SetActive (false);

		// Looks for a child of the controller named after the equipped bomb id; if there is none,
		// bombEffect keeps its previous value.
		Transform effect = bombController.transform.Find (DataManager.instance.playerInfo.userBomb);
		if (effect != null) {
			bombController.Fsm.GetFsmGameObject ("bombEffect").Value = effect.gameObject;
		}
		bombController.SendEvent (DataManager.instance.playerInfo.userBomb);

		TimerReset ();
		// Added after TimerReset, so only the next charge gets longer; 12 with an increment of 3
		// becomes 15.
		totalTimeCharge = totalTimeCharge + bomb.timeChargeInc;
	}


	public void TimerReset() {
		timer = 0;
		button.interactable = false;
		buttonImage.fillAmount = 0;
		bombChargedEffect.SetActive (false);
	}


	/// <summary>
	/// Fires on press rather than on release, and only once the charge has made the button
	/// interactable.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		if (button.IsInteractable ()) {
			OnClick ();
		}
	}
}
