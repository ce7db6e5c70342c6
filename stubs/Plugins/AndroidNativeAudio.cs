// Stands in for the Android Native Audio plugin (ANAMusic for music, AndroidNativeAudio for a pool of sound effects).
// Nothing is heard: each keeps what it was told (ids, loaded files, looping, what is playing or paused).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ANAMusic
{
	class Music { public string file; public bool looping, playing, pausedByApp; }

	static int lastId;
	static readonly Dictionary<int, Music> musics = new Dictionary<int, Music>();

	// Async loading answers in the next frame (the caller has its id by then), as on the device.
	public static int load(string audioFile, bool usePersistentDataPath = false, bool loadAsync = true, Action<int> loadedCallback = null, bool playInBackground = false)
	{
		int id = ++lastId;
		musics[id] = new Music { file = audioFile };
		if (loadedCallback != null)
		{
			if (loadAsync) PluginFrames.NextFrame(() => { if (musics.ContainsKey(id)) loadedCallback(id); });
			else loadedCallback(id);
		}
		return id;
	}

	public static void play(int musicID, Action<int> completionCallback = null)
	{
		Get(musicID).playing = true;
	}

	public static void setLooping(int musicID, bool looping)
	{
		Get(musicID).looping = looping;
	}

	public static bool isPlaying(int musicID) => musics.TryGetValue(musicID, out Music m) && m.playing;

	public static void pauseAll()
	{
		foreach (Music m in musics.Values) m.playing = false;
	}

	public static void release(int musicID)
	{
		musics.Remove(musicID);
	}

	// The app going to the background pauses what plays; coming back resumes it.
	public static void OnApplicationPause(bool paused)
	{
		foreach (Music m in musics.Values)
		{
			if (paused && m.playing) { m.playing = false; m.pausedByApp = true; }
			else if (!paused && m.pausedByApp) { m.playing = true; m.pausedByApp = false; }
		}
	}

	static Music Get(int musicID)
	{
		if (!musics.TryGetValue(musicID, out Music m)) throw new ArgumentException("ANAMusic: no music loaded with id " + musicID);
		return m;
	}
}

public static class AndroidNativeAudio
{
	class Stream { public int fileID; public bool paused; }

	static int maxStreams = 16, lastFileID, lastStreamID;
	static readonly Dictionary<int, string> files = new Dictionary<int, string>();
	static readonly Dictionary<int, Stream> streams = new Dictionary<int, Stream>();

	public static void makePool(int maxStreams = 16)
	{
		releasePool();
		AndroidNativeAudio.maxStreams = maxStreams;
	}

	public static int load(string audioFile, bool usePersistentDataPath = false)
	{
		files[++lastFileID] = audioFile;
		return lastFileID;
	}

	// Returns the stream id; a full pool stops its oldest stream to make room.
	public static int play(int fileID, float leftVolume = 1, float rightVolume = -1, int priority = 1, int loop = 0, float rate = 1)
	{
		if (!files.ContainsKey(fileID)) return -1;
		if (streams.Count >= maxStreams) streams.Remove(streams.Keys.Min());
		streams[++lastStreamID] = new Stream { fileID = fileID };
		return lastStreamID;
	}

	public static string[] playing => streams.Values.Where(s => !s.paused).Select(s => files[s.fileID]).ToArray();

	public static void pauseAll()
	{
		foreach (Stream s in streams.Values) s.paused = true;
	}

	public static void releasePool()
	{
		files.Clear();
		streams.Clear();
	}
}

// Runs plugin callbacks at the next frame of the engine loop.
class PluginFrames : MonoBehaviour
{
	static PluginFrames runner;
	static readonly List<Action> pending = new List<Action>();

	public static void NextFrame(Action action)
	{
		pending.Add(action);
		if (runner == null)
		{
			runner = new GameObject("Plugin callbacks").AddComponent<PluginFrames>();
			DontDestroyOnLoad(runner.gameObject);
		}
	}

	void Update()
	{
		Action[] now = pending.ToArray();
		pending.Clear();
		foreach (Action a in now) a();
	}
}
