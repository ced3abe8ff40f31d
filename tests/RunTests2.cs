/*
 * Plays levels through Session by typing commands such as wait, click, press, key, screen and
 * where, then checks the printed transcript, static game state and the save file read back from
 * disk. Level boots AsteroidField with a chosen mission and seed, so each test starts from a fresh
 * data folder. Num pulls figures out of the transcript. ToRetryScreen and WaitFor advance time
 * until some text appears. Ahead and Rock place objects relative to the ship to cause collisions
 * or pickups. The quit test starts the program as a separate process instead, because quitting
 * ends the process it runs in.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// A run's end and its extras (jobs R11-R19), quitting from the pause menu (J04) and the asteroid
// field's spawner (W01).
public class RunTests2
{
    /// <summary>
    /// Reads the static player on every access instead of caching it, so it shows whatever
    /// ApplicationManager.player holds at that moment, including after a Retry reloads the scene.
    /// </summary>
    static PlayerScript Ship { get { return ApplicationManager.player; } }

    /// <summary>
    /// Session calls the lambda before Host.Boot, so the mission prefs are already set when the
    /// scene loads. The seed defaults to 1, which the fixed counts and figures below depend on.
    /// </summary>
    static Session Level(string mission, int seed = 1)
    {
        return new Session("AsteroidField", seed, () => LevelScenes.SetMissionPrefs(mission));
    }

    // The last number printed after "name" (a screen label such as "Reward: " or a where field).
    static float Num(string output, string name)
    {
        // The label is escaped so its characters match literally. The optional minus and the
        // digits or dots after it are captured, and the last match is taken because Run output can
        // hold several screens. For example, "Score: 120 … Score: 450" gives 450. With no match
        // the index is -1 and the test throws.
        MatchCollection m = Regex.Matches(output, Regex.Escape(name) + @"(-?[\d.]+)");
        // The invariant culture makes "." the decimal point whatever the machine's locale is.
        return float.Parse(m[m.Count - 1].Groups[1].Value, CultureInfo.InvariantCulture);
    }

    // The game file as saved on disk, read back by the game's own loader.
    static GameSave Saved()
    {
        // Clearing the static first means the result can only be what LoadGame read from disk, not
        // an earlier in-memory copy.
        SaveLoadManager.saveFile = null;
        SaveLoadManager.LoadGame(Ship.playerStats);
        return SaveLoadManager.saveFile;
    }

    // Clicks on through the results screens (score, experience, any found parts) to the retry screen.
    static string ToRetryScreen(Session s)
    {
        string output = "";
        // Allows at most 20 rounds of two seconds each. Next and Cancel are clicked every round to
        // get past whichever results screen is up, and the loop stops once the retry button's text
        // is printed.
        for (int i = 0; i < 20 && !output.Contains("RetryCanvas/Retry/Text"); i++)
            output += s.Run("wait 2\nclick Next\nclick Cancel\nscreen");
        return output;
    }

    // Runs frames a second at a time until the transcript shows the text.
    static string WaitFor(Session s, string text, int seconds = 40)
    {
        string output = "";
        // Gives up after the given number of one-second waits (40 by default) and returns what was
        // printed, leaving the caller's assert to fail if the text never appeared.
        for (int i = 0; i < seconds && !output.Contains(text); i++) output += s.Run("wait 1");
        return output;
    }

    /// <summary>
    /// Places the object distance units along the ship's forward axis and right units along its
    /// right axis. For example, 40 and 7.5 put it 40 ahead and 7.5 to the side. Taking a Component
    /// lets both Transforms and PickUps be passed.
    /// </summary>
    static void Ahead(Component c, float distance, float right = 0)
    {
        c.transform.position = Ship.transform.position + Ship.transform.forward * distance + Ship.transform.right * right;
    }

    /// <summary>
    /// Resets the first tagged asteroid to unit scale so its size in collisions is predictable.
    /// First throws if the scene holds no asteroid.
    /// </summary>
    static GameObject Rock()
    {
        GameObject rock = GameObject.FindGameObjectsWithTag("Asteroid").First();
        rock.transform.localScale = Vector3.one;
        return rock;
    }

    [Fact]
    public void WonRunTalliesTheScoreAndSavesScrapExperienceAndHighScore()
    {
        using (var s = Level("AsteroidEasyGoal")) {
            string output = s.Run("wait 20\nwait 10\nscreen");
            Assert.Contains("WinText: Mission Complete!", output);
            int total = (int)Num(output, "Final Score: ");
            // The final score must equal the HUD score plus the time bonus plus the remaining
            // fuel, each read from the last time its label appears.
            Assert.Equal(Num(output, "ScoreText: Score: ") + Num(output, "Time Bonus: ") + Num(output, "Remaining Fuel: "), total);
            int reward = (int)Num(output, "Reward: ");
            // The reward is the total divided by 1000 using integer division, plus the mission's
            // own reward. For example, a total of 18450 gives 18 plus that reward.
            Assert.Equal(total / 1000 + Ship.missionManager.mission.reward, reward);
            Assert.Contains("selected: Next", output);

            // The expected figures mean this total takes the fresh save to level 3, with total -
            // 15000 carried over against a 15000 bar.
            output = s.Run("click Next\nwait 15\nscreen");
            Assert.Contains("LevelText: Level: 3", output);
            Assert.Contains("ExpText: " + (total - 15000) + "/15000", output);
            // Each figure is checked in the file reloaded from disk, so the test covers what was
            // saved and not only the live stats.
            GameSave save = Saved();
            Assert.Equal(reward, save.scrap);
            Assert.Equal(3, save.level);
            Assert.Equal(total - 15000, save.exp);
            Assert.Equal(total, save.highScores.Single(h => h.missionName == "AsteroidEasyGoal").score);
        }
        // Submit while the bar fades between two levels finishes the fill and shows the bar again.
        using (var s = Level("AsteroidEasyGoal")) {
            // The wait of 3.5 seconds after Next lands while the bar is fading between levels. An
            // alpha of 1 afterwards shows that Submit brought the bar back.
            string output = s.Run("wait 30\nclick Next\nwait 3.5\npress Menu Submit\nwait 1\nscreen");
            Assert.Contains("LevelText: Level: 3", output);
            Assert.Contains("ExpText: " + Ship.playerStats.exp + "/15000", output);
            Assert.Equal(1, Object.FindObjectOfType<ExpCanvasScript>().expBar.alpha);
        }
    }

    [Fact]
    public void LevelUpFindsAPartTheUnlockScreenSellsOrRefuses()
    {
        using (var s = Level("AsteroidEasyGoal")) {
            // Two F4 presses bring 200 scrap: enough for the first part found, not for the second.
            string output = s.Run("wait 5\nkey F4\nkey F4\nwait 15\npress Menu Submit\nclick Next\nwait 1\npress Menu Submit\nclick Next\nwait 2\nscreen");
            // The 277 scrap is the 200 from F4 plus this run's reward. Buying the wings for 120
            // leaves the 157 asserted below.
            Assert.Contains("PartText: Delta Wings for 120 Scrap!", output);
            Assert.Contains("Have:  | 277 Scrap", output);
            Assert.Contains("Buy/Text: BUY", output);

            // The second Buy, on the 500-scrap Interceptor with 157 scrap left, is refused. Cancel
            // then leads to the retry screen.
            output = s.Run("click Buy\nwait 2\nscreen\nclick Buy\nclick Cancel\nwait 2\nscreen");
            Assert.Contains("PartText: Interceptor for 500 Scrap!", output);
            Assert.Contains("Buy/Text: Not Enough Scrap", output);
            Assert.Contains("! Buy is not interactable", output);
            Assert.Contains("RetryCanvas/Retry/Text", output);
            GameSave save = Saved();
            Assert.Equal(157, save.scrap);
            PartStatus wing = save.wingParts.Single(p => p.internalName == "wing_delta");
            // A bought part becomes unlocked and leaves the findable pool. A refused part stays
            // locked and can still be found.
            Assert.True(wing.unlocked && !wing.findable);
            PartStatus ship = save.shipParts.Single(p => p.internalName == "ship_interceptor");
            Assert.True(!ship.unlocked && ship.findable);
        }
    }

    [Fact]
    public void RetryReloadsTheLevelAndMenuOpensTheMenuOnTheOverrideScreen()
    {
        using (var s = Level("AsteroidEasyGoal")) {
            // A won run labels the button "Play Again", and Menu is preselected.
            string output = s.Run("wait 20") + ToRetryScreen(s);
            Assert.Contains("Retry/Text: Play Again", output);
            Assert.Contains("selected: Menu", output);

            output = s.Run("click Retry\nwait 6\nwhere 0");
            Assert.Contains("[scene] AsteroidField", output);
            Assert.Contains("[sound] Player startSound", output);
            // A score under 500 six seconds after Retry shows the tally started again from zero.
            Assert.True(Num(output, " score ") < 500);

            // A rock placed 40 units ahead in the ship's path ends this run in a death, so the
            // button reads RETRY this time.
            Ahead(Rock().transform, 40);
            output = s.Run("wait 5") + ToRetryScreen(s);
            Assert.Contains("[analytics] playerDied", output);
            Assert.Contains("Retry/Text: RETRY", output);
            output = s.Run("click Menu\nwait 3\nscreen");
            Assert.Contains("[scene] MenuScene", output);
            // Leaving through Menu must leave the override pref at 0, and the menu opens on the
            // bounty board.
            Assert.Equal(0, PlayerPrefs.GetInt("Menu Override"));
            Assert.Contains("BountyBoard/Title: BOUNTY BOARD", output);
        }
    }

    [Fact]
    public void PauseStopsTheRunAndItsOptionsApply()
    {
        using (var s = Level("AsteroidEasyGoal")) {
            string output = s.Run("wait 6\npress Pause\nwhere 0\nwait 2\nwhere 0\nscreen");
            // Each where command prints one line starting with "ship ". Two equal lines taken 2
            // seconds apart show the ship frozen while paused.
            string[] ships = output.Split('\n').Where(l => l.StartsWith("ship ")).ToArray();
            Assert.Equal(ships[0], ships[1]);
            Assert.Contains("PauseMenu/Title: PAUSED", output);
            Assert.Contains("HUD/Score: ", output);

            output = s.Run("click Options\nwait 1\nclick Gameplay\nwait 1\nclick Hide Score\nclick Apply\nclick Back\nwait 1\nscreen");
            // A line starting with "! " marks a click on a button that is not interactable (see
            // the Buy check above). None must appear along the options path.
            Assert.DoesNotContain("! ", output);
            Assert.Contains("PauseMenu/Title: PAUSED", output);
            Assert.True(SaveLoadManager.optionsFile.hideScore);

            output = s.Run("press Pause\nwait 2\nwhere 0\nscreen");
            // Two seconds of flight after unpausing must add more than 100 to the score read while
            // paused, and with Hide Score applied the HUD score label is gone.
            Assert.True(Num(output, " score ") > Num(ships[0], " score ") + 100);
            Assert.DoesNotContain("PAUSED", output);
            Assert.DoesNotContain("HUD/Score: ", output);
        }
    }

    [Fact]
    public void QuitInThePauseMenuEndsTheProgram()
    {
        // Outside the editor the game ends its own process, so the start program runs apart.
        string data = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        // This process points its data path at the temporary folder and writes the mission prefs
        // there. The child process is given the same folder through --data.
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        LevelScenes.SetMissionPrefs("AsteroidEasyGoal");
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(System.AppContext.BaseDirectory, "Start.dll") + "\" --data \"" + data + "\" --seed 1 --scene AsteroidField") {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        using (Process p = Process.Start(info)) {
            // Closing input gives the child the end of its commands. Output is read to the end
            // before WaitForExit so a full pipe cannot stall both processes.
            p.StandardInput.Write("wait 6\npress Pause\nclick Quit\nwhere 0\nquit\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // The folder is removed before the asserts, so a failing assert still cleans it up.
            Directory.Delete(data, true);
            Assert.Contains("> click Quit", output);
            // No echo of the later where command and a nonzero exit code show that the program
            // ended at Quit.
            Assert.DoesNotContain("> where", output);
            Assert.NotEqual(0, p.ExitCode);
        }
    }

    [Fact]
    public void ChallengesShowTheirBannerAndStatusAndPayOrFail()
    {
        using (var s = Level("AsteroidNormalCollect")) {
            string output = WaitFor(s, "questStartSound") + s.Run("screen");
            Assert.Contains("QuestNotification(Clone)/Text: CHALLENGE: DON'T BARREL ROLL FOR 15 SECONDS", output);
            Assert.Contains("QuestStatus(Clone)/Progress: No Rolls", output);
            output = s.Run("wait 16\nscreen");
            Assert.Contains("Text: CHALLENGE COMPLETE! REWARD: 5 SCRAP AND 500 POINTS!", output);
            // A fresh save starts with no scrap, so 5 is exactly the challenge reward.
            Assert.Equal(5, Ship.playerStats.scrap);

            output = WaitFor(s, "questStartSound") + s.Run("screen");
            Assert.Contains("Text: CHALLENGE: GET 4 PICKUPS", output);
            Assert.Contains("Progress: 0/4", output);
            // One boost pickup moved into the ship's path makes the count 1 of 4. Thirty seconds
            // later the challenge has failed and the scrap is still 5.
            Ahead(Object.FindObjectsOfType<PickUp>().First(p => p.pickUp == PickUp.PickUpType.Boost), 30);
            output = s.Run("wait 1\nscreen\nwait 30\nscreen");
            Assert.Contains("Progress: 1/4", output);
            Assert.Contains("Text: CHALLENGE FAILED", output);
            Assert.Equal(5, Ship.playerStats.scrap);
        }
    }

    [Fact]
    public void PhotoModeMovesTheCameraAndWritesAPhoto()
    {
        using (var s = Level("AsteroidEasyGoal")) {
            // A player started from another folder than its own: the photos go beside its data folder.
            string player = Path.Combine(s.DataDir, "Player");
            // The photos are expected in ScreenShots under Player, which is the parent of this
            // data folder.
            Application.dataPath = Path.Combine(player, "Game_Data");
            string output = s.Run("wait 6\npress Pause\nclick PhotoMode\nwait 1\nscreen");
            Assert.Contains("PhotoCanvas/Resolution: 1920 X 1080", output);
            Assert.DoesNotContain("PAUSED", output);
            output = s.Run("press Camera Resolution Up\npress Camera Resolution Up\npress Camera Resolution Down\nscreen\naxis Horizontal Camera 1\nwait 1\naxis Horizontal Camera 0");
            Assert.Contains("PhotoCanvas/Resolution: 3840 X 2160", output);
            Transform cam = GameObject.Find("PhotoCamera").transform;
            // One second at full Horizontal Camera input moves the camera 10 units along its local
            // x axis.
            Assert.Equal(10f, cam.localPosition.x, 1);
            // Turned round, the camera stops with its 1-unit sphere clear of a rock (radius 5) on its way.
            s.Run("axis Camera Rotation Y 1\nwait 3\naxis Camera Rotation Y 0");
            GameObject rock = Rock();
            // The rock starts 10 units to the camera's right. Moving 10 more would pass through
            // it, so the gap must stay above 5.99, which is the rock radius of 5 plus the camera
            // sphere of 1.
            rock.transform.position = cam.position + cam.right * 10;
            s.Run("axis Horizontal Camera 1\nwait 1\naxis Horizontal Camera 0");
            Assert.True(Vector3.Dot(rock.transform.position - cam.position, cam.right) > 5.99f);

            output = s.Run("press Take Photo\nwait 1\npress Close Camera\nwait 1\nscreen");
            // The path is taken from the log line. "2 times" matches 3840 X 2160 being double 1920
            // X 1080.
            string file = Regex.Match(output, @"Saved screenshot to (.*\.png) at 2 times resolution").Groups[1].Value;
            Assert.True(File.Exists(file));
            Assert.Equal(Path.Combine(player, "ScreenShots"), Path.GetDirectoryName(Path.GetFullPath(file)));
            Assert.Contains("PauseMenu/Title: PAUSED", output);

            // A photo that cannot be written (its folder gone) gives the camera and its instructions back,
            // after its wait or when photo mode is closed and opened again during it.
            Directory.Delete(Path.Combine(player, "ScreenShots"), true);
            // Two instruction lines are expected: one after the failed photo's six-second wait,
            // and one after photo mode is closed and reopened during the second attempt.
            output = s.Run("click PhotoMode\nwait 1\npress Take Photo\nwait 6\nscreen\npress Take Photo\nwait 1\npress Close Camera\nwait 1\nclick PhotoMode\nwait 1\nscreen");
            Assert.DoesNotContain("Saved screenshot", output);
            Assert.Equal(2, Regex.Matches(output, "PhotoCanvas/Instructions").Count);
        }
    }

    [Fact]
    public void DebugKeysF1ToF10()
    {
        using (var s = Level("AsteroidEasyGoal")) {
            s.Run("wait 6");
            // The rock is 40 ahead but 7.5 to the side, so the hit is only a glancing one. The
            // ship takes damage and slows below 70 but survives.
            Ahead(Rock().transform, 40, 7.5f);
            string output = s.Run("wait 1\nwhere 0");
            Assert.Contains("damageSound", output);
            Assert.True(Num(output, " speed ") < 70);
            // After F5 the ship's speed reads 75. After F1 and F2 there is a shield start sound, a
            // speed of 150 and a 2x score multiplier. After F3 and F4 the scrap is 100.
            output = s.Run("key F5\nwait 1\nwhere 0\nkey F1\nkey F2\nwait 1\nwhere 0\nkey F3\nkey F4\nwhere 0\nscreen");
            string[] ships = output.Split('\n').Where(l => l.StartsWith("ship ")).ToArray();
            Assert.Equal(75, Num(ships[0], " speed "));
            Assert.Contains("[sound] Player shieldStartSound", output);
            Assert.Equal(150, Num(ships[1], " speed "));
            Assert.Matches(@"HUD/Score: \d+ 2x", output);
            Assert.Equal(100, Ship.playerStats.scrap);
            float fuel = Num(output, " fuel ");

            // F6 adds fuel, F7 shakes the camera, F8 shows a test notification, F9 turns the ship
            // and F10 restores the heading seen before F9.
            output = s.Run("key F6\nwait 1\nkey F7\nwhere 0\nkey F8\nscreen\nkey F9\nwhere 0\nkey F10\nwhere 0");
            ships = output.Split('\n').Where(l => l.StartsWith("ship ")).ToArray();
            Assert.True(Num(ships[0], " fuel ") > fuel + 5);
            Assert.Contains("camera shake", ships[0]);
            Assert.Contains("Notification1/Text: TEST", output);
            string heading = Regex.Match(ships[0], @"heading \(.*?\)").Value;
            Assert.NotEqual(heading, Regex.Match(ships[1], @"heading \(.*?\)").Value);
            Assert.Equal(heading, Regex.Match(ships[2], @"heading \(.*?\)").Value);
            Assert.True(Ship.GetComponent<DebugCommands>().dirtyCheater);
        }
    }

    [Fact]
    public void MarkersShowTheGoalAndWhatIsInRange()
    {
        using (var s = Level("AsteroidNormalCollect")) {
            string output = s.Run("wait 16\nscreen");
            Vector3 ship = Ship.transform.position;
            float range = Ship.uiCanvas.markerScaleDistance;
            // A marker counts as expected when it is active and within markerScaleDistance of the
            // ship, or when it is an OutOfRange marker at any distance.
            var expected = Object.FindObjectsOfType<MarkerObject>().Where(m => m.isActive)
                .Select(m => new { m.markerType, dist = Vector3.Distance(m.transform.position, ship) })
                .Where(m => m.markerType == UIScript.MarkerType.OutOfRange || m.dist < range).ToList();
            Assert.Contains(expected, m => m.markerType == UIScript.MarkerType.PowerUp);
            Assert.Contains(expected, m => m.markerType == UIScript.MarkerType.Enemy);
            foreach (var type in new[] { UIScript.MarkerType.PowerUp, UIScript.MarkerType.Enemy, UIScript.MarkerType.MainObjective }) {
                string prefab = type == UIScript.MarkerType.PowerUp ? "PowerUpMarker" : type == UIScript.MarkerType.Enemy ? "EnemyMarker" : "ObjectiveMarker";
                // Shown and true distances are both sorted and paired by rank, since a label does
                // not say which object it belongs to. Each pair may differ by 3.
                int[] shown = Regex.Matches(output, prefab + @"\(Clone\)/Distance: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).OrderBy(d => d).ToArray();
                float[] want = expected.Where(m => m.markerType == type).Select(m => m.dist).OrderBy(d => d).ToArray();
                Assert.Equal(want.Length, shown.Length);
                for (int i = 0; i < want.Length; i++) Assert.InRange(shown[i], want[i] - 3, want[i] + 3);
            }
            // A pickup in range switched off and on in one frame, as a recycled pickup is, keeps one marker
            // (its old one removed, not a second one refused).
            GameObject pickup = Object.FindObjectsOfType<MarkerObject>().First(m => m.isActive && m.markerType == UIScript.MarkerType.PowerUp
                && Vector3.Distance(m.transform.position, ship) < range).gameObject;
            pickup.SetActive(false);
            pickup.SetActive(true);
            // After the pickup is switched off and on, the power-up marker count must match the
            // count from before, a short wait later.
            Assert.Equal(Regex.Matches(output, "PowerUpMarker").Count, Regex.Matches(s.Run("wait 0.02\nscreen"), "PowerUpMarker").Count);
            Assert.DoesNotContain("Marker already exists", s.Transcript);
        }
    }

    [Fact]
    public void CameraShakeOutlastsARepeatAndTheFpsReadoutShows()
    {
        using (var s = Level("AsteroidEasyGoal")) {
            // Two F7 presses 0.3 seconds apart. The shake is still on 0.3 seconds after the second
            // press and off by 0.6 seconds after it.
            string output = s.Run("wait 6\nscreen\nkey F7\nwait 0.3\nkey F7\nwait 0.3\nwhere 0\nwait 0.3\nwhere 0");
            // 16.7 ms is 1000 divided by 60 frames a second.
            Assert.Contains("gui: 16.7 ms (60 fps)", output);
            string[] ships = output.Split('\n').Where(l => l.StartsWith("ship ")).ToArray();
            Assert.Contains("camera shake", ships[0]);
            Assert.DoesNotContain("camera shake", ships[1]);
        }
    }

    [Fact]
    public void RandomSpawningScattersByDifficultyAndKeepsObjectsAroundTheShip()
    {
        // Rock, enemy squad and frigate counts grow with difficulty. The pickup count is 12 in
        // both missions.
        foreach (var c in new[] { new { mission = "AsteroidEasyGoal", rocks = 48, enemies = 2, frigates = 1 },
                new { mission = "AsteroidHardSurvive", rocks = 82, enemies = 4, frigates = 2 } }) {
            using (var s = Level(c.mission)) {
                s.Run("wait 1");
                GameObject[] all = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToArray();
                Assert.Equal(c.rocks, all.Count(g => g.name.EndsWith("AsteroidSpawned")));
                Assert.Equal(12, all.Count(g => g.tag == "PickUp" && g.name.EndsWith("Spawned")));
                Assert.Equal(c.enemies, all.Count(g => g.name.StartsWith("MineSquad") && g.name.EndsWith("Spawned")));
                Assert.Equal(c.frigates, all.Count(g => g.name == "Frigate(Clone)"));
            }
        }
        // After 1500 units of flight every rock is still within the spawner's sphere: those left
        // behind were moved back to its edge.
        using (var s = Level("AsteroidHardSurvive")) {
            s.Run("wait 23");
            Assert.False(Ship.isDead);
            GameObject[] rocks = GameObject.FindGameObjectsWithTag("Asteroid");
            Assert.Equal(82, rocks.Length);
            // The spawner's trigger sphere reaches 700 units; a rock exits once it no longer touches it.
            Assert.All(rocks, r => Assert.InRange(Vector3.Distance(r.transform.position, Ship.transform.position), 0f, 701f + 5 * r.transform.lossyScale.x));
        }
    }
}
