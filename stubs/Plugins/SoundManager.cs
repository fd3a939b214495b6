// Stand-in for SoundManager (the music plug-in): plain state, no sound.
using UnityEngine;

public static class SoundManager
{
	public static bool paused;
	public static string connection;
	public static AudioClip playing;

	public static void Pause() { paused = true; }
	public static void UnPause() { paused = false; }
	public static void PlayConnection(string levelName) { connection = levelName; }
	public static void PlayImmediately(AudioClip clip2play, bool loop) { playing = clip2play; }
}
