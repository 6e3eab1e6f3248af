/*
 * Drives one powerup button: it registers itself in the powerups manager's button array, shows a
 * stock count and a countdown, and toggles a checked image. The countdown ticks once per second
 * through InvokeRepeating. At zero it stops, asks the manager to refresh this button's timer, and
 * sends notifyCommmand to every object in whoToNotify. The timer background is hidden only when
 * the count equals the manager's maximum for this powerup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerButtonController : MonoBehaviour {

	[Header("Children")]
	public GameObject timerBG;
	public Text timerText;
	public Text kolvoText;
	public GameObject checkedImage;

	[Space]
	public Constants.PowerupIndexes buttonIndex;

	[Header("End time notification")]
	public GameObject[] whoToNotify;
	public string notifyCommmand;

	public bool ButtonChecked
	{
		get
		{
			return checkedImage.activeSelf;
		}

		set
		{
			checkedImage.SetActive(value);
		}
	}

	public float TimeLeft
	{
		get
		{
			return _timeLeft;
		}
	}

	public int KolvoOfPowers
	{
		get
		{
			return _kolvoOfPowers;
		}

		set
		{
			_kolvoOfPowers = value;
			UpdateKolvoOfPowersAndState();
		}
	}

	private float _timeLeft;
	private int _kolvoOfPowers;

	private void OnEnable() {
		// Each enable overwrites the manager's slot for this index, so the most recently enabled
		// button holds it.
		if ((int)buttonIndex >= 0 && (int)buttonIndex < Singleton<Toolbox>.Instance.powerupsManager.pbcs.Length)
			Singleton<Toolbox>.Instance.powerupsManager.pbcs [(int)buttonIndex] = this;
		Singleton<Toolbox>.Instance.powerupsManager.UpdateButtonTimer ((int)buttonIndex);
	}

	// Use this for initialization
	void Start () {
		
	}

	public void CheckboxPressed() {
		checkedImage.SetActive (!checkedImage.activeSelf);
		if (checkedImage.activeSelf)
			Singleton<Toolbox>.Instance.soundManager.PlayPowerupOnSound ();
		else
			Singleton<Toolbox>.Instance.soundManager.PlayPowerupOffSound ();
	}

	public void StartTimerWithTime(float startTime) {
		// Cancelling first keeps two repeating ticks from stacking and running the countdown at
		// double speed.
		if (IsInvoking ("UpdateTime"))
			CancelInvoke ("UpdateTime");
		_timeLeft = startTime;
		UpdateTimeIndication ();
		InvokeRepeating ("UpdateTime", 1f, 1f);
	}

	public void StopTimerWithNotify(bool needToNotify) {
		if (IsInvoking ("UpdateTime")) {
			CancelInvoke ("UpdateTime");
			// Only a running timer is stopped, so a second stop call neither refreshes nor
			// notifies.
			Singleton<Toolbox>.Instance.powerupsManager.UpdateButtonTimer ((int)buttonIndex);
			if (needToNotify)
				NotifyAll ();
		}
	}

	private void UpdateTimeIndication() {
		// Example: 3725 s gives 1 hour, 2 minutes and 5 seconds, shown as 1:02:05; under an hour,
		// 125 s shows as 02:05.
		int hrs = Mathf.FloorToInt(_timeLeft / 60 / 60);
		int min = Mathf.FloorToInt((_timeLeft - (hrs * 60 * 60)) / 60);
		string minStr = min.ToString ();
		if (minStr.Length < 2)
			minStr = "0" + minStr;
		int sec = Mathf.FloorToInt(_timeLeft - (hrs * 60 * 60) - (min * 60));
		string secStr = sec.ToString ();
		if (secStr.Length < 2)
			secStr = "0" + secStr;
		string textStr;
		if (hrs >= 1)
			textStr = hrs.ToString () + ":" + minStr + ":" + secStr;
		else
			textStr = minStr + ":" + secStr;
		timerText.text = textStr;
	}

	private void UpdateTime() {
		_timeLeft -= 1f;
		if (_timeLeft <= 0f)
			StopTimerWithNotify (true);
		else
			UpdateTimeIndication ();
	}

	private void UpdateKolvoOfPowersAndState() {
		kolvoText.text = KolvoOfPowers.ToString ();
		if (KolvoOfPowers == Singleton<Toolbox>.Instance.powerupsManager.maxNumberOfPowers [(int)buttonIndex])
			timerBG.SetActive (false);
		else
			timerBG.SetActive (true);
	}

	private void NotifyAll() {
		if (whoToNotify.Length > 0)
			for (int i = 0; i < whoToNotify.Length; i++)
				whoToNotify [i].SendMessage (notifyCommmand);
	}
}
