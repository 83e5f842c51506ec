// Stand-in for the audio toolkit's AudioController (not served here): it names the sound it would
// play, with the global volume, on the engine stand-in's output.
using UnityEngine;

public class AudioController : MonoBehaviour
{
	static float globalVolume = 1f;

	public static void Play(string audioID)
	{
		EngineHost.Say($"sound: {audioID} (volume {globalVolume})");
	}

	public static void SetGlobalVolume(float volume)
	{
		globalVolume = volume;
	}
}
