/*
 * Drives a horizontal character picker built on a ScrollRect: it sizes the content so each
 * character can sit in the center, maps the normalized scroll position to a character index, and
 * snaps to that character once a fling slows. Character data and the starting index come from the
 * Toolbox's statePersister. OnValueChanged crosses into a new slot by updating currentCharIndex,
 * playing a sound, raising OnScrollCharChanged, swapping the big picture and hiding the selected
 * small icon, then rescales the icons by their distance from screen center. After OnDragEnd,
 * Update waits for the speed to drop and tweens to the exact slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScrollController : MonoBehaviour
{
	/// <summary>
	/// Raised with the new index only when the scroll position crosses into a different slot.
	/// </summary>
	public event Action<int> OnScrollCharChanged;

	public CanvasScaler cs;
	public HorizontalLayoutGroup contentNodeLayout;
	public RectTransform contentNodeTransform;
	[Space]
	public Image bigCharPicImage;
	public Animator bigCharPicAnim;
	public Material bwMaterial;

	public float charWidth = 48; // char width in pixels
	public float minVelocityToStop = 20;
	public string charObjectsContainerName = "CharContainer";
	public float timeToJustify = 1; // seconds

	[Header("Chars auto scale")]
	public float maxScale = 1.5f;
	public float minScale = 0.5f;
	public float normScreenWToScaleChar = 0.4f; // on which width we want scale to become maxScale

	[HideInInspector]
	public int currentCharIndex;

	private int _numberOfChars;
	private float _referenceWidth;
	private float _spacing;
	private float _contentNodeReqWidth;
	/// <summary>
	/// Set by OnDragEnd, and cleared by drag start, drag init and the moment snapping begins.
	/// </summary>
	private bool _needToCheckVelocity;
	private ScrollRect _scrollRect;
	
	// for auto scale chars
	private Transform[] _charObjects;
	private float _screenWidth;

	private void Awake()
	{
		_scrollRect = GetComponent<ScrollRect>();
		_numberOfChars = Singleton<Toolbox>.Instance.statePersister.chars.Length;
		_referenceWidth = cs.GetComponent<RectTransform>().sizeDelta.x;
		_spacing = contentNodeLayout.spacing;
		currentCharIndex = Singleton<Toolbox>.Instance.statePersister.CurrentCharIndex;
		_screenWidth = Screen.width;
		CalcReqWidthAndChange();
		FillCharObjects();
	}
	
	private void Start()
	{
		MoveToCharNumber(currentCharIndex, true);
		UpdateBigCharPicture(currentCharIndex);
		UpdateCharSizes();
		UpdateCharColors();
	}

	private void Update()
	{
		if (_needToCheckVelocity)
		{
			// Checked every frame; once horizontal speed is at or below the threshold, inertia
			// stops and the snap tween starts.
			if (Mathf.Abs(_scrollRect.velocity.x) <= minVelocityToStop)
			{
				_scrollRect.StopMovement();
				_needToCheckVelocity = false;
				Justify();
			}
		}
	}

	private void CalcReqWidthAndChange()
	{
		// Padding on each side is half the reference width minus half a character, so the first
		// and last characters can reach the center. Example: width 720, char 48, spacing 10, 5
		// chars gives padding 336 and total width 336 + 240 + 40 + 336 = 952.
		float allCharsOutWidth = _referenceWidth / 2 - charWidth / 2;
		_contentNodeReqWidth = allCharsOutWidth + charWidth * _numberOfChars + _spacing * (_numberOfChars - 1) + allCharsOutWidth;
		// The cast to int drops the fraction of the padding.
		contentNodeLayout.padding.left = (int)allCharsOutWidth;
		contentNodeLayout.padding.right = (int)allCharsOutWidth;
        contentNodeTransform.sizeDelta = new Vector2(_contentNodeReqWidth, contentNodeTransform.sizeDelta.y);
	}

	public void OnValueChanged(Vector2 v)
	{
		int newCharIndex = GetCharIndexFromPos(v);
		// Icon sizes update on every scroll change, even within the same slot.
		if (newCharIndex != currentCharIndex)
		{
			currentCharIndex = newCharIndex;
			PlaySliderSound();
			NotifyOfCharChange(newCharIndex);
			ReturnColorsToOtherChars(newCharIndex);
			UpdateBigCharPicture(newCharIndex);
		}

		UpdateCharSizes();
	}

	public void OnDragStart()
	{
		_needToCheckVelocity = false;
	}

	public void OnDragEnd()
	{
		_needToCheckVelocity = true;
	}

	public void OnDragInit()
	{
		_needToCheckVelocity = false;
		// Halts the running snap tween so it does not pull against the new drag.
		iTween.Stop(gameObject);
	}

	public void MoveToCharNumber(int charIndex, bool quick = true)
	{
		// Characters are spaced 1/(n-1) apart in normalized position, which assumes at least two
		// characters; with 5 chars, index 3 sits at 0.75.
		float addPart = 1f / (_numberOfChars - 1); // normalized pos of 1 char
		float newNormalizedPos = charIndex * addPart;

		// if we call in first frame need init
		if (_scrollRect == null)
			_scrollRect = GetComponent<ScrollRect>();

		if (quick)
		{
			_scrollRect.horizontalNormalizedPosition = newNormalizedPos;
		}
		else
		{	
			// ValueTo calls SlowJustify every frame with the eased value for timeToJustify
			// seconds.
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "Justify",
				"from", _scrollRect.horizontalNormalizedPosition,
				"to", newNormalizedPos,
				"time", timeToJustify,
				"onupdatetarget", gameObject,
				"onupdate", "SlowJustify",
				"easetype", iTween.EaseType.easeOutCubic));
		}
	}

	public void UpdateCharColors()
	{
		for (int i = 0; i < _charObjects.Length; i++)
		{
			// Characters that are not unlocked get bwMaterial; a null material restores Image's
			// default.
			if (Singleton<Toolbox>.Instance.statePersister.AllCharsUnlocked || Singleton<Toolbox>.Instance.statePersister.IfCharOpened(Singleton<Toolbox>.Instance.statePersister.chars[i].name))
			{
				_charObjects[i].GetComponent<Image>().material = null;
			}
			else
			{
				_charObjects[i].GetComponent<Image>().material = bwMaterial;
			}
		}

		// The big picture gets the same check, applied to currentCharIndex.
		if (Singleton<Toolbox>.Instance.statePersister.IfCharOpened(Singleton<Toolbox>.Instance.statePersister.chars[currentCharIndex].name) ||
		    Singleton<Toolbox>.Instance.statePersister.AllCharsUnlocked)
		{
			bigCharPicImage.material = null;
		}
		else
		{
			bigCharPicImage.material = bwMaterial;
		}
	}

	public void PlayCurrentCharSound()
	{
		Singleton<Toolbox>.Instance.soundManager.PlayCharSound(currentCharIndex);
	}

	private void ReturnColorsToOtherChars(int charIndex)
	{
		for (int i = 0; i < _numberOfChars; i++)
		{
			// Sets alpha back to 1 on every icon except the selected one, which
			// UpdateBigCharPicture has made transparent.
			if (bigCharPicImage != null && charIndex != i) // can be called before initializate
			{
				Color c = _charObjects[i].GetComponent<Image>().color;
				c.a = 1;
				_charObjects[i].GetComponent<Image>().color = c;
			}
		}
	}

	private int GetCharIndexFromCurrentPos()
	{
		return GetCharIndexFromPos(_scrollRect.normalizedPosition);
	}

	private int GetCharIndexFromPos(Vector2 pos)
	{
		float addPart = 1f / (_numberOfChars - 1); // normalized pos of 1 char
		// Rounds to the nearest slot, with boundaries halfway between slots. Example with 5 chars
		// (addPart 0.25): x = 0.4 gives (0.4 - 0.125) / 0.25 = 1.1, truncated to 1, so the result
		// is 2; any x above 0.875 gives 4.
		if (pos.x <= addPart / 2)
		{
			return 0;
		}
		else if (pos.x > 1 - addPart / 2)
		{
			return _numberOfChars - 1;
		}

		int index = (int)((pos.x - addPart / 2) / addPart);
		return index + 1;
	}

	private void NotifyOfCharChange(int charIndex)
	{
		if (OnScrollCharChanged != null)
			OnScrollCharChanged(charIndex);
	}

	// x normalized position
	private void SlowJustify(float x)
	{
		_scrollRect.horizontalNormalizedPosition = x;
	}

	private void Justify()
	{
		MoveToCharNumber(currentCharIndex, false);
	}

	private void UpdateBigCharPicture(int index)
	{
		if (bigCharPicImage != null && bigCharPicAnim != null) // can be called before initializate
		{
			bigCharPicImage.sprite = Singleton<Toolbox>.Instance.statePersister.chars[index].bigSprite;
			
			if (Singleton<Toolbox>.Instance.statePersister.IfCharOpened(Singleton<Toolbox>.Instance.statePersister.chars[index].name) ||
			    Singleton<Toolbox>.Instance.statePersister.AllCharsUnlocked)
			{
				bigCharPicImage.material = null;
			}
			else
			{
				bigCharPicImage.material = bwMaterial;
			}
			
			bigCharPicAnim.SetTrigger("Grow");
			
			// Makes the selected small icon fully transparent while the big picture shows that
			// character.
			Color c = _charObjects[currentCharIndex].GetComponent<Image>().color;
			c.a = 0;
			_charObjects[currentCharIndex].GetComponent<Image>().color = c;
		}
	}

	private void PlaySliderSound()
	{
		Singleton<Toolbox>.Instance.soundManager.PlaySliderSound();
	}

	private void FillCharObjects()
	{
		_charObjects = new Transform[_numberOfChars];

		for (int i = 0; i < _numberOfChars; i++)
		{
			// Children are looked up by the container name plus the index, such as
			// "CharContainer0"; a missing child leaves a null entry.
			Transform charContainerObj = contentNodeTransform.Find(charObjectsContainerName + i);
			if (charContainerObj != null)
			{
				_charObjects[i] = charContainerObj;
			}
		}
	}

	private void UpdateCharSizes()
	{
		// Compares each icon's position with the screen center in pixels, using the width captured
		// in Awake. Scale falls linearly from maxScale at the center to minScale at
		// distanceForMaxScale. Example: a 1000 px screen with 0.4 gives 200 px, so an icon 100 px
		// away gets 0.5 * 1.0 + 0.5 = 1.0.
		float screenCenterX = _screenWidth / 2;
		float distanceForMaxScale = _screenWidth * normScreenWToScaleChar / 2;

		for (int i = 0; i < _charObjects.Length; i++)
		{
			Vector3 charPos = _charObjects[i].position;
			float distance = Vector3.Distance(charPos, new Vector3(screenCenterX, charPos.y));
			if (distance < distanceForMaxScale)
			{
				float scale = (distanceForMaxScale - distance) / distanceForMaxScale * (maxScale - minScale) + minScale;
				_charObjects[i].localScale = new Vector3(scale, scale, _charObjects[i].localScale.z);
			}
			else
			{
				_charObjects[i].localScale = new Vector3(minScale, minScale, _charObjects[i].localScale.z);
			}
		}
	}
}
