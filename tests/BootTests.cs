/*
 * Boots the game and checks the options it starts with. With no saved options the defaults apply:
 * full volume, menu override 1 and the last entry of Screen.resolutions. With an options file
 * written before boot, the boot applies its bus volume and quality level, and the menu music plays
 * at that volume.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootLoadsDefaultOptionsAndOpensTheMenu()
    {
        using (var s = new Session()) {
            string output = s.Run("wait 2");
            Assert.Contains("[scene] MenuScene", output);
            Assert.Contains("volume 1.00", output);
            Assert.Equal(1, PlayerPrefs.GetInt("Menu Override"));
            // The default resolution is the last entry of Screen.resolutions.
            Assert.Equal(Screen.resolutions[Screen.resolutions.Length - 1].width, SaveLoadManager.optionsFile.screenRes.width);
        }
    }

    [Fact]
    public void BootAppliesSavedOptions()
    {
        // beforeBoot runs ahead of the first scene, so the file it saves is the one the boot
        // reads.
        using (var s = new Session(beforeBoot: () => {
            SaveLoadManager.optionsFile = new OptionSave();
            SaveLoadManager.optionsFile.MasterVolume = 0.8f;
            SaveLoadManager.optionsFile.MusicVolume = 0.5f;
            SaveLoadManager.optionsFile.graphicsQuality = 1;
            SaveLoadManager.optionsFile.screenRes.width = Screen.resolutions[0].width;
            SaveLoadManager.optionsFile.screenRes.height = Screen.resolutions[0].height;
            SaveLoadManager.SaveOptions();
        })) {
            string output = s.Run("wait 2");
            // The expected 0.40 is the saved master volume 0.8 times the music volume 0.5.
            Assert.Contains("volume 0.40", output);
            Assert.Contains("[scene] MenuScene", output);
            // The menu music plays at that volume.
            Assert.Contains("[music] start event:/Music/Menu", output);
            // Only the last bus line is checked, since that is the volume the music is left at.
            Assert.EndsWith("volume 0.40", output.Split('\n').Last(l => l.Contains("[music] bus")));
            FMOD.Studio.PLAYBACK_STATE state;
            ApplicationManager.currentEvent.getPlaybackState(out state);
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, state);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(1, PlayerPrefs.GetInt("Menu Override"));
        }
    }
}
