using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
public class CoinController : MonoBehaviour {

	public bool doubleCoin;

	private Animator _anim;
	private bool _activeAndVisible;
	public event System.Action<CoinController, string> OnCoinCatched;

	private void Awake() {
		_anim = GetComponent<Animator>();
	}

	public void Show() {
		_anim.ResetTrigger("Down");
		_anim.ResetTrigger("Catch");
		// Earlier Down/Catch triggers are cleared so a stale one cannot fire after Up.
		_anim.SetBool("Double", doubleCoin);
		_anim.SetTrigger("Up");
		_activeAndVisible = true;
	}

	public void Hide() {
		_anim.SetTrigger("Down");
		_activeAndVisible = false;
	}

	public void Catched() {
		_anim.SetTrigger("Catch");
		_activeAndVisible = false;
		Singleton<Toolbox>.Instance.soundManager.PlayCoinSound ();
	}

	private void OnTriggerEnter2D(Collider2D coll) {
		// The flag stops a coin from being caught twice or while hidden.
		if (_activeAndVisible)
			if (coll.CompareTag("Player") || coll.CompareTag("ReplayPlayer")) {
				Catched ();
				if (OnCoinCatched != null)
					OnCoinCatched (this, coll.tag);
			}
	}
}
