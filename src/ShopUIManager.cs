/*
 * Runs the shop's settings panel: it shows or hides the settings canvas and flips the sound and
 * music flags held on the Toolbox's statePersister. After each flip it refreshes the icons from
 * whatever values the persister then reports.
 */
using SecPlayerPrefs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopUIManager : MonoBehaviour {

	public GameObject settingsCanvas;
	public Image soundSettingsIcon;
	public Image musicSettingsIcon;
	public Image recSettingsIcon;
	public Animator uiAnimator;
	[Header("Pics")]
	public Sprite soundEnabledIcon;
	public Sprite soundDisabledIcon;
	public Sprite musicEnabledIcon;
	public Sprite musicDisabledIcon;
	public Sprite recEnabledIcon;
	public Sprite recDisabledIcon;

	void Start ()
	{
		UpdateSettingsButtonsSprites();
	}

	public void SettingsButtonPressed()
	{
        // Flips the canvas between active and inactive on each press.
        if (settingsCanvas.activeSelf)
		{
			settingsCanvas.SetActive(false);
		}
		else
		{
			settingsCanvas.SetActive(true);
		}
	}

	public void SoundButtonPressed()
	{
		// Reads the current flag, writes back its inverse, then redraws the icons from a fresh
		// read, so the icon follows the stored value.
		Singleton<Toolbox>.Instance.statePersister.SoundEnabled = !Singleton<Toolbox>.Instance.statePersister.SoundEnabled;
		UpdateSettingsButtonsSprites();
	}
	
	public void MusicButtonPressed()
	{
		Singleton<Toolbox>.Instance.statePersister.MusicEnabled = !Singleton<Toolbox>.Instance.statePersister.MusicEnabled;
		UpdateSettingsButtonsSprites();
	}
	
	public void BackButtonPressed()
	{
		
	}

	/// <summary>
	/// Icons only change through this method, at Start and after each toggle.
	/// </summary>
	private void UpdateSettingsButtonsSprites()
	{
		// Each icon is picked from its enabled/disabled sprite pair, based only on the current
		// flag.
		if (Singleton<Toolbox>.Instance.statePersister.SoundEnabled)
		{
			soundSettingsIcon.sprite = soundEnabledIcon;
		}
		else
		{
			soundSettingsIcon.sprite = soundDisabledIcon;
		}
		
		if (Singleton<Toolbox>.Instance.statePersister.MusicEnabled)
		{
			musicSettingsIcon.sprite = musicEnabledIcon;
		}
		else
		{
			musicSettingsIcon.sprite = musicDisabledIcon;
		}
	}
}
