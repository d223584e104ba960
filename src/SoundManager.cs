/*
 * Plays the game's music, ambient loop and short sound effects from one object that is kept across
 * scene loads. Awake gathers every AudioClip under Resources/Music and adds 15 AudioSources to a
 * pool. Music then runs as a chain: each PlayMusic schedules EndOfSongEvent after the clip's
 * length, and that event picks the next clip, so win and fail clips repeat while other songs give
 * way to a random different one. Effects borrow a pooled source set to SettingsManager's
 * soundVolume and hand it back after half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	private static SoundManager _instance;

	[SerializeField]
	private AudioSource envSourse;
	[SerializeField]
	private AudioSource musicSource;
	[SerializeField]
	private AudioClip clickSound;
	[SerializeField]
	private AudioClip step1Sound;
	[SerializeField]
	private AudioClip step2Sound;
	[SerializeField]
	private AudioClip beepSound;
	[SerializeField]
	private AudioClip moneySound;
	[SerializeField]
	private AudioClip messageSound;
	[SerializeField]
	private AudioClip winSound;
	[SerializeField]
	private AudioClip failSound;
	[SerializeField]
	private AudioClip environmentSound;

	public static SoundManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<SoundManager>();
			}
			return _instance;
		}
	}

	public List<AudioSource> poolSource = new List<AudioSource>();
	private List<AudioClip> songs = new List<AudioClip>();

	public bool gameOverMusic
	{
		get
		{
			return musicSource.clip == winSound || musicSource.clip == failSound;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this.transform.gameObject);
		Object[] clips = Resources.LoadAll("Music");
		foreach (Object clip in clips)
		{
			if (clip is AudioClip)
			{
				songs.Add(clip as AudioClip);
			}
		}
		for (int i = 0; i < 15; i++)
		{
			poolSource.Add(this.gameObject.AddComponent<AudioSource>());
		}
	}

	void Start()
	{
		PlayRandomSong();
	}

	public void SetEnvironmentVolume(float volume)
	{
		envSourse.volume = volume;
		if (envSourse.volume == 0)
		{
			envSourse.Pause();
		} else
		{
			PlayEnvironment();
		}
	}

	/// <summary>
	/// At zero the music pauses and the pending end-of-song call is cancelled. Raising the volume
	/// again resumes a paused clip and schedules the call for the time left, e.g. a 180 s clip
	/// paused at 60 s gets 120 s.
	/// </summary>
	public void SetMusicVolume(float volume)
	{
		musicSource.volume = volume;
		if (musicSource.volume == 0)
		{
			musicSource.Pause();
			CancelInvoke();
		} else 
			if (!musicSource.isPlaying &&
			    musicSource.volume > 0 &&
			    musicSource.clip != null)
		{
			musicSource.Play();
			Invoke("EndOfSongEvent", musicSource.clip.length - musicSource.time);
		}
	}

	public void PlayEnvironment()
	{
		// Ambient sound never starts while no game runs or before a GameManager exists.
		if (!envSourse.isPlaying && 
		    envSourse.volume > 0 &&
		    GameManager.instance != null &&
		    GameManager.instance.state != GameState.NoGame)
		{
			envSourse.clip = environmentSound;
			envSourse.Play();
		}
	}

	public void StopEnvironment()
	{
		envSourse.Stop();
		envSourse.clip = null;
	}

	/// <summary>
	/// Rerolls while the pick equals the current clip. When only one song exists, the loop stops at
	/// once and that song may repeat.
	/// </summary>
	public void PlayRandomSong()
	{
		AudioClip currentSong = musicSource.clip;
		AudioClip nextSong = null;
		do
		{
			nextSong = songs[Random.Range(0, songs.Count)];
		} while (currentSong == nextSong && songs.Count > 1);
		PlayMusic(nextSong);
	}

	public void PlayWinMusic()
	{
		PlayMusic(winSound);
	}

	public void PlayFailMusic()
	{
		PlayMusic(failSound);
	}

	/// <summary>
	/// The clip is assigned even at zero volume, so a later SetMusicVolume can start it.
	/// CancelInvoke runs first so that only one end-of-song call is ever pending.
	/// </summary>
	private void PlayMusic(AudioClip musicClip)
	{
		if (musicClip == null)
			return;
		musicSource.clip = musicClip;
		if (musicSource.volume > 0)
		{
			musicSource.Play();
			CancelInvoke();
			Invoke("EndOfSongEvent", musicSource.clip.length);
		}
	}

	private void EndOfSongEvent()
	{
		if (musicSource.clip == winSound)
		{
			PlayWinMusic();
		} else
		if (musicSource.clip == failSound)
		{
			PlayFailMusic();
		} else
		{
			PlayRandomSong();
		}
	}

	/// <summary>
	/// Takes sources from the front of the list and ReturnToPool puts them at the back. If more
	/// sounds overlap than the pool holds, a new source is added, so the number of sources on the
	/// object only grows.
	/// </summary>
	private AudioSource getSource()
	{
		if (poolSource.Count == 0)
		{
			poolSource.Add(this.gameObject.AddComponent<AudioSource>());
		}
		AudioSource source = poolSource[0];
		source.enabled = true;
		poolSource.RemoveAt(0);
		return source;
	}

	private void ReturnToPool(AudioSource source)
	{
		source.enabled = false;
		poolSource.Add(source);
	}

	private void PlaySound(AudioClip clip)
	{
		AudioSource source = getSource();
		source.clip = clip;
		source.volume = SettingsManager.instance.soundVolume;
		source.Play();
		StartCoroutine(ReturnToPoolLater(source));
	}

	IEnumerator ReturnToPoolLater(AudioSource source)
	{
		yield return new WaitForSeconds(0.5f);
		ReturnToPool(source);
	}

	public void PlayClick()
	{
		PlaySound(clickSound);
	}

	public void PlayBeep()
	{
		PlaySound(beepSound);
	}

	public void PlayMessage()
	{
		PlaySound(messageSound);
	}

	public void PlayMoney()
	{
		PlaySound(moneySound);
	}

	/// <summary>
	/// Picks a step clip by parity: 4 gives step1Sound and 3 gives step2Sound. A negative odd
	/// number such as -3 also gives step2Sound.
	/// </summary>
	public void PlayStep(int stepNumber)
	{
		if ((stepNumber + 2) % 2 == 0)
		{
			PlaySound(step1Sound);
		} else
		{
			PlaySound(step2Sound);
		}
	}
}
