/*
 * Shifts a set of UI objects by a fixed offset while a button is pressed and puts them back at the
 * anchored positions recorded in Awake. A pressed flag lets pointer exit put the objects back and
 * pointer re-entry shift them again while the press is still held.
 */
using UnityEngine;

public class ButtonObjectsMover : MonoBehaviour {

	public GameObject[] objectsToMove;
	public Vector2      offset;
	
	private Vector2[] _defPoses;

	private bool _pressed;
	
	// Use this for initialization

	void Awake () 
	{
		FixDefPoses();
	}

	void Start ()
	{
	}

	void FixDefPoses()
	{

		_defPoses = new Vector2[objectsToMove.Length];
		
		for (int i = 0; i < objectsToMove.Length; i++)
		{
			// Every entry must be non-null and have a RectTransform here, although the later loops
			// skip null entries.
			_defPoses[i] = objectsToMove[i].GetComponent<RectTransform>().anchoredPosition;
		}
	}
	

	public void OnButtonDown()
	{
		_pressed = true;
		PressObjects();
	}
	
	public void OnButtonUp()
	{
		_pressed = false;

		ReleaseObjects();
	}
	

	public void OnPointerEnter()
	{

		if (_pressed)
		{
			PressObjects();
		}
	}
	
	public void OnPointerExit()
	{
		if (_pressed)
		{
			ReleaseObjects();
		}
	}


	void PressObjects()
	{
		for (int i = 0; i < objectsToMove.Length; i++)
		{

			if (objectsToMove[i] != null)
				objectsToMove[i].GetComponent<RectTransform>().anchoredPosition = objectsToMove[i].GetComponent<RectTransform>().anchoredPosition + offset;
		}	
	}
	
	void ReleaseObjects()
	{
		for (int i = 0; i < objectsToMove.Length; i++)
		{

			if (objectsToMove[i] != null)
				objectsToMove[i].GetComponent<RectTransform>().anchoredPosition = _defPoses[i];
		}	

	}

}
