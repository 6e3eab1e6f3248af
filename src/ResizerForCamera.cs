/*
 * Scales a sprite so it fills the main orthographic camera's view in the chosen mode, optionally
 * on Start. Resize compares the sprite's bounds with the view size, whose height is 2 *
 * orthographicSize and whose width is that times the aspect, and writes localScale. The z scale is
 * never changed.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ResizerForCamera : MonoBehaviour
{
    public enum ResizeType
	{
		OnlyX,
		OnlyY,
		BothXY,
		SaveAspect
	}

    public ResizeType resizeType;
    /// <summary>
    /// Multiplies every computed scale; 1.1 makes the sprite 10% larger than the view on the scaled
    /// axes.
    /// </summary>
    public float resizeFactor = 1.1f;
    public bool resizeOnStart = true;

    private SpriteRenderer _spr;

    private void Awake()
    {
		_spr = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        if (resizeOnStart)
            Resize();
    }

    /// Resize sprite-plane to the camera available space
    public void Resize()
    {
        // Sprite bounds are in unscaled sprite units, so view size divided by sprite size is the
        // localScale that makes the sprite match the view.
        Vector2 spriteSize = _spr.sprite.bounds.size;
        Vector2 screenSize = new Vector2(Camera.main.aspect * (Camera.main.orthographicSize * 2), Camera.main.orthographicSize * 2);

        // this scale needed to ressize the sprite plane
        if (resizeType == ResizeType.SaveAspect) 
        {
            float scale = 1f;
            // Picks the larger of the two ratios so a uniform scale covers the whole view and
            // overflows on the other axis. Example: a 10x5.6 view and a 5x5 sprite give ratios 2
            // and 1.12, so scale = 2 * 1.1 = 2.2.
            if (screenSize.y / spriteSize.y > screenSize.x / spriteSize.x)
                scale = (screenSize.y / spriteSize.y) * resizeFactor;
            else
                scale = (screenSize.x / spriteSize.x) * resizeFactor;
            transform.localScale = new Vector3(scale, scale, transform.localScale.z);
        }
        else if (resizeType == ResizeType.BothXY)
        {
            // Scales each axis on its own, so the sprite's aspect ratio is not kept.
            float scaleX = (screenSize.x / spriteSize.x) * resizeFactor;
            float scaleY = (screenSize.y / spriteSize.y) * resizeFactor;
            transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
        }
		else if (resizeType == ResizeType.OnlyX)
		{
			float scaleX = (screenSize.x / spriteSize.x) * resizeFactor;
			transform.localScale = new Vector3(scaleX, transform.localScale.y, transform.localScale.z);
		}
		else if (resizeType == ResizeType.OnlyY)
		{
			float scaleY = (screenSize.y / spriteSize.y) * resizeFactor;
			transform.localScale = new Vector3(transform.localScale.x, scaleY, transform.localScale.z);
		}
    }
}
