/*
 * Sizes the orthographic camera once at Start so that its view matches the width of a reference
 * sprite, then limits the size so the view is no taller than the sprite.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class CameraResizer : MonoBehaviour {

	public SpriteRenderer refSizeSprite;	
	
	private Camera _camera;	
	
	
	// Use this for initialization
	void Awake()
	{
		_camera = GetComponent<Camera>();


	}
    void Start ()
    {


		if (refSizeSprite != null && refSizeSprite.sprite != null)
		{

			float width = refSizeSprite.bounds.size.x;
			float height = refSizeSprite.bounds.size.y;

			// Orthographic size is half the view height, and view width is 2 × size × aspect.
			// Width 10 and aspect 0.5 give size 10, a view 20 tall; with a sprite 12 tall, the
			// next step lowers the size to 6.
			_camera.orthographicSize = width / _camera.aspect / 2f;
			
			if (_camera.orthographicSize > height / 2f)
			{
				_camera.orthographicSize = height / 2f;
				
			}
			
		}
	}
}
