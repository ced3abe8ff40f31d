/*
 * Plays one-shot sound effects at effect volume times master volume from the options file;
 * GetAudioSource must run first to find both tagged sources.
 */
using UnityEngine;

public static class SoundEffectManager
{
	public static AudioSource audioSource;
	public static AudioSource audioSourcePaused;
	public static bool skipNext;
	public static void GetAudioSource()
	{
		audioSource = GameObject.FindGameObjectWithTag("AudioSource").GetComponent<AudioSource>();
		audioSourcePaused = GameObject.FindGameObjectWithTag("AudioSourcePaused").GetComponent<AudioSource>();
	}

	public static void PlaySound(AudioClip audioClip)
	{
		// Setting skipNext drops exactly one call, then clears itself.
		if(skipNext == false)
		{
			if(Time.timeScale > 0)
			{
				audioSource.PlayOneShot(audioClip, SaveLoadManager.optionsFile.EffectVolume * SaveLoadManager.optionsFile.MasterVolume);
			}
			else
			{
				// While timeScale is zero, the second source plays instead.
				audioSourcePaused.PlayOneShot(audioClip, SaveLoadManager.optionsFile.EffectVolume * SaveLoadManager.optionsFile.MasterVolume);
			}
			
		}
		else
		{
			skipNext = false;
		}
	}
}
