/*
 * Lets a UI event play the logo sound through the Toolbox's sound manager.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {

	void Awake()
	{
        
	}

	void Start ()
	{

	}

	public void PlaySoundNow()
	{
		Singleton<Toolbox>.Instance.soundManager.PlayLogoSound();
	}
}
