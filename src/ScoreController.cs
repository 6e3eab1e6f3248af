/*
 * Shows an integer score as bitmap text and pulses the object when the score rises. Setting Score
 * rewrites the text through UpdateScore. When scaleWhileInc is set, an increase also starts an
 * iTween scale-up to scaleAmount times the scale captured in Start, and its oncomplete calls
 * ScaleDown to return. Appear and Disappear hand off to ObjectAppear.
 */
using UnityEngine;

[RequireComponent(typeof(BitmapText))]
[RequireComponent(typeof(ObjectAppear))]
public class ScoreController : MonoBehaviour
{
	private const string kScaleActionName = "ScaleUp";

	public bool scaleWhileInc = true;
	public float scaleTime = 0.06f;
	public float scaleAmount = 1.1f;

	private ObjectAppear _objAppScript;
	private BitmapText _bitmapTextScript;
	private int _score;
	private Vector3 _defScale;

	public int Score
	{
		get
		{
			return _score;
		}
		set
		{
			int lastScore = _score;
			_score = value;
			// An equal or lower value only refreshes the text; a higher one also pulses.
			if (lastScore >= _score)
			{
				UpdateScore(false);
			}
			else if (lastScore < _score)
			{
				UpdateScore(scaleWhileInc);
			}
		}
	}

	void Awake()
	{
		_objAppScript = GetComponent<ObjectAppear>();
		_bitmapTextScript = GetComponent<BitmapText>();
	}

	void Start()
	{
		// The baseline for both tweens; it is read once, so later outside changes to the scale are
		// not picked up.
		_defScale = transform.localScale;
	}

	public void Appear()
	{
		_objAppScript.AnimateAppearNow();
	}

	public void Disappear()
	{
		_objAppScript.AnimateDisappearNow();
	}

	public void ResetScore()
	{
		// Goes through the setter so the text refreshes; because the value does not rise, a reset
		// never pulses.
		Score = 0;
	}

	private void UpdateScore(bool withScale = false)
	{
		_bitmapTextScript.Text = _score.ToString();
		if (withScale)
		{
			ScaleUp();
		}
	}

	private void ScaleUp()
	{
		// The named stop lets rapid increments restart the pulse instead of overlapping tweens;
		// only x and y are animated.
		iTween.StopByName(gameObject, kScaleActionName);
		iTween.ScaleTo(gameObject, iTween.Hash(
			"name", kScaleActionName,
			"x", _defScale.x * scaleAmount,
			"y", _defScale.y * scaleAmount,
			"time", scaleTime,
			"oncomplete", "ScaleDown"));
	}

	private void ScaleDown()
	{
		// The shrink takes a fixed 0.1 s, no matter what scaleTime is.
		float scaleDownTime = 0.1f;
		iTween.StopByName(gameObject, kScaleActionName);
		iTween.ScaleTo(gameObject, iTween.Hash(
			"name", kScaleActionName,
			"x", _defScale.x,
			"y", _defScale.y,
			"time", scaleDownTime));
	}
}
