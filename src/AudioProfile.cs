/*
 * An asset that holds a default clip and picks random clips from lists.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AudioProfile", menuName = "Audio Profile/Basic", order = 1)]
public class AudioProfile : ScriptableObject
{
    [Tooltip("The AudioClip that this profile stores")]
    public AudioClip defaultSound;

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so the index covers every element. An
    /// empty list throws.
    /// </summary>
    public AudioClip GetRandomSound(List<AudioClip> audioClipList)
    {
        // Randomly gets a sound from the passed in list
        return audioClipList[Random.Range(0, audioClipList.Count)];
    }
}
