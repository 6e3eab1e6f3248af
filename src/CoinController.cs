/*
 * Shows, hides and collects a coin through animator triggers, and reports a catch by the player or
 * a replay player through OnCoinCatched with the catcher's tag.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
public class CoinController : MonoBehaviour {

	public bool doubleCoin;

	private Animator _anim;
	/// <summary>
	/// Only a shown coin can be caught; Hide and Catched clear this so that a second touch is
	/// ignored.
	/// </summary>
	private bool _activeAndVisible;
	public event System.Action<CoinController, string> OnCoinCatched;

	private void Awake() {
		_anim = GetComponent<Animator>();
	}

	public void Show() {
		// Stale down and catch triggers are cleared first so they cannot fire after the up
		// trigger.
		_anim.ResetTrigger(Constants.kCoinDownAction);
		_anim.ResetTrigger(Constants.kCoinCatchedAction);
		_anim.SetBool(Constants.kCoinDoubleAction, doubleCoin);
		_anim.SetTrigger(Constants.kCoinUpAction);
		_activeAndVisible = true;
	}

	public void Hide() {
		_anim.SetTrigger(Constants.kCoinDownAction);
		_activeAndVisible = false;
	}

	public void Catched() {
		_anim.SetTrigger(Constants.kCoinCatchedAction);
		_activeAndVisible = false;
		Singleton<Toolbox>.Instance.soundManager.PlayCoinSound ();
	}

	private void OnTriggerEnter2D(Collider2D coll) {
		if (_activeAndVisible)
			if (coll.CompareTag("Player") || coll.CompareTag("ReplayPlayer")) {
				Catched ();
				if (OnCoinCatched != null)
					OnCoinCatched (this, coll.tag);
			}
	}
}
