/*
 * Moves the player vertically at moveSpeed in movingDirection while the game runs, reverses it at
 * the gates, and on touching a shark either raises OnCharDead or spends the shield. Animator
 * integers select character type and action, and switching to a run action restarts the bubble
 * trail and syncs the shield with the Shield powerup. RestoreChar and HideChar reset or hide the
 * character between rounds.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CharController : MonoBehaviour {

	public GameObject shadow;
	public ParticleSystem bubbles;
	public GameObject shield;
	public GameObject bubbleBlastPrefab;

	[Space]
	public Transform startPosition;
	public int movingDirection = 1;
	public float moveSpeed = 3f;
	public float deathTime = 1f;
	public float maxPathToSetStep = .1f;
	public float personalSoundFactor = .25f;
	public int charPersonalSoundMaxCounter = 3;

	[HideInInspector]
	public Constants.CharAction currentCharAction;
	/// <summary>
	/// When set, movement is skipped for exactly one Update, which then clears the flag.
	/// </summary>
	public bool firstStart;

	public float delayToPlayFootstep = .3f;

	[SerializeField] 
	private Animator _anim;
	[SerializeField] 
	private SpriteRenderer _spr;

	/// <summary>
	/// Set on entering the gates and cleared on leaving them, so one pass through the gate trigger
	/// flips direction only once.
	/// </summary>
	private bool _inPO;
	protected Vector3 _defLocalPos;
	protected SoundManager _soundManager;
	private float _pathToNextStep = 0f;
	private bool _needToFlipStep = false;
	protected int _charSoundCounter;

	public event System.Action OnCharDead;
	public event System.Action OnNeedToShakeCamera;
	public event System.Action OnNeedToUpdateInGamePowerIcons;

	// Use this for initialization
	void Start () {
		transform.position = startPosition.position;
		// Start moves the character to startPosition first, so _defLocalPos captures that spot for
		// RestoreChar.
		_defLocalPos = transform.localPosition;
		_soundManager = Singleton<Toolbox>.Instance.soundManager;
		_charSoundCounter = 1;
	}
	
	// Update is called once per frame
	protected void Update () {
		if (Singleton<Toolbox>.Instance.statePersister.gameState == Constants.GameState.GameRunning && !firstStart)
			MoveCharacter();
		firstStart = false;
	}

	public void ChangeDirection() {
		// Direction flips even when the game is not running; only the sound and the run animation
		// depend on the running state.
		movingDirection *= -1;
		if (Singleton<Toolbox>.Instance.statePersister.gameState == Constants.GameState.GameRunning) {
			PlayChangeDirectionSound();
			if (movingDirection == 1)
				SwitchToCharAction(Constants.CharAction.RunUp);
			else if (movingDirection == -1)
				SwitchToCharAction(Constants.CharAction.RunDown);
		}
	}

	public void SwitchToCharType(Constants.CharTypes charType) {
		_anim.SetInteger(Constants.kCharNumber, (int)charType);
	}

	public void SwitchToCharAction(Constants.CharAction charAction) {
		currentCharAction = charAction;
		_anim.SetInteger(Constants.kCharAction, (int)charAction);

		if ((charAction == Constants.CharAction.RunDown) || (charAction == Constants.CharAction.RunUp)) {
			// Only a stopped bubble system is restarted, so repeated run switches do not reset the
			// particles, and the shield is synced only at that restart.
			if (bubbles.isStopped) {
				bubbles.Play();
				if (Singleton<Toolbox>.Instance.powerupsManager.activePowerups[(int)Constants.PowerupIndexes.Shield])
					shield.SetActive(true);
				else
					shield.SetActive(false);
			}
		}
	}

	public void RestoreChar() {
		_spr.enabled = true;
		shadow.SetActive (true);
		transform.localPosition = _defLocalPos;
		movingDirection = 1;
		SwitchToCharAction(Constants.CharAction.Idle);
		_anim.SetTrigger("Reset");
	}

	public void HideChar() {
		_spr.enabled = false;
		shadow.SetActive (false);
		bubbles.Stop ();
		shield.SetActive (false);
	}

	public void MoveToOffsetPosition(float offset) {
		transform.position = startPosition.position + new Vector3 (offset, 0f, 0f);
	}

	private void OnTriggerExit2D(Collider2D coll) {
		if (coll.CompareTag("Gates"))
			_inPO = false;
	}

	private void MoveCharacter() {
		// Example: moveSpeed 3, a 0.02s frame and direction -1 give delta -0.06, moving the
		// character down by 0.06.
		float delta = moveSpeed * Time.deltaTime * movingDirection;
		transform.Translate(0f, delta, 0f);
		_pathToNextStep += Mathf.Abs (delta);
	}

	private void OnTriggerEnter2D(Collider2D coll) {
		// Gate hits are ignored while _inPO is set, coins pass through both branches untouched,
		// and a shark kills only when the shield is inactive.
		if (coll.CompareTag ("Gates") && !_inPO) {
			ChangeDirection ();
			PlayBounceSound();
			_inPO = true;
		} else if (!coll.CompareTag ("Coin")) {
			if (coll.CompareTag (Constants.kSharkTag)) {
				if (!shield.activeSelf) {
					if (OnCharDead != null)
						OnCharDead.Invoke ();
				} else
					ShieldCrashedActions (coll);
			}
		}
	}

	private void ShieldCrashedActions(Collider2D coll) {
		if (OnNeedToShakeCamera != null)
			OnNeedToShakeCamera.Invoke ();
		shield.SetActive (false);
		Singleton<Toolbox>.Instance.powerupsManager.DeactivatePowerup ((int)Constants.PowerupIndexes.Shield);
		if (OnNeedToUpdateInGamePowerIcons != null)
			OnNeedToUpdateInGamePowerIcons.Invoke ();
		// The shark that hit the shield must carry an EnemyController; it falls while the
		// character bounces the other way.
		coll.gameObject.GetComponent<EnemyController> ().FallDown ();
		ChangeDirection ();
		GameObject bubbleBlast = Instantiate (bubbleBlastPrefab, transform.position, Quaternion.identity);
		bubbleBlast.transform.parent = transform;
		Singleton<Toolbox>.Instance.soundManager.PlayShieldBlastSound ();
	}

	private void PlayBounceSound() {
		_soundManager.PlayBounceSound ();
	}

	private void PlayChangeDirectionSound() {
		_charSoundCounter++;
		int randomIndex = Random.Range (0, 100);
		// A voice line needs both the counter at charPersonalSoundMaxCounter and a winning roll:
		// with factor 0.25, rolls 0–24 of 0–99 win, a 25% chance; otherwise the plain
		// direction-change sound plays.
		if (randomIndex < personalSoundFactor * 100f && _charSoundCounter >= charPersonalSoundMaxCounter) {
			_soundManager.PlayCharSound (Singleton<Toolbox>.Instance.statePersister.CurrentCharIndex);
			_charSoundCounter = 1;
		} else {
			_soundManager.PlayChangeDirSound ();
		}
	}

	private void PlayFootstepSound() {
		_soundManager.PlayFootstepSound ();
	}
}
