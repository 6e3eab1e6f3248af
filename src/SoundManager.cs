/*
 * Plays the game's sound effects and music through InAudio, gating effects on the persisted
 * SoundEnabled flag and music starts on MusicEnabled. Awake keeps the object across scene loads
 * and registers it on the Toolbox singleton. Start then fetches the shared StatePersister, which
 * Update and the play methods read. While the game state is GameRunning, Update counts down a
 * timer and plays the roar sound at random intervals.
 */
using System;
using SimpleJSON;
using UnityEngine;


public class SoundManager : MonoBehaviour {
	
	/// <summary>
	/// When true, Start begins the music group, still subject to MusicEnabled.
	/// </summary>
	public bool playMusicOnStart;
	
	[Header("Sounds")]
	public InAudioNode roarSoundNode;
    public InAudioNode footstepSoundNode;
    public InAudioNode changeDirSoundNode;
    public InAudioNode bounceSoundNode;
    public InAudioNode buttonSoundNode;
    public InAudioNode splishSoundNode;
    public InAudioNode popupSoundNode;
    public InAudioNode sliderSoundNode;
    public InAudioNode logoSoundNode;
    public InAudioNode shieldBlastSoundNode;
    public InAudioNode powerupOnSoundNode;
    public InAudioNode powerupOffSoundNode;
    public InAudioNode reviveSoundNode;
    public InAudioNode shockwaveSoundNode;
    public InAudioNode coinSoundNode;
	
	[Header("Music")]
    public InMusicGroup musicGroup;
	
	/// <summary>
	/// Assigned in Start, so Update and the play methods assume Start has already run on this
	/// component.
	/// </summary>
	private StatePersister _statePersister;

	/// <summary>
	/// Seconds left until the next roar; it starts at zero, so the first GameRunning frame plays a
	/// roar at once.
	/// </summary>
	private float _timeToEvilSound;
    /// <summary>
    /// Bounds for the random delay between roars, in seconds; Random.Range with floats can return
    /// either bound.
    /// </summary>
    public float minTimeEvilSound = 7f;
    public float maxTimeEvilSound = 15f;


    void Awake () {
        // Keeps this manager alive across scene loads so the registration below stays valid.
        DontDestroyOnLoad(gameObject);
        Singleton<Toolbox>.Instance.soundManager = this;
    }

	void Start () {
	    _statePersister = Singleton<Toolbox>.Instance.statePersister;
        if ( playMusicOnStart ) {
            PlayMusic();
        }
	}

    void Update() {
        if (_statePersister.gameState == Constants.GameState.GameRunning) {
            // The timer only advances while the game is running, so time spent in other states
            // does not bring the next roar closer.
            _timeToEvilSound -= Time.deltaTime;
            if (_timeToEvilSound < 0f) {
                PlayRoarSound();
                // With the defaults, the next roar comes 7 to 15 seconds later.
                _timeToEvilSound = UnityEngine.Random.Range(minTimeEvilSound, maxTimeEvilSound);
            }
        }
    }

    public void PlayLogoSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, logoSoundNode);
        }
    }

    public void PlayFootstepSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, footstepSoundNode);
        }
    }

    public void PlayChangeDirSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, changeDirSoundNode);
        }
    }


    public void PlayBounceSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, bounceSoundNode);
        }
    }

    /// <summary>
    /// charIndex indexes the persister's chars collection, so an out-of-range value throws rather
    /// than being ignored.
    /// </summary>
    public void PlayCharSound(int charIndex) {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, _statePersister.chars[charIndex].soundNode);
        }
    }

    public void PlayButtonSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, buttonSoundNode);
        }
    }

    public void PlaySplishSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, splishSoundNode);
        }
    }

    public void PlayPopupSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, popupSoundNode);
        }
    }

    public void PlaySliderSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, sliderSoundNode);
        }
    }

    public void PlayRoarSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, roarSoundNode);
        }
    }
    
    public void PlayShieldBlastSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, shieldBlastSoundNode);
        }
    }

    public void PlayPowerupOnSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, powerupOnSoundNode);
        }
    }

    public void PlayPowerupOffSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, powerupOffSoundNode);
        }
    }

    public void PlayReviveSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, reviveSoundNode);
        }
    }

    public void PlayShockwaveSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, shockwaveSoundNode);
        }
    }

    public void PlayCoinSound() {
        if ( _statePersister.SoundEnabled ) {
            InAudio.Play(gameObject, coinSoundNode);
        }
    }
	
	public void PlayMusic() {
        if ( _statePersister.MusicEnabled ) {
	        InAudio.Music.Play(musicGroup);
	    }
	}
	
	/// <summary>
	/// Stops every music group InAudio is playing, not only musicGroup.
	/// </summary>
	public void StopMusic() {
	    InAudio.Music.StopAll();
	}

    public void PauseMusic() {
        InAudio.Music.Pause(musicGroup);
    }
    
    /// <summary>
    /// Unlike PlayMusic, this does not check MusicEnabled before playing the group.
    /// </summary>
    public void ResumeMusic() {
        InAudio.Music.Play(musicGroup);
    }

}
