using UnityEngine;

public class RotateInfinit : MonoBehaviour
{
	public float degreesSecond = 360;

	[Header("Constant")]
	public bool rotateConterClockwize;
	[Header("Variable")]
	public bool changeDirectionOverTime;
	public bool useSinus = true;
	public float period = 1;

	private float _dir;
	private float _rotatingTime;
	
	void Awake()
	{
		
	}

	// Use this for initialization
	void Start ()
	{
		_rotatingTime = 0;
		_dir = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!changeDirectionOverTime)
		{
			_dir = -1;
			if (rotateConterClockwize) _dir = 1;
			transform.Rotate(new Vector3(0, 0, degreesSecond * Time.deltaTime * _dir));
		}
		else
		{
			if (!useSinus)
			{
                // A negative period is clamped to zero.
                if (period < 0)
                    period = 0;

				// Time runs forward or backward with the direction, so rotation swings back and
				// forth over the period.
				_rotatingTime += Time.deltaTime * _dir;
				// The bound is overshot by one frame before the direction reverses.
				if (_rotatingTime > period || _rotatingTime < 0)
				{
					_dir *= -1;
				}
				
				transform.Rotate(new Vector3(0, 0, degreesSecond * Time.deltaTime * _dir));
			}
			else
			{
				// The speed swings with the sine of the time, scaled by frame time.
				transform.Rotate(new Vector3(0, 0, degreesSecond * Mathf.Sin(Time.time) * Time.deltaTime));
			}
		}
	}
}
