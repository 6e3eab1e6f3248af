using UnityEngine;

/// <summary>
/// Scrolls the sprite's texture horizontally by one texture width per second; the texture must wrap
/// for the scroll to repeat.
/// </summary>
public class WaterMover : MonoBehaviour
{
    private SpriteRenderer _spr;
    private Material _material;

    // Use this for initialization
    void Start ()
    {
        _spr = GetComponent<SpriteRenderer>();
        // Reading .material gives this renderer its own material instance, so other sprites
        // sharing the material do not scroll with it.
        _material = _spr.material;
    }
	
	// Update is called once per frame
	void Update ()
    {
        Vector2 offset = Vector2.right * Time.deltaTime;
        _material.mainTextureOffset += offset;
    }
}
