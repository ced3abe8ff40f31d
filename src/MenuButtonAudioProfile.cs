/*
 * Asset type, made from the Audio Profile > Menu Button create menu, that adds a button's
 * highlight and select clips to AudioProfile.
 */
using UnityEngine;
using FMODUnity;

[CreateAssetMenu(fileName = "ButtonAudioProfile", menuName = "Audio Profile/Menu Button", order = 3)]
public class MenuButtonAudioProfile : AudioProfile {
    [Tooltip("The sound that is played when the button is highlighted")]
    public AudioClip highlightSound;
    [Tooltip("The sound that is played when the button is selected")]
    public AudioClip selectSound;
}
