/*
 * Moves an enemy in a straight line with a named iTween tween and destroys it when it leaves the
 * rectangle spanned by the four spawn points. Leaving the bounds and falling after a shield hit
 * each report the lane to the GameManager through EnemyGone. After a fall, KillAfterFall destroys
 * the enemy.
 */
using UnityEngine;
using System.Collections;

public class EnemyController : MonoBehaviour {
	public Vector3 fromPoint;
	public Vector3 toPoint;
	public int lane;

	[Header("Spawn points")]
	public Transform upLeftSpawnPoint;
	public Transform downLeftSpawnPoint;
	public Transform upRightSpawnPoint;
	public Transform downRightSpawnPoint;

	[HideInInspector]
	public GameManager gm;
	const string kMoveActionName = "MoveTruck";
	private bool _leaving;

	private void Update() {
		// The bounds use the outermost spawn point on each side, so an enemy starting exactly at a
		// spawn point is still inside.
		if (transform.position.x > Mathf.Max (upRightSpawnPoint.position.x, downRightSpawnPoint.position.x) ||
			transform.position.x < Mathf.Min (upLeftSpawnPoint.position.x, downLeftSpawnPoint.position.x) ||
			transform.position.y > Mathf.Max (upRightSpawnPoint.position.y, upLeftSpawnPoint.position.y) ||
			transform.position.y < Mathf.Min (downLeftSpawnPoint.position.y, downRightSpawnPoint.position.y)) {
			Transform smoke = transform.Find("BigSmokeParticle");
			// A falling enemy detaches its smoke so that the particles are not destroyed along
			// with the enemy.
			if (_leaving && smoke != null)
				smoke.parent = null;
			NotifyEnemyGone ();
			Destroy (this.gameObject);
		}
	}

	public void FallDown() {
		_leaving = true;
		transform.Find ("BubblesPart").gameObject.SetActive (false);
		GetComponent<Collider2D> ().enabled = false;
		iTween.StopByName (this.gameObject, kMoveActionName);
		NotifyEnemyGone ();
		GetComponent<Animator> ().SetTrigger ("Fall");
	}

	public void KillAfterFall() {
		Destroy (this.gameObject);
	}

	public void MoveFromTo(Vector3 fromPoint, Vector3 toPoint, float moveTime, bool checkRotation = true) {
		// Enemies heading right (from.x below to.x) are turned 180° about y.
		if (checkRotation && fromPoint.x < toPoint.x)
			transform.Rotate (0f, -180f, 0f);
		this.fromPoint = fromPoint;
		this.toPoint = toPoint;
		transform.position = fromPoint;
		Hashtable ht = iTween.Hash("position", toPoint, "time", moveTime, "easetype", iTween.EaseType.linear, "name", kMoveActionName);
		iTween.MoveTo (this.gameObject, ht);
	}

	private void NotifyEnemyGone() {
		gm.EnemyGone (lane);
	}
}
