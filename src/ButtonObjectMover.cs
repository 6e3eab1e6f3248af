/*
 * Moves a UI object while a button is held by changing its RectTransform pivot, then restores the
 * pivot recorded at Awake when the button is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonObjectMover : MonoBehaviour {

	public GameObject objectToMove;
	public Vector2 pressedObjectPivot;

	private Vector2 _defPivot;

	private RectTransform _trans;

	// Use this for initialization

	void Awake()
	{
		// objectToMove is dereferenced here, so it must be assigned before Awake runs.
		_trans = objectToMove.GetComponent<RectTransform>();
		_defPivot = _trans.pivot;
	}

	void Start ()
	{
	}
	
	public  void OnButtonDown()
	{
		if (objectToMove != null)
			_trans.pivot = pressedObjectPivot;
	}

	public void OnButtonUp()
	{
		if (objectToMove != null)
			_trans.pivot = _defPivot;
	}
	
}
