/*
 * Runs the revive offer after a loss. Each PrepareNextTry counts a try, doubles the coin cost from
 * the start value, and shows a pay-coins button plus a watch-ad button when an ad is available. It
 * then resizes the container to fit the buttons. Past numberOfTryes tries it shows game over and
 * exits after a delay. A finished rewarded video or a successful payment resumes the game, and
 * _exiting blocks further button presses once any path has started leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReviveController : MonoBehaviour {

	public int numberOfVideosPerRound = 1;
	public int numberOfTryes = 3;
	public float timeToWaitAtGameOver = 3f;

	[Header("Objects")]
	public Button watchADButton;
	public Button payCoinsButton;
	public RectTransform bgPic;
	public TextMeshProUGUI reviveNumberText;
	public GameObject reviveCaption;
	public GameObject gameoverCaption;
	public Text payCoinsCostText;
	public RectTransform containerRT;

	[Space]
	public UIManager uiManager;

	private int _numberOfTry;
	private float _bgDefHeight;
	private int _coinsToRevive;
	private int _currentScore;
	private float _standartBGHeight;
	private bool _exiting;
	private int _buttonsNumber;
	private bool _videoShowdThisSession;

	public event System.Action OnNeedToUpdateCoins;

	private void OnEnable() {
		// The video callback is hooked only while the panel is enabled; the null check in
		// OnDisable lets unsubscribing be skipped when the ads manager instance no longer exists.
		Singleton<ELBELIA.AdsManagerSingleton.AdsManager>.Instance.OnPlaceFinished += VideoShowdSuccessfully;
		_exiting = false;
	}

	private void OnDisable() {
		if (Singleton<ELBELIA.AdsManagerSingleton.AdsManager>.Instance != null)
			Singleton<ELBELIA.AdsManagerSingleton.AdsManager>.Instance.OnPlaceFinished -= VideoShowdSuccessfully;
	}

	public void ResetTryesNumber() {
		_numberOfTry = 0;
		_videoShowdThisSession = false;
	}

	public void PrepareNextTry(int currentScore) {
		_currentScore = currentScore;
		_numberOfTry++;
		UpdateCoinsToRevive ();
		UpdateButtonsState ();
		UpdateSize ();
	}

	public void UpdateButtonsState() {
		_buttonsNumber = 0;
		// The remaining-revives count includes the current try: with 3 tries, try 1 shows 3 and
		// try 3 shows 1.
		reviveNumberText.text = (numberOfTryes - (_numberOfTry - 1)).ToString ();
		// Past the last try the buttons are hidden and exit runs after timeToWaitAtGameOver
		// seconds.
		if (_numberOfTry > numberOfTryes) {
			reviveCaption.SetActive (false);
			gameoverCaption.SetActive (true);
			payCoinsButton.gameObject.SetActive (false);
			watchADButton.gameObject.SetActive (false);
			Invoke ("WaitAndPerformExit", timeToWaitAtGameOver);
		} else {
			reviveCaption.SetActive (true);
			gameoverCaption.SetActive (false);
			payCoinsCostText.text = _coinsToRevive.ToString ();
			// The button count ends at 1 or 2 here and stays 0 past the last try; UpdateSize uses
			// it to pick the container anchors.
			watchADButton.gameObject.SetActive (Singleton<ELBELIA.AdsManagerSingleton.AdsManager>.Instance.IsAdAvailable("p_watch_video"));
			if (watchADButton.gameObject.activeSelf)
				_buttonsNumber++;
			payCoinsButton.gameObject.SetActive (true);
			_buttonsNumber++;
		}
	}

	public void VideoShowdSuccessfully(string place) {
		// Only the revive placement counts; other placements finishing are ignored.
		if (place == "p_watch_video") {
			_videoShowdThisSession = true;
			_exiting = true;
			uiManager.ResumeGame ();
		}
	}

	private void UpdateCoinsToRevive() {
		// The cost doubles per try: a start value of 50 gives 50, 100 and 200 for tries 1 to 3.
		_coinsToRevive = (int)(Singleton<Toolbox>.Instance.statePersister.CoinsToReviveStartValue * Mathf.Pow (2f, _numberOfTry - 1));
	}

	private void WaitAndPerformExit() {
		_exiting = true;
		ExitNow ();
	}

	private void ExitNow() {
		// CancelInvoke drops a pending WaitAndPerformExit, so the exit cannot run twice.
		CancelInvoke ();
		ResetTryesNumber ();
		Singleton<Toolbox>.Instance.powerupsManager.DeactivateAllPowerups ();
		uiManager.SwitchToEndGameUI (_currentScore);
	}

	public void RestartButtonPressed() {
		if (_exiting)
			return;
		Singleton<Toolbox>.Instance.soundManager.PlayButtonSound ();
		_exiting = true;
		CancelInvoke ();
		ResetTryesNumber ();
		Singleton<Toolbox>.Instance.powerupsManager.DeactivateAllPowerups ();
		uiManager.PlayButtonPressed (true);
	}

	public void ExitButtonPressed() {
		if (_exiting)
			return;
		Singleton<Toolbox>.Instance.soundManager.PlayButtonSound ();
		_exiting = true;
		ExitNow ();
	}

	public void ShowADButtonPressed() {
		if (_exiting)
			return;
		Singleton<Toolbox>.Instance.soundManager.PlayButtonSound ();
		// The game resumes only from the OnPlaceFinished callback, not from starting the ad.
		if (Singleton<ELBELIA.AdsManagerSingleton.AdsManager>.Instance.IsAdAvailable("p_watch_video") && Singleton<ELBELIA.AdsManagerSingleton.AdsManager>.Instance.StartAdAtPlace("p_watch_video")) {
		}
	}

	public void PayCoinsButtonPressed() {
		if (_exiting)
			return;
		Singleton<Toolbox>.Instance.soundManager.PlayButtonSound ();
		// Without enough coins the panel stays open and the purchase canvas opens instead.
		if (Singleton<Toolbox>.Instance.statePersister.TotalCoins >= _coinsToRevive) {
			_exiting = true;
			Singleton<Toolbox>.Instance.statePersister.TotalCoins -= _coinsToRevive;
			if (OnNeedToUpdateCoins != null)
				OnNeedToUpdateCoins.Invoke ();
			uiManager.ResumeGame ();
		} else {
			Singleton<Toolbox>.Instance.soundManager.PlayPopupSound ();
			uiManager.OpenIAPCanvas (false);
		}
	}

	public void UpdateSize() {
		// Fewer buttons inset the container more: 0 buttons leave 15% at top and bottom, 1 button
		// leaves 8%, and 2 fill the parent.
		if (_buttonsNumber == 0) {
			containerRT.anchorMax = new Vector2 (1f, .85f);
			containerRT.anchorMin = new Vector2 (0f, .15f);
			containerRT.offsetMin = Vector2.zero;
			containerRT.offsetMax = Vector2.zero;
		} else if (_buttonsNumber == 1) {
			containerRT.anchorMax = new Vector2 (1f, .92f);
			containerRT.anchorMin = new Vector2 (0f, .08f);
			containerRT.offsetMin = Vector2.zero;
			containerRT.offsetMax = Vector2.zero;
		} else {
			containerRT.anchorMax = new Vector2 (1f, 1f);
			containerRT.anchorMin = new Vector2 (0f, 0f);
			containerRT.offsetMin = Vector2.zero;
			containerRT.offsetMax = Vector2.zero;
		}
	}
}
