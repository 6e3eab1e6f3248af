// Stand-in for the ads manager plug-in, an ad service: every place has an ad unless the host
// takes it away; showing one prints it and reports the place finished.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA.AdsManagerSingleton
{
	public class AdsManager : MonoBehaviour
	{
		private readonly HashSet<string> _removed = new HashSet<string>();

		public event Action<string> OnPlaceFinished;

		public static AdsManager Instance { get { return FindObjectOfType<AdsManager>(); } }

		// The plug-in's manager lives through scene loads.
		void Awake() { DontDestroyOnLoad(gameObject); }

		// For the host: the place has no ad.
		public void RemoveAd(string place) { _removed.Add(place); }

		public bool IsAdAvailable(string place) { return !_removed.Contains(place); }

		public bool StartAdAtPlace(string place)
		{
			if (!IsAdAvailable(place)) return false;
			Console.WriteLine("Ad: " + place);
			if (OnPlaceFinished != null) OnPlaceFinished(place);
			return true;
		}
	}
}

// The plug-in's image ad view, named by a delegate of the game's.
public class HMImageController : MonoBehaviour { }
