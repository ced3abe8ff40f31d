/*
 * Drives the main menu with text commands passed to Session.Run, such as wait, press, click,
 * select, axis, device, bind and key. Each test then asserts on the returned log, the screen dump
 * and the scene's own objects. Saves are prepared through the game's PlayerSaveData and
 * SaveLoadManager, so the files read back are the ones the game writes. Sessions that share a
 * DataDir check what outlives a restart. A session opened on "MenuScene" reaches the bounty board
 * after half a second, with no title or main menu in between.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The main menu scene's jobs (J02 to J17), driven through typed commands.
public class MenuTests
{
    /// <summary>
    /// Boot, submit on the title, then let the logo slide out; the tests that need the main menu
    /// start with this.
    /// </summary>
    const string ToMainMenu = "wait 2\npress Menu Submit\nwait 1.5";

    // A save as the game writes it after some runs: scrap and (findParts) the priced parts found
    // by level-ups, through the scene's own PlayerSaveData and SaveLoadManager.
    static PlayerSaveData GiveSave(int scrap, bool findParts)
    {
        // The scene's own instance, so the menu screens see the scrap the test sets.
        PlayerSaveData stats = Object.FindObjectOfType<PlayerSaveData>();
        // Loading first keeps whatever else the save holds; only scrap is overwritten.
        SaveLoadManager.LoadGame(stats);
        stats.scrap = scrap;
        // Without findParts the new scrap is written at once; the tests passing true later read
        // prices and unlock flags from the result.
        if (findParts) SaveLoadManager.FindAllShips(stats);
        else SaveLoadManager.SaveGame(stats);
        return stats;
    }

    static string[] Missions()
    {
        // Mission asset names in button order, so index 2 belongs to the button named Bounty 3.
        return Object.FindObjectOfType<BountyBoard>().buttons.Select(b => b.mission.name).ToArray();
    }

    // The icons a stat bar shows on the screen.
    static int Icons(string screen, string stat)
    {
        // One line per icon, so the count is how many icons the bar shows, e.g. 7 Speed icons for
        // the Ion Engine.
        return screen.Split('\n').Count(l => l.EndsWith(stat + " Bar/Icon: [sprite " + stat + " Icon]"));
    }

    static float X(string name)
    {
        // Local x, the value the instruction panels slide along.
        return GameObject.Find(name).transform.localPosition.x;
    }

    [Fact]
    public void SubmitOnTheTitleSlidesTheLogoAndOpensTheMainMenu()
    {
        using (var s = new Session()) {
            // After the boot wait only the title is up, with no main menu button yet.
            Assert.DoesNotContain("MainMenu/Play", s.Run("wait 2\nscreen"));
            // Taken before the slide so the same Transform is checked after it.
            Transform logo = GameObject.Find("Logo").transform;
            string output = s.Run("press Menu Submit\nwait 1.5\nscreen");
            Assert.Contains("MainMenuCanvas/MainMenu/Play/Text: PLAY", output);
            Assert.Contains("MainMenuCanvas/MainMenu/Quit/Text: QUIT", output);
            Assert.DoesNotContain("LogoMenu", output);
            // Within the 1.5 s wait, submit has moved the logo to y 1000.
            Assert.Equal(1000f, logo.position.y);
        }
    }

    [Fact]
    public void MainMenuButtonsOpenTheirScreensAndBackReturns()
    {
        using (var s = new Session()) {
            s.Run(ToMainMenu);
            // Each click is followed by a 2 s wait for the camera move before the screen dump.
            Assert.Contains("BountyBoard/Title: BOUNTY BOARD", s.Run("click Play\nwait 2\nscreen"));
            Assert.Contains("MainMenu/Play/Text: PLAY", s.Run("click Back\nwait 2\nscreen"));
            Assert.Contains("OptionsMenu/Apply/Text: APPLY", s.Run("click Options\nwait 2\nscreen"));
            // The options screen is viewed from the first child of Screen3.
            Assert.Equal(GameObject.Find("Screen3").transform.GetChild(0).position, Camera.main.transform.position);
            Assert.Contains("MainMenu/Play/Text: PLAY", s.Run("click Back\nwait 2\nscreen"));
            Assert.Contains("ControlsMenu/Remap/Text: REMAP CONTROLS", s.Run("click Controls\nwait 2\nscreen"));
            string output = s.Run("click Back\nwait 2\nscreen");
            Assert.Contains("MainMenu/Play/Text: PLAY", output);
            // Back leaves no controls menu text behind.
            Assert.DoesNotContain("ControlsMenu", output);
        }
    }

    [Fact]
    public void QuitMovesTheCameraToTheQuitPosition()
    {
        using (var s = new Session()) {
            s.Run(ToMainMenu + "\nclick Quit\nwait 2");
            Transform quit = GameObject.Find("Quit Camera Position").transform;
            // Position and rotation both match, so the move and the turn finish within 2 s.
            Assert.Equal(quit.position, Camera.main.transform.position);
            Assert.Equal(quit.eulerAngles, Camera.main.transform.eulerAngles);
            // No menu text is left once the camera is at the quit position.
            Assert.DoesNotContain("PLAY", s.Run("screen"));
        }
    }

    [Fact]
    public void BountyBoardKeepsItsMissionsToTheNextStartAndShowsTheSelectedOne()
    {
        // Three sessions with different seeds share one data directory, so equal boards across
        // them can only come from the saved board, not from a fresh draw.
        using (var first = new Session(seed: 1)) {
            first.Run("wait 2");
            // 99 scrap pays for one 50-scrap shuffle.
            GiveSave(99, false);
            first.Run("press Menu Submit\nwait 1.5\nclick Play\nwait 2");
            string[] board = Missions();
            // The board holds six distinct missions.
            Assert.Equal(6, board.Distinct().Count());
            string[] shuffled;
            using (var second = new Session(seed: 2, dataDir: first.DataDir)) {
                second.Run(ToMainMenu + "\nclick Play\nwait 2");
                Assert.Equal(board, Missions());
                Mission mission = Object.FindObjectOfType<BountyBoard>().buttons[0].mission;
                // A high score added in memory for the first mission, to be read back by its
                // detail panel.
                SaveLoadManager.saveFile.highScores.Add(new SaveLoadManager.HighScore { missionName = mission.name, score = 4321 });
                // Selecting, not clicking, fills the detail panel without picking the mission.
                string output = second.Run("select Bounty 1\nscreen");
                Assert.Contains("Bounty 1/Text: " + mission.levelName.ToUpper() + " | - " + mission.missionName.ToUpper() + " - |", output);
                Assert.Contains("Description/Mission Text: MISSION: " + mission.missionDescription.ToUpper(), output);
                // Any positive reward passes; the amount is not fixed.
                Assert.Matches("Reward Text: REWARD: [1-9][0-9]* SCRAP", output);
                Assert.Contains("Score Text: HIGH SCORE: 4321", output);

                // The shuffle spends 50 of the 99 scrap, and the new board must differ from the
                // saved one.
                second.Run("select Shuffle\nclick Shuffle\nwait 1.5");
                shuffled = Missions();
                Assert.NotEqual(board, shuffled);
            }
            // The third start must show the shuffled board, so a shuffle is saved as well.
            using (var third = new Session(seed: 3, dataDir: first.DataDir)) {
                third.Run(ToMainMenu + "\nclick Play\nwait 2");
                Assert.Equal(shuffled, Missions());
            }
        }
    }

    [Fact]
    public void PickingAMissionStoresItAndOpensShipSelection()
    {
        using (var s = new Session("MenuScene")) {
            s.Run("wait 0.5");
            // Read before the click: the button Bounty 3 holds index 2.
            string mission = Missions()[2];
            string output = s.Run("click Bounty 3\nwait 3\nscreen");
            Assert.Equal(mission, PlayerPrefs.GetString("Mission"));
            // Ship selection opens on the engine row, showing the Ion Engine.
            Assert.Contains("ShipSelectMenu/Engine Name: Ion Engine", output);
            Assert.Contains("selected: Engines", output);
        }
    }

    [Fact]
    public void ShuffleCosts50ScrapAndIsRefusedWithLess()
    {
        using (var s = new Session("MenuScene")) {
            s.Run("wait 0.5");
            // With 99 scrap, one 50-scrap shuffle leaves 49.
            PlayerSaveData stats = GiveSave(99, false);
            string[] before = Missions();
            Assert.Contains("HAVE: 49 SCRAP", s.Run("select Shuffle\nclick Shuffle\nwait 1.5\nscreen"));
            string[] shuffled = Missions();
            Assert.NotEqual(before, shuffled);
            // Reload from disk to prove the 49 was saved and not only shown.
            SaveLoadManager.LoadGame(stats);
            Assert.Equal(49, stats.scrap);

            // 49 is too little: nothing changes.
            s.Run("click Shuffle\nwait 1.5");
            // 49 is below the 50 price, so the board and the scrap stay as they were.
            Assert.Equal(shuffled, Missions());
            Assert.Equal(49, stats.scrap);
        }
    }

    [Fact]
    public void ShipSelectionBrowsesEachRowWithNamesStatsAndPrice()
    {
        using (var s = new Session("MenuScene")) {
            s.Run("wait 0.5");
            // No scrap but all parts found, so each part has a price to show.
            GiveSave(0, true);
            Assert.Equal(7, Icons(s.Run("click Bounty 1\nwait 3\nscreen"), "Speed"));
            // The axis and the press together move one step right on the engine row.
            string output = s.Run("axis Horizontal Menu 1\npress Menu Right\nscreen");
            Assert.Contains("Engine Name: Twin Thrusters", output);
            Assert.Contains("Price Text: TOTAL COST: | 150 SCRAP", output);
            // Twin Thrusters fill 9 Speed and 6 Turn icons, against the Ion Engine's 7 Speed.
            Assert.Equal(9, Icons(output, "Speed"));
            Assert.Equal(6, Icons(output, "Turn"));
            // Left from the first hull lands on the Interceptor.
            output = s.Run("select Wings\npress Menu Right\nselect Ship\naxis Horizontal Menu -1\npress Menu Left\nscreen");
            Assert.Contains("Wing Name: Delta Wings", output);
            Assert.Contains("Ship Name: Interceptor", output);
            Assert.Contains("Price Text: TOTAL COST: | 770 SCRAP", output);
        }
    }

    [Fact]
    public void PurchaseBuysTheChosenPartsAndIsRefusedWithTooLittleScrap()
    {
        using (var s = new Session("MenuScene")) {
            s.Run("wait 0.5");
            // 150 scrap is exactly the Twin Thrusters' price, so buying them leaves 0.
            PlayerSaveData stats = GiveSave(150, true);
            Assert.Contains("[sound] Purchase", s.Run("click Bounty 1\nwait 3\naxis Horizontal Menu 1\npress Menu Right\nclick Purchase"));
            SaveLoadManager.LoadGame(stats);
            Assert.Equal(0, stats.scrap);
            // Engines[1] is the second engine, the one just bought.
            Assert.True(stats.shipParts.Engines[1].partStatus.unlocked);

            // With 0 scrap left, the wings are refused.
            string output = s.Run("select Wings\npress Menu Right\nclick Purchase\nwait 0.5\nscreen");
            Assert.Contains("[sound] CantPurchase", output);
            // Only the wings' 120 is shown now, while the earlier total was 150 for the engine
            // alone, so the total counts parts not yet owned.
            Assert.Contains("Price Text: TOTAL COST: | 120 SCRAP", output);
            SaveLoadManager.LoadGame(stats);
            Assert.False(stats.shipParts.Wings[1].partStatus.unlocked);
        }
    }

    [Fact]
    public void ColourPickerColoursTheShipStoresTheColourAndLightsThePad()
    {
        using (var s = new Session("MenuScene")) {
            s.Run("wait 0.5\nclick Bounty 1\nwait 3");
            // On a joystick the colour cursor moves with the axis: full right for 0.2 s, then
            // released, and Menu Back closes the picker.
            string output = s.Run("device joystick\nclick Colour\nwait 0.6\naxis Horizontal Menu 1\nwait 0.2\naxis Horizontal Menu 0\npress Menu Back");
            // The chosen colour is read back from the four PlayerPrefs channels.
            Color chosen = new Color(PlayerPrefs.GetFloat("PlayerColourR"), PlayerPrefs.GetFloat("PlayerColourG"), PlayerPrefs.GetFloat("PlayerColourB"), PlayerPrefs.GetFloat("PlayerColourA"));
            Renderer preview = GameObject.Find("ShipModelContainer").transform.GetChild(0).GetComponent<Renderer>();
            // The preview ship's material carries the same colour.
            Assert.Equal(chosen, preview.material.GetColor("_TextureColour"));
            // It must differ from the starting colour, so the cursor really moved.
            Assert.NotEqual(new Color(0f, 0.4f, 0.6f), chosen);
            // The last light line carries the colour at two decimals, the value the pad light is
            // left at.
            Assert.Equal(string.Format("[light] {0:F2} {1:F2} {2:F2}", chosen.r, chosen.g, chosen.b), output.Split('\n').Last(l => l.StartsWith("[light]")));
            // The cursor position is stored too: 12 after 0.2 s of full right axis.
            Assert.Equal(12f, PlayerPrefs.GetFloat("CursorX"));
            // Shortly after the picker closes, the Colour button is selected again.
            Assert.Contains("selected: Colour", s.Run("wait 0.2\nscreen"));
        }
    }

    [Fact]
    public void NextStoresThePartsAndLoadsTheMissionSceneOnlyWhenAllAreBought()
    {
        using (var s = new Session("MenuScene")) {
            s.Run("wait 0.5");
            // All parts are found with no scrap, then engine 2 alone is marked bought and saved,
            // so engine 1 stays locked.
            PlayerSaveData stats = GiveSave(0, true);
            stats.shipParts.Engines[2].partStatus.unlocked = true;
            stats.shipParts.Engines[2].partStatus.findable = false;
            SaveLoadManager.SaveGame(stats);
            // The scene to expect is the first bounty's.
            string scene = Object.FindObjectOfType<BountyBoard>().buttons[0].mission.sceneName;

            // Engine 1 is not bought, so Next refuses it and no scene loads.
            string output = s.Run("click Bounty 1\nwait 3\naxis Horizontal Menu 1\npress Menu Right\nclick Next\nwait 3");
            Assert.Contains("[sound] CantPurchase", output);
            Assert.DoesNotContain("[scene]", output);

            // One more step right reaches the owned engine 2, and Next loads the mission scene,
            // swapping the menu music for the scene's.
            output = s.Run("press Menu Right\nclick Next\nwait 3");
            Assert.Contains("[scene] " + scene, output);
            Assert.Contains("[music] stop event:/Music/Menu", output);
            Assert.Contains("[music] start event:/Music/" + scene, output);
            // The chosen parts are stored as indices: engine 2 and the first hull.
            Assert.Equal(2, PlayerPrefs.GetInt("Engine"));
            Assert.Equal(0, PlayerPrefs.GetInt("Ship"));
        }
    }

    [Fact]
    public void OptionsApplyWritesTheFileLeavingRevertsAndDefaultResets()
    {
        using (var s = new Session()) {
            s.Run(ToMainMenu + "\nclick Options\nwait 2");
            // Fullscreen with two displays: the monitor selector sits between fullscreen and quality, its arrows take the mouse.
            OptionsMenuScript op = Object.FindObjectOfType<OptionsMenuScript>();
            // Down from fullscreen and up from quality both lead to the monitor selector.
            Assert.Same(op.monitorMenu, op.fullscreenToggle.navigation.selectOnDown);
            Assert.Same(op.monitorMenu, op.qualityMenu.navigation.selectOnUp);
            // Both arrow colliders of the selector are active.
            Assert.True(op.monitorMenuLCollider.activeInHierarchy && op.monitorMenuRCollider.activeInHierarchy);
            // Music volume goes two steps down, then Back leaves without Apply.
            string output = s.Run("select Music Volume\naxis Horizontal Menu -1\npress Menu Left\npress Menu Left\nclick Back\nwait 2");
            // Leaving without Apply puts the music bus back to 1.00.
            Assert.EndsWith("volume 1.00", output.Split('\n').Last(l => l.Contains("[music] bus")));
            // The two presses reached 0.80, at 0.1 a step from 1.00.
            Assert.Contains("volume 0.80", output);

            // One step down each on master volume, quality and resolution, Hide Score ticked, then
            // Apply.
            output = s.Run("click Options\nwait 2\nselect Master Volume\npress Menu Left\nselect Quality\npress Menu Left\n"
                + "select Resolution\npress Menu Left\nclick Hide Score\nclick Apply\nwait 0.1\nscreen");
            // One step down from 10 shows 9, saved as 0.9.
            Assert.Contains("Master Volume/Volume Text: 9", output);
            // Quality and resolution each drop to the entry one below the last.
            Assert.Contains("Quality/Quality Text: " + QualitySettings.names[QualitySettings.names.Length - 2], output);
            Resolution chosen = Screen.resolutions[Screen.resolutions.Length - 2];
            Assert.Contains("Resolution Text: " + chosen.width + " x " + chosen.height, output);
            // Apply changes the screen size at once, not only the file.
            Assert.Equal(chosen.width, Screen.width);
            // Reload the file to check what Apply wrote.
            SaveLoadManager.LoadOptions();
            Assert.Equal(0.9f, SaveLoadManager.optionsFile.MasterVolume, 3);
            Assert.Equal(chosen.width, SaveLoadManager.optionsFile.screenRes.width);
            Assert.Equal(QualitySettings.names.Length - 2, SaveLoadManager.optionsFile.graphicsQuality);
            Assert.True(SaveLoadManager.optionsFile.hideScore);
            Assert.Equal(QualitySettings.names.Length - 2, QualitySettings.GetQualityLevel());

            // Default restores 10 and 1.00 and clears Hide Score, and the options file is gone
            // from the data directory.
            output = s.Run("click Default\nscreen");
            Assert.Contains("volume 1.00", output);
            Assert.Contains("Master Volume/Volume Text: 10", output);
            Assert.Contains("Hide Score: [ ]", output);
            Assert.False(File.Exists(Path.Combine(s.DataDir, "scrapperOptions.gbg")));
        }
    }

    [Fact]
    public void DeleteSaveEmptiesTheSaveAndSaysSo()
    {
        using (var s = new Session()) {
            s.Run("wait 2");
            // 300 scrap and found parts, so the delete has something to clear.
            PlayerSaveData stats = GiveSave(300, true);
            string output = s.Run("press Menu Submit\nwait 1.5\nclick Options\nwait 2\nclick Delete Save\nscreen");
            // The notice shows at once.
            Assert.Contains("gui: SAVE DATA DELETED", output);
            // The in-memory stats are cleared as well as the file.
            Assert.Equal(0, stats.scrap);
            SaveLoadManager.LoadGame(stats);
            Assert.Equal(0, stats.scrap);
            // Found parts are no longer findable.
            Assert.False(stats.shipParts.Engines[1].partStatus.findable);
            // The notice is gone within 2.1 s.
            Assert.DoesNotContain("gui:", s.Run("wait 2.1\nscreen"));
        }
    }

    [Fact]
    public void ControlsShowTheDevicesPanelSlideAndKeepTheRemappingToTheNextStart()
    {
        using (var s = new Session()) {
            // With a joystick the controls screen opens the remap panel and shows the controller
            // instructions.
            string output = s.Run(ToMainMenu + "\ndevice joystick\nclick Controls\nwait 2");
            Assert.Contains("[controls] remap open", output);
            // The controller panel is at 0 and the keyboard panel 800 to the right.
            Assert.Equal(0f, X("Controller Instructions"));
            Assert.Equal(800f, X("Keyboard Instructions"));
            // Menu Right slides both panels 800 left within 0.5 s.
            s.Run("press Menu Right\nwait 0.5");
            Assert.Equal(-800f, X("Controller Instructions"));
            Assert.Equal(0f, X("Keyboard Instructions"));

            Assert.Contains("RemapMenu/Title: REMAP CONTROLS", s.Run("click Remap\nwait 2\nscreen"));
            // Submit is rebound to Space before leaving the remap menu.
            s.Run("bind Menu Submit Space\nclick Back\nwait 2");
            // A new session on the same data reads the binding back.
            using (var next = new Session(dataDir: s.DataDir)) {
                Assert.Contains("LogoMenu/Submit Prompt/KeyboardPrompt/Key: Space", next.Run("wait 2\nscreen"));
                // Return no longer submits; Space does.
                Assert.DoesNotContain("MainMenu/Play", next.Run("key Return\nwait 1.5\nscreen"));
                Assert.Contains("MainMenu/Play/Text: PLAY", next.Run("key Space\nwait 1.5\nscreen"));
            }
        }
    }

    [Fact]
    public void PromptsShowTheKeyOrThePadGlyphAndTheKeyButtonFitsItsText()
    {
        using (var s = new Session()) {
            Assert.Contains("LogoMenu/Submit Prompt/KeyboardPrompt/Key: Return", s.Run("wait 2\nscreen"));
            // The key button is the prompt's second child, and its first child is the text.
            RectTransform key = (RectTransform)GameObject.Find("Submit Prompt").transform.GetChild(1);
            ((RectTransform)key.GetChild(0)).sizeDelta = new Vector2(70, 30);
            s.Run("wait 0.1");
            // The button takes the text's width of 70 plus 10 and keeps the height of 30.
            Assert.Equal(new Vector2(80, 30), key.sizeDelta);

            // On a joystick the pad glyph replaces the key prompt.
            string output = s.Run("device joystick\nwait 0.1\nscreen");
            Assert.Contains("LogoMenu/Submit Prompt/ControllerPrompt: [sprite DS4 Cross]", output);
            Assert.DoesNotContain("KeyboardPrompt", output);
        }
    }

    [Fact]
    public void SaveAndOptionsPersistToTheNextStart()
    {
        using (var first = new Session()) {
            first.Run("wait 2");
            // 300 scrap pays for one 50-scrap shuffle.
            GiveSave(300, false);
            // Master volume goes one step down to 0.9 and is applied, then a shuffle leaves 250.
            first.Run("press Menu Submit\nwait 1.5\nclick Options\nwait 2\nselect Master Volume\naxis Horizontal Menu -1\npress Menu Left\nclick Apply\nclick Back\nwait 2\nclick Play\nwait 2\nclick Shuffle\nwait 1.5");
            using (var second = new Session(dataDir: first.DataDir)) {
                string output = second.Run("wait 2");
                // The second start reads the options: master 0.9 with full music gives a bus of
                // 0.90.
                Assert.EndsWith("volume 0.90", output.Split('\n').Last(l => l.Contains("[music] bus")));
                // It reads the save as well: 300 minus 50 leaves 250.
                Assert.Contains("HAVE: 250 SCRAP", second.Run("press Menu Submit\nwait 1.5\nclick Play\nwait 2\nselect Shuffle\nscreen"));
            }
            // A save cut short, as by a crash while saving, reads as no save at the next start.
            string save = Directory.GetFiles(first.DataDir, "ScrapperGameSave2.gbg", SearchOption.AllDirectories).Single();
            // The file is cut to half its length.
            using (FileStream f = File.OpenWrite(save)) f.SetLength(f.Length / 2);
            using (var third = new Session(dataDir: first.DataDir)) {
                // The third start must log no error, fill the board and read 0 scrap.
                string output = third.Run(ToMainMenu + "\nclick Play\nwait 2\nselect Shuffle\nscreen");
                Assert.DoesNotContain("[error]", output);
                Assert.Contains("Bounty 1/Text: ", output);
                Assert.Contains("HAVE: 0 SCRAP", output);
            }
        }
    }
}
