/*
 * Shows a string as a row of sprite child objects, one per non-space character, each glyph sprite
 * loaded from Resources and cached per character. Setting Text destroys the previous children and
 * rebuilds them: characters are laid left to right in local space, their running width is
 * totalled, and JustifyText then shifts them by that width according to xAlign. Start creates the
 * sprite cache and makes the first build, so Text must not be set before Start has run. A
 * character whose sprite can't be loaded still gets a child object, but its renderer has no
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;


public class BitmapText : MonoBehaviour
{

	[Header ("Options")]
	
	public string fontPath;
    public string fontPrefix;
	/// <summary>
	/// Gap added after each drawn glyph; the gap after the last glyph is taken off once the loop
	/// ends.
	/// </summary>
	public float spacing;
	/// <summary>
	/// Width added for each space character, which gets no object of its own.
	/// </summary>
	public float spaceSpacing = 0.1f;
	public string sortingLayer = "UI";
	public int orderInLayer;
    public float scale = 1.0f;

	public enum XAlignment { Left,Center,Right}

	public  XAlignment xAlign;

	[HideInInspector]
	public GameObject[] charObjects;

	private string _text = string.Empty;
	public string defaultText = string.Empty;

	private float _allWidth;
	private Vector3[] _charPositions;
	
	private Dictionary<string, Sprite> _charPics;
	
	/// <summary>
	/// Any assignment rebuilds every character object, even when the string is unchanged.
	/// </summary>
	public string Text
	{

		get { return _text;}
		set{ _text = value;
			UpdateText();
		}

	}

	void Awake()
	{
	}


	// Use this for initialization
	void Start ()
	{

		_charPics = new Dictionary<string, Sprite>();

		// Assigning through the property, not the field, is what makes the first build happen.
		Text = defaultText;

	}





	void UpdateText()
	{
		
		ClearText();

		CreateText();
	}

	void CreateText()
	{
		_allWidth = 0;
		// Both arrays match the string's length so that indices line up with character positions;
		// slots for spaces stay null.
		_charPositions = new Vector3[Text.Length];
		charObjects = new GameObject[Text.Length];

		for (int i = 0; i < Text.Length; i++)
		{

			bool isSpace = false;

			GameObject newCharObj = null;

			if (Text[i].ToString() == " ")
			{

				isSpace = true;
			}
			else
			{
				newCharObj = CreateOneCharFromSymbol(Text[i].ToString());
			}

			if (!isSpace && newCharObj != null)
			{

				newCharObj.transform.parent = transform;

				// World-space bounds, brought into this object's local space as the positions are.
				float charWidth = newCharObj.GetComponent<SpriteRenderer>().bounds.size.x / transform.lossyScale.x;

				// The glyph's centre sits half its width past the running width. With widths 0.5
				// and 0.3 and spacing 0.1, the first glyph is at 0.25, the running width becomes
				// 0.6, and the second glyph is at 0.75.
				newCharObj.transform.localPosition = new Vector3(_allWidth + charWidth/2, 0,0);

				_allWidth += charWidth;
				_allWidth += spacing;

				charObjects[i] = newCharObj;

				_charPositions[i] = newCharObj.transform.localPosition;
			}
			else
			{
				_allWidth += spaceSpacing;
			}
		}


		// In that example the loop ends at 0.9, and taking off the trailing spacing gives 0.8. An
		// empty string would give minus the spacing, which the clamp turns into 0.
		_allWidth -= spacing;
		if (_allWidth < 0) _allWidth = 0;

		JustifyText();
	}


	void ClearText()
	{
		// Null only before the first build.
		if (charObjects == null) return;

		foreach (GameObject charObject in charObjects)
		{

			// Destroy takes effect at the end of the frame, so old and new glyphs both exist until
			// then.
			Destroy(charObject);
		}
	}

	GameObject CreateOneCharFromSymbol(string symb)
	{

		GameObject charObj = new GameObject("Char");

		SpriteRenderer spRend = charObj.AddComponent<SpriteRenderer>();
		
		Sprite spr = SpriteForSymbol(symb);

		if (spr!=null)
		{
			spRend.sprite = spr;
			spRend.sortingLayerName = sortingLayer;
			spRend.sortingOrder = orderInLayer;
		}

		// The object has no parent yet, so this is its world scale; assigning the parent later
		// keeps that world scale.
		charObj.transform.localScale = new Vector3(scale,scale,1.0f);

		return charObj;
	}


	Sprite SpriteForSymbol(string symb)
	{
		
		if (_charPics.ContainsKey(symb))
		{
			return _charPics[symb];
		}

		// A failed load caches nothing, so a missing glyph is looked up in Resources again on
		// every rebuild.
		if (LoadSymbol(symb)) return _charPics[symb];

		return null;
	}


	void JustifyText()
	{
		for (int i = 0; i < charObjects.Length; i++)
		{
			if (charObjects[i] == null) continue;

			if (xAlign == XAlignment.Left)
			{
				charObjects[i].transform.localPosition = _charPositions[i];
			}
			else if (xAlign == XAlignment.Right)
			{
			
				// Right alignment shifts every glyph left by the whole width, so the text ends at
				// the local origin; Center shifts by half. With width 0.8, a glyph at 0.25 moves
				// to -0.15 when centred.
				charObjects[i].transform.localPosition = new Vector3(_charPositions[i].x - _allWidth, _charPositions[i].y, _charPositions[i].z);
				
			}else if (xAlign == XAlignment.Center)
			{
				charObjects[i].transform.localPosition = new Vector3(_charPositions[i].x - _allWidth/2, _charPositions[i].y, _charPositions[i].z);
			}
		}

	}

	bool LoadSymbol(string symb)
	{

		// Plain concatenation: path "Fonts/", prefix "f_" and symbol "7" give "Fonts/f_7".
		string spriteName = fontPath + fontPrefix + symb;

		Sprite symbSprite = Resources.Load<Sprite>(spriteName);

		if (symbSprite!=null)
		{
			_charPics[symb] = symbSprite;

			return true;
		}


		return false;
	}

}
