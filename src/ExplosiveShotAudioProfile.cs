/*
 * Audio profile asset for the explosive shot that adds the list of clips one of which is picked at
 * random on detonation.
 */
using UnityEngine;
using System.Collections.Generic;
[CreateAssetMenu(fileName = "ExplosiveShotAudioProfile", menuName = "Audio Profile/ExplosiveShot", order = 5)]
public class ExplosiveShotAudioProfile : AudioProfile
{
    [Tooltip("The sounds that can play when the shot detonates")]
    public List<AudioClip> explosionSounds = new List<AudioClip>();
}
