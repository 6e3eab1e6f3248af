/*
 * Slides an object with iTween from its starting position to a viewport-relative spot chosen for
 * landscape or portrait, and back again. On arrival an optional inner sprite bounces, and then the
 * listed scripts are enabled. StopAnimatingNow snaps to the target and runs the same completion.
 * The start position is captured in Awake, so disappearing returns there.
 */
using UnityEngine;
using System.Collections;

public class ObjectAppear : MonoBehaviour {

	[Header("Position options")]
	public Camera cameraToPos;
	public Vector2 normPosInLanscape;
	public Vector2 normPosInPortrait;
	public bool lockX, lockY;
	public bool easeBackOut;
	public bool jumpXBeforeY;
	public bool jumpYBeforeX;

	[Header("Inner sprite moving")]
	public GameObject innerSprite;
	public bool easeBackOutInnerSpr;

	[Header("Other scripts enable")]
	public MonoBehaviour[] whatToEnable;

	private Camera _camera;
	private Vector3 _newPos;
	private Vector3 _defPos;
	public float timeToMove = .5f;

	private void Awake() {
		if (cameraToPos == null)
			_camera = Camera.main;
		else
			_camera = cameraToPos;
		_defPos = transform.position;
	}

	public void AnimateAppearNow() {
		// Stopping running tweens first keeps an appear and a disappear from driving the position
		// at the same time.
		iTween.Stop (gameObject);
		Vector3 nPos = CalculateNewPos ();
		PerformJumpIfNeeded (nPos);
		Hashtable ht = new Hashtable ();
		ht.Add ("position", nPos);
		// With easeBackOutInnerSpr set, the main move is linear and the overshoot comes from the
		// inner sprite bounce instead; with neither flag, iTween's default ease applies.
		if (easeBackOut && !easeBackOutInnerSpr)
			ht.Add ("easetype", "easeOutBack");
		if (easeBackOutInnerSpr)
			ht.Add ("easetype", "linear");
		ht.Add ("time", timeToMove);
		ht.Add ("oncomplete", "OnAnimationgComplete");
		iTween.MoveTo (gameObject, ht);
	}

	public void AnimateDisappearNow() {
		iTween.Stop (gameObject);
		Vector3 endPos = _defPos;
		// Keeping the current x (or y) makes the return a single-axis move, mirroring the jump
		// done on appear.
		if (jumpXBeforeY) endPos.x = transform.position.x;
		if (jumpYBeforeX) endPos.y = transform.position.y;

		Hashtable ht = new Hashtable ();
		ht.Add ("position", endPos);
		ht.Add ("time", timeToMove);
		iTween.MoveTo (gameObject, ht);
	}

	public void StopAnimatingNow() {
		iTween.Stop (gameObject);
		// _newPos is set only by CalculateNewPos, so this needs AnimateAppearNow to have run
		// first.
		transform.position = _newPos;
		OnAnimationgComplete ();
	}

	private void OnAnimationgComplete() {
		if (easeBackOutInnerSpr && innerSprite != null) {
			float bounceTime = .1f;
			float bounceHeight = .2f;
			iTween.MoveBy (innerSprite, iTween.Hash ("y", bounceHeight, "time", bounceTime, "easetype", "easeOutQuad"));
			// The second move is delayed by bounceTime so it starts after the first: 0.2 up over
			// 0.1s, then 0.2 down, ending where it began.
			iTween.MoveBy (innerSprite, iTween.Hash ("y", -bounceHeight, "time", bounceTime, "easetype", "easeInQuad", "delay", bounceTime, "oncomplete", "DisableAnimatingFlag", "oncompletetarget", gameObject));
		} else
			DisableAnimatingFlag ();
	}

	private void DisableAnimatingFlag() {
		EnableScripts ();
	}

	private Vector3 CalculateNewPos() {
		Vector2 viewSize = new Vector2 (_camera.orthographicSize * 2f * _camera.aspect, _camera.orthographicSize * 2f);
		// Orientation comes from the camera's world view size: orthographic size 5 with aspect
		// 1.78 gives 17.8 by 10, which counts as landscape.
		if (viewSize.x > viewSize.y)
			_newPos = _camera.ViewportToWorldPoint(new Vector3(normPosInLanscape.x, normPosInLanscape.y, 0f));
		else
			_newPos = _camera.ViewportToWorldPoint(new Vector3(normPosInPortrait.x, normPosInPortrait.y, 0f));
		_newPos.z = transform.position.z;
		if (lockX) _newPos.x = transform.position.x;
		if (lockY) _newPos.y = transform.position.y;
		return _newPos;
	}

	private void PerformJumpIfNeeded(Vector3 newPos) {
		if (jumpXBeforeY)
			transform.position = new Vector3 (newPos.x, transform.position.y, transform.position.z);
		if (jumpYBeforeX)
			transform.position = new Vector3 (transform.position.x, newPos.y, transform.position.z);
	}

	private void EnableScripts() {
		foreach (var script in whatToEnable)
			script.enabled = true;
	}
}
