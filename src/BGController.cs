/*
 * Recolors the scene by fading the camera background to a random water color while tinting the
 * tiled sprite with the matching wave color.
 */
using UnityEngine;

public class BGController : MonoBehaviour {

	public SpriteRenderer tiledSprite;
	public CameraColorTo cameraColorToController;
	public float timeToChange = 1f;

	public void ChangeColor(bool instant = false) {
		// The same index picks from both arrays, so waveColors must be at least as long as
		// waterColors.
		int colorIndex = Random.Range (0, Singleton<Toolbox>.Instance.statePersister.waterColors.Length);
		float time;
		if (instant)
			time = 0f;
		else
			time = timeToChange;
		cameraColorToController.ChangeCameraColorTo (Singleton<Toolbox>.Instance.statePersister.waterColors [colorIndex], time);
		tiledSprite.color = Singleton<Toolbox>.Instance.statePersister.waveColors [colorIndex];
	}
}
