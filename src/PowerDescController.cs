/*
 * Shows a powerup's name, description and icon. In timer view it copies the linked button's
 * countdown, count and refill price every half second until the button's timer background is
 * hidden, then switches to the full view. The polling stops on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerDescController : MonoBehaviour {

	public Text powerDescriptionText;
	public Text speedupPriceText;
	public Text powerName;
	public Image iconPic;
	public Text powersNumberText;
	public Text timerText;
	[Header("Power button properties")]
	public PowerButtonController pbc;

	private Animator _anim;

	private void Awake() {
		_anim = GetComponent<Animator>();
	}

	private void Start() {
	}

	private void OnEnable() {
		
	}

	private void OnDisable() {
		StopTimerUpdate ();
	}

	public void SwitchToTimerView() {
		_anim.SetBool ("Full", false);
	}

	public void SwitchToFullView() {
		_anim.SetBool ("Full", true);
		powersNumberText.text = pbc.KolvoOfPowers.ToString ();
	}

	public void SwitchToPowerupIndex(int powerIndex) {
		powerName.text = Singleton<Toolbox>.Instance.powerupsManager.names [powerIndex].ToUpper();
		// Commas in a description become line breaks.
		powerDescriptionText.text = Singleton<Toolbox>.Instance.powerupsManager.descriptions [powerIndex].Replace(",", "\n");
		iconPic.sprite = Singleton<Toolbox>.Instance.powerupsManager.icons [powerIndex];
		if (!_anim.GetBool ("Full")) {
			UpdateTimerAndPowers ();
			StartTimerUpdate ();
		}
	}

	public void UpdateTimerAndPowers() {
		// The button hides timerBG when its count equals the maximum, so once it is hidden this
		// panel switches to the full view and stops polling.
		if (pbc.timerBG.activeSelf) {
			timerText.text = pbc.timerText.text;
			powersNumberText.text = pbc.KolvoOfPowers.ToString ();
			speedupPriceText.text = Singleton<Toolbox>.Instance.powerupsManager.GetRefillPrice ((int)pbc.buttonIndex).ToString ();
		} else {
			if (!_anim.GetBool ("Full"))
				SwitchToFullView ();
			StopTimerUpdate ();
		}
	}

	private void StartTimerUpdate() {
		InvokeRepeating ("UpdateTimerAndPowers", .5f, .5f);
	}

	private void StopTimerUpdate() {
		CancelInvoke ("UpdateTimerAndPowers");
	}
}
