using UnityEngine;

/// <summary>
/// Fades the camera background from its current colour to a target colour over a duration, advanced
/// in Update.
/// </summary>
public class CameraColorTo : MonoBehaviour
{
    
    private Color _startColor;
    private Color _destColor;
    private float _duration;

    private bool _changingColor;
    private float _timePassed;

    private Camera _camera;


    void Start()
    {
        _camera = GetComponent<Camera>();
    }

    void Update()
    {
        if (_changingColor)
        {
            _timePassed += Time.deltaTime;
            
            if (_timePassed < _duration)
            {
                // For example, 0.25 s into a 1 s fade blends a quarter of the way.
                _camera.backgroundColor = Color.Lerp(_startColor, _destColor, _timePassed/_duration);
            }
            else
            {
                _camera.backgroundColor = _destColor;
                _changingColor = false;
            }


        }
    }


    /// <summary>
    /// Does nothing until Start has cached the camera. A zero duration sets the colour at once and
    /// stops a running fade, and a new call restarts from whatever colour is showing.
    /// </summary>
    public void ChangeCameraColorTo(Color c, float duration)
    {
        if (_camera == null) return;
        
        if (duration == 0)
        {
           GetComponent<Camera>().backgroundColor = c;       
           _changingColor = false;
           return;
        }
        
        _startColor = _camera.backgroundColor;
        _destColor = c;

        _duration = duration;
        _timePassed = 0.0f;

        _changingColor = true;
        
    }

}
