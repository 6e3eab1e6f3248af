using UnityEngine;

/// <summary>
/// Removes its object a fixed time after it starts, for one-shot effects.
/// </summary>
public class DestroyOverTime : MonoBehaviour {

	public float time = 1.0f; // destroy time


	

	// Use this for initialization
	void Start () 
	{

		// The timer starts in Start, so the object lives time seconds from its first frame.
		Invoke("Dest", time);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Dest()
	{

		Destroy(gameObject);
	}
}
