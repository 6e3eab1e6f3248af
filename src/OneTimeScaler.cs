/*
 * Plays one pulse on a UI element: it grows to scaleMultiplier times the scale captured in Awake,
 * then the oncomplete callback shrinks it back. Each half takes scaleTime / 2; with the defaults
 * that is 0.15 s up to 1.1x and 0.15 s back.
 */
using UnityEngine;

public class OneTimeScaler : MonoBehaviour
{
	private const string kScaleActionName = "ScaleAction";

	public float scaleTime = 0.3f;
	public float scaleMultiplier = 1.1f;

	private Vector3 _defScale;

	void Awake()
	{
		_defScale = GetComponent<RectTransform>().localScale;
	}
	public void ScaleUpNow()
	{
		// Stopping the named tween first lets repeated calls restart the pulse instead of
		// stacking, and the target stays fixed because it comes from _defScale.
		iTween.StopByName(gameObject, kScaleActionName);

		iTween.ScaleTo(gameObject, iTween.Hash(
			"time", scaleTime / 2,
			"name", kScaleActionName,
			"scale", new Vector3(_defScale.x * scaleMultiplier, _defScale.y * scaleMultiplier, _defScale.z * scaleMultiplier),
			"oncomplete", "ScaleDownNow",
			"oncompletetarget", gameObject));
	}

	private void ScaleDownNow()
	{
		iTween.ScaleTo(gameObject, iTween.Hash(
			"time", scaleTime / 2,
			"name", kScaleActionName,
			"scale", _defScale));
	}
}
