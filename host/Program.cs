using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does Unity's part (registers the scenes, loads the first one, runs frames).
public static class Program
{
	public const float FrameSeconds = 0.1f;

	public static void Main(string[] args)
	{
		int frames = -1;
		int i = Array.IndexOf(args, "--frames");
		if (i >= 0 && i + 1 < args.Length) frames = int.Parse(args[i + 1]);

		GameScenes.Register();
		SceneManager.LoadScene(GameScenes.First);
		for (int n = 0; frames < 0 || n < frames; n++)
		{
			Engine.RunFrames(1, FrameSeconds);
			if (frames < 0) Thread.Sleep((int)(FrameSeconds * 1000));
		}
	}
}
