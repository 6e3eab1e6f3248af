/*
 * Shows or hides a gate through the animator's Visible flag and, when the player enters it, plays
 * an up or down touch animation chosen by gatesSide.
 */
using UnityEngine;

public class GatesController : MonoBehaviour {

	public GatesSide gatesSide;

	private Animator _anim;

	public enum GatesSide {
		Up,
		Down
	}

	private void Awake() {
		_anim = GetComponent<Animator>();
	}

	// Use this for initialization
	void Start () {
		
	}

	public void Disappear() {
		_anim.SetBool("Visible", false);
	}

	public void Appear() {
		_anim.SetBool("Visible", true);
	}

	private void OnTriggerEnter2D(Collider2D coll) {
		if (coll.CompareTag ("Player")) {
			if (gatesSide == GatesSide.Up)
				_anim.SetTrigger (Constants.kGatesTouchUpAction);
			else if (gatesSide == GatesSide.Down)
				_anim.SetTrigger (Constants.kGatesTouchDownAction);
		}
	}
}
