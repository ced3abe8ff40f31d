/*
 * Audio profile asset for the frigate that adds the list of turret firing clips.
 */
using UnityEngine;
using System.Collections.Generic;
[CreateAssetMenu(fileName = "FrigateAudioProfile", menuName = "Audio Profile/Frigate", order = 4)]
public class FrigateAudioProfile : AudioProfile
{
    [Tooltip("The sounds that can play when the frigate fires a shot")]
    public List<AudioClip> turretSounds = new List<AudioClip>();
}
