/*
 * Plays menu sounds from the assigned audio profile when a button is selected or submitted, and
 * can set SoundEffectManager.skipNext after a submit.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class ButtonAudioScript : MonoBehaviour, ISelectHandler, ISubmitHandler
{
	[Tooltip("Should the next sound effect be played after this button is selected, use for buttons that instantly transition to other menus")]
	public bool skipSoundAfterSelect;
	[Tooltip("The profile that contains the sounds that this button uses")]
	public MenuButtonAudioProfile audioProfile;


	public void OnSelect(BaseEventData eventData)
	{
		if (audioProfile.highlightSound != null)
			SoundEffectManager.PlaySound(audioProfile.highlightSound);
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (audioProfile.selectSound != null)
		{
			SoundEffectManager.skipNext = false;
			SoundEffectManager.PlaySound(audioProfile.selectSound);
		}

		// This is set only after PlaySound has run, so it can only affect later calls.
		if (skipSoundAfterSelect)
			SoundEffectManager.skipNext = true;
	}
}
