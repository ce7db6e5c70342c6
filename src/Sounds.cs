using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sounds : Singleton<Sounds>
{
	private Dictionary<SoundName, int> soundsLoadedAndroid = new Dictionary<SoundName, int>();

	private Dictionary<SoundName, AudioClip> soundsLoaded = new Dictionary<SoundName, AudioClip>();

	private int musicId;

	private AudioSource source;

	private AudioSource soundSource;

	private AudioClip music;

	private const string MUSIC_FOLDER = "Sounds/";

	private const string MUSIC_FILENAME = "Music.mp3";

	private string soundsFolderUrl;

	private const float VOLUME = 0.25f;

	private static bool musicIsPlaying;

	private void Start()
	{
		// Survives scene loads, so the music stream and the sound pool persist.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);

		//CODE FOR ANDROID BUILD
		//Code functions similar to iOS build but uses a different set of APIs
		if (Application.platform == RuntimePlatform.Android)
		{
			//Load music file as such
			this.musicId = ANAMusic.load(MUSIC_FOLDER + MUSIC_FILENAME, false, true, this.OnMusicLoaded);
			//Setup if you need a specific number of audio streams playing at once. All sounds loaded with "load()" after this are also stored in your pool below
			AndroidNativeAudio.makePool(Enum.GetValues(typeof(SoundName)).Length);
			//Loop through all sounds and load as an android sound
			foreach (SoundName soundName in Enum.GetValues(typeof(SoundName)))
			{

				//Load the file, defining the path and whether you want to play it back in an infinite loop
				this.soundsLoadedAndroid.Add(soundName, AndroidNativeAudio.load("Sounds/" + soundName.ToString() + ".mp3", false));
			}

		}
		//CODE FO IOS BUILD

		else
		{
			this.soundsFolderUrl = "file://" + Application.streamingAssetsPath.Replace("//", "/") + "//Sounds//";
			// source loops the music, and soundSource plays one-shots at VOLUME.
			this.source = base.gameObject.AddComponent<AudioSource>();
			this.soundSource = base.gameObject.AddComponent<AudioSource>();
			this.soundSource.volume = VOLUME;
			base.StartCoroutine(LoadMusic());
			foreach (SoundName soundName in Enum.GetValues(typeof(SoundName)))
			{
				// All sounds load at the same time. PlaySound skips any that are not yet in
				// soundsLoaded.
				base.StartCoroutine(LoadSound(soundName));
			}
		}
	}

	private void OnApplicationQuit()
	{
		//Release the music and sound pool to free up resources
		if (Application.platform == RuntimePlatform.Android)
		{
			ReleaseMusicAndSounds();
		}
	}
	//Turn on music once it was loaded, if music is enabled
	private void OnMusicLoaded(int id)
	{
		// Also called from LoadMusic with id 0; the id is not read.
		if (Singleton<Settings>.Instance.data.isMusicOn)
		{
			PlayMusic();
		}
	}

	private void ReleaseMusicAndSounds()
	{
		ANAMusic.release(this.musicId);
		AndroidNativeAudio.releasePool();
		soundsLoadedAndroid.Clear();
	}

	private IEnumerator LoadSound(SoundName soundName)
	{
		WWW www = new WWW(this.soundsFolderUrl + soundName.ToString() + ".mp3");
		yield return www;
		this.soundsLoaded.Add(soundName, www.GetAudioClip(false, false, AudioType.MPEG));
	}

	public IEnumerator DisableSoundsForATime(float time)
	{
		// Restores the value captured here, so a sound toggle made during the wait is overwritten.
		// Nothing is saved.
		bool soundSetting = Singleton<Settings>.Instance.data.isSoundOn;
		Singleton<Settings>.Instance.data.isSoundOn = false;
		yield return new WaitForSeconds(time);
		Singleton<Settings>.Instance.data.isSoundOn = soundSetting;
	}

	private IEnumerator LoadMusic()
	{
		WWW www = new WWW(this.soundsFolderUrl + MUSIC_FILENAME);
		yield return www;
		this.music = www.GetAudioClip(false, false, AudioType.MPEG);
		OnMusicLoaded(0);
	}

	public void PlayMusic()
	{
		// musicIsPlaying is static and blocks a second start. StopMusic clears it.
		if (musicIsPlaying)
		{
			return;
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			ANAMusic.setLooping(this.musicId, true);
			ANAMusic.play(this.musicId);
		}
		else if (!this.source.isPlaying)
		{
			this.source.clip = this.music;
			this.source.loop = true;
			this.source.Play();
		}
		else
		{
			this.source.UnPause();
		}
		musicIsPlaying = true;
	}


	public void PlaySound(SoundName soundName)
	{
		// Checked at play time, so turning sound off doesn't stop sounds already playing.
		if (Singleton<Settings>.Instance.data.isSoundOn)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				//Play sound using sound name loaded 
				AndroidNativeAudio.play(this.soundsLoadedAndroid[soundName], VOLUME, VOLUME, 1, 0, 1f);
			}
			//Code for iOS as before
			else if (this.soundsLoaded.ContainsKey(soundName))
			{
				this.soundSource.PlayOneShot(this.soundsLoaded[soundName]);
			}
		}
	}


	public void StopMusic()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// Pauses every ANAMusic stream, not only musicId.
			ANAMusic.pauseAll();
		}
		else
		{
			this.source.Pause();
		}
		musicIsPlaying = false;
	}

	public void StopSounds()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidNativeAudio.pauseAll();
		}
		else
		{
			this.soundSource.Stop();
		}
	}
}
