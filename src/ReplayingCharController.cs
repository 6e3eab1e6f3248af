using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays back recorded tap times, flipping direction when play time reaches each one.
/// </summary>
public class ReplayingCharController : CharController {

	[SerializeField]
	private GameManager _mainGameManager;

	[HideInInspector]
	public List<float> userTapsTime;

	private float _timeFromStart;
	private StatePersister _sp;

	private void Awake() {
		_sp = Singleton<Toolbox>.Instance.statePersister;
	}

	// Use this for initialization
	void Start () {
		// Unlike the base Start, this does not move to startPosition.
		_defLocalPos = transform.localPosition;
		_soundManager = Singleton<Toolbox>.Instance.soundManager;
		_charSoundCounter = 1;
	}
	
	// Update is called once per frame
	new void Update () {
		base.Update ();
		_timeFromStart += Time.deltaTime;
		// Every tap whose time has come is consumed, however many fall within one frame.
		while (_sp.gameState == Constants.GameState.GameRunning && userTapsTime.Count > 0 && _timeFromStart >= userTapsTime [0]) {
			ChangeDirection ();
			userTapsTime.RemoveAt (0);
		}
	}

	public void StartTouchCount() {
		_timeFromStart = 0f;
	}
}
