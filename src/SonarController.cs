/*
 * Counts down sonarPeriodTime over and over while enabled, draining sonarImage's fill from 1
 * toward 0 and invoking OnNeedToSonar each time the count reaches zero. Enabling restarts the
 * countdown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SonarController : MonoBehaviour
{
	public Image sonarImage;
	public float sonarPeriodTime = 5; // in seconds
	public UnityEvent OnNeedToSonar;

	private float _timeToSonar;

	private void OnEnable()
	{
		_timeToSonar = sonarPeriodTime;
		sonarImage.fillAmount = 1;
	}

	private void OnDisable()
	{

	}

	private void Update()
	{
		_timeToSonar -= Time.deltaTime;
		// Fill is the remaining fraction; with a 5 s period and 2.5 s left it is 0.5.
		sonarImage.fillAmount = _timeToSonar / sonarPeriodTime;

		if (_timeToSonar <= 0)
		{
			NotifyNeedToSonar();
			// Resets to the full period and drops any overshoot past zero.
			_timeToSonar = sonarPeriodTime;
		}
	}

	private void NotifyNeedToSonar()
	{
		if (OnNeedToSonar != null)
			OnNeedToSonar.Invoke();
	}
}
