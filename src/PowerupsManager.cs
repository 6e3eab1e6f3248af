using System;
using System.Globalization;
using SecPlayerPrefs;
using UnityEngine;

/// <summary>
/// The three power-ups, in Constants.PowerupIndexes order: which are on in the current round, and
/// for each the saved count of powers and the time its next power comes back, so powers keep coming
/// back while the game is closed.
/// </summary>
public class PowerupsManager : MonoBehaviour
{
	[HideInInspector]
	public bool[] activePowerups = new bool[3];
	[HideInInspector]
	public PowerButtonController[] pbcs = new PowerButtonController[3];

	public bool allPowerupsDisabled;

	[Header("Powerups")]
	public int[] maxNumberOfPowers = { 3, 3, 3 };
	public float[] secondsToNextPower = { 600f, 600f, 600f };
	public int[] refillPrices = { 100, 100, 100 };
	public string[] names;
	public string[] descriptions;
	public Sprite[] icons;

	private const string kCountKey = "PowerCount";
	private const string kNextPowerTimeKey = "PowerNextTime";

	private bool[] _checks = new bool[3];
	private double _startTime;

	void Awake()
	{
		Singleton<Toolbox>.Instance.powerupsManager = this;
		DontDestroyOnLoad(gameObject);
		_startTime = (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds - Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Brings the count up to date, shows it on the button and, below the max, runs the button's
	/// timer to the next power.
	/// </summary>
	public void UpdateButtonTimer(int index)
	{
		int count = GetCount(index);
		double next = GetNextPowerTime(index);

		while (count < maxNumberOfPowers[index] && next <= Now())
		{
			count++;
			next += secondsToNextPower[index];
		}
		Save(index, count, next);

		if (pbcs[index] != null)
		{
			pbcs[index].KolvoOfPowers = count;
			if (count < maxNumberOfPowers[index])
			{
				pbcs[index].StartTimerWithTime((float)(next - Now()));
			}
		}
	}

	public bool IsFull(int index)
	{
		UpdateButtonTimer(index);
		return GetCount(index) >= maxNumberOfPowers[index];
	}

	public int GetRefillPrice(int index)
	{
		return refillPrices[index];
	}

	public void RefillButtonTimer(int index)
	{
		Save(index, maxNumberOfPowers[index], Now());
		if (pbcs[index] != null)
		{
			pbcs[index].StopTimerWithNotify(false);
		}
		UpdateButtonTimer(index);
	}

	/// <summary>
	/// Turns on each checked power-up that has a power and spends that power. The checks are
	/// remembered for RestorePowerButtonChecks.
	/// </summary>
	public void ActivateAvailablePowerUps()
	{
		for (int i = 0; i < activePowerups.Length; i++)
		{
			_checks[i] = pbcs[i] != null && pbcs[i].ButtonChecked;
			UpdateButtonTimer(i);
			int count = GetCount(i);

			if (_checks[i] && !allPowerupsDisabled && count > 0)
			{
				activePowerups[i] = true;
				// A full stock starts its timer with the first power spent.
				double next = count >= maxNumberOfPowers[i] ? Now() + secondsToNextPower[i] : GetNextPowerTime(i);
				Save(i, count - 1, next);
				UpdateButtonTimer(i);
			}
		}
	}

	public void RestorePowerButtonChecks()
	{
		for (int i = 0; i < pbcs.Length; i++)
		{
			if (pbcs[i] != null)
			{
				pbcs[i].ButtonChecked = _checks[i];
			}
		}
	}

	public void DeactivatePowerup(int index)
	{
		activePowerups[index] = false;
	}

	public void DeactivateAllPowerups()
	{
		for (int i = 0; i < activePowerups.Length; i++)
		{
			activePowerups[i] = false;
		}
	}

	private double Now()
	{
		return _startTime + Time.realtimeSinceStartup;
	}

	private int GetCount(int index)
	{
		return SecurePlayerPrefs.GetInt(kCountKey + index, maxNumberOfPowers[index]);
	}

	private double GetNextPowerTime(int index)
	{
		return double.Parse(SecurePlayerPrefs.GetString(kNextPowerTimeKey + index, "0"), CultureInfo.InvariantCulture);
	}

	private void Save(int index, int count, double nextPowerTime)
	{
		SecurePlayerPrefs.SetInt(kCountKey + index, count);
		SecurePlayerPrefs.SetString(kNextPowerTimeKey + index, nextPowerTime.ToString("R", CultureInfo.InvariantCulture));
		SecurePlayerPrefs.Save();
	}
}
