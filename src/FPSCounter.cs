/*
 * Keeps a smoothed frame time and draws it, with the matching frame rate, as a label at the top
 * left; the object survives scene loads.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {

	private float deltaTime = 0.0f;

	void Awake()
	{
		
		DontDestroyOnLoad(transform.gameObject);	
		
	}
	
	void Update () {
		// Exponential moving average weighting each new frame at 10%: an average of 0.016 s and a
		// 0.026 s frame give 0.017 s.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void OnGUI() {
		int w = Screen.width, h = Screen.height;
		GUIStyle style = new GUIStyle();
		
		// Label height and font size are 2% of screen height in integer division: 1080 gives 21.
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}
}
