/*
 * Plays runs in the level scenes through Session command scripts. Each run sets its mission with
 * LevelScenes.SetMissionPrefs before boot, moves objects onto the ship's path, and reads back
 * `where`, `screen` and the log. The helpers place objects relative to the ship's current position
 * and facing and take pickups and rocks from those the level holds. They also load mission assets
 * from Resources, so a test can shorten a mission's target before the run reads it. Most runs wait
 * 3.5 s first, since the countdown reaches GO at about 3.3 s and the ship does not steer before
 * it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// A run in a level scene (R01-R10) and issue 7's slip 2. Objects are put on the ship's path as a
// level would hold them; the ship flies into them through the frame loop.
public class RunTests
{
    /// <summary>
    /// The player the ApplicationManager holds for the running level.
    /// </summary>
    static PlayerScript Ship { get { return ApplicationManager.player; } }

    /// <summary>
    /// Places the component distance ahead along the ship's forward and optionally to its right,
    /// e.g. Ahead(rock, 40, 7.5f) puts a rock 40 ahead and 7.5 to the side.
    /// </summary>
    static void Ahead(Component c, float distance, float right = 0)
    {
        Transform t = Ship.transform;
        c.transform.position = t.position + t.forward * distance + t.right * right;
    }

    // A pickup of the level's spawner, placed in the scene.
    static PickUp NewPickup(PickUp.PickUpType type)
    {
        // A copy of the spawner's prefab of that type, so the level's own pickups stay where they
        // are.
        return Object.Instantiate(Object.FindObjectOfType<RandomSpawning>().powerups.First(p => p.pickUp == type));
    }

    static ObstacleScript[] Rocks(int count)
    {
        // Rocks already in the level, tagged Asteroid; unit scale gives them the same size
        // whatever the level set.
        ObstacleScript[] rocks = Object.FindObjectsOfType<ObstacleScript>().Where(o => o.tag == "Asteroid").Take(count).ToArray();
        foreach (ObstacleScript r in rocks) r.transform.localScale = Vector3.one;
        return rocks;
    }

    static Mission MissionAsset(string name)
    {
        // All mission assets in Resources/Missions, picked by asset name; editing the returned
        // asset changes what the run reads.
        return Resources.LoadAll("Missions").Cast<Mission>().First(m => m.name == name);
    }

    // The "speed N" of the last `where` line.
    static string Speed(string output)
    {
        // The number after the last "speed " in the output, kept as text so "75" compares exactly.
        return Regex.Matches(output, @"speed ([\d.]+)").Last().Groups[1].Value;
    }

    [Fact]
    public void MissionSetUpBuildsTheShipFromTheChosenParts()
    {
        // A fresh directory shared by both sessions and deleted in the finally, even when an
        // assertion fails.
        string data = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        try {
            using (var s = new Session("AsteroidField", dataDir: data, beforeBoot: () => {
                // Hull 2 and wings 2 are chosen but not yet bought.
                LevelScenes.SetMissionPrefs("AsteroidNormalCollect", ship: 2, wing: 2);
                PlayerPrefs.SetFloat("PlayerColourR", 1f);
                PlayerPrefs.SetFloat("PlayerColourG", 0f);
                PlayerPrefs.SetFloat("PlayerColourB", 0f);
                PlayerPrefs.SetFloat("PlayerColourA", 1f);
            })) {
                string output = s.Run("wait 0.5\nwhere 0\nscreen");
                // The mission's log line is checked in the whole transcript, not in this command's
                // output.
                Assert.Contains("[log] STAGE_1_COLLECT_NORMAL", s.Transcript);
                Assert.Contains("ObjectiveMarker(Clone)", output);
                // A collect mission has no goal gate.
                Assert.Null(Host.FindActive("Gate"));
                // Parts not bought yet: the first hull, wings and engine (1 speed each: 60 + 15).
                Assert.Equal("Scout", Ship.GetComponentInChildren<ShipPart>().displayName);
                Assert.Equal("75", Speed(output));
                // Unlocking every part in the saved stats lets the second start build the chosen
                // ship.
                SaveLoadManager.UnlockAllShips(Ship.playerStats);
            }
            using (var s = new Session("AsteroidField", dataDir: data)) {
                string output = s.Run("wait 0.5\nwhere 0");
                ShipPart hull = Ship.GetComponentInChildren<ShipPart>();
                Assert.Equal("Interceptor", hull.displayName);
                // The bought hull and wings give 90 instead of 75.
                Assert.Equal("90", Speed(output));
                // The red set before the first boot still reaches the hull at the second.
                Assert.Equal(Color.red, hull.GetComponent<MeshRenderer>().material.GetColor("_TextureColour"));
            }
        } finally {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void CountdownRunsToGoBeforeTheShipSteers()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidEasyGoal"))) {
            // The turn axis is held from the start, yet the heading stays fixed until GO; a screen
            // dump each second reads the count.
            string output = s.Run("axis Horizontal Movement 1\nwait 0.5\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwhere 0\nwait 0.8\nscreen\nwhere 0");
            string[] counts = Regex.Matches(output, "StartText: (.*)").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "3", "2", "1", "GO!" }, counts);
            // Before GO the ship sits at (0, 0, 50) facing +z.
            Assert.Contains("ship (0, 0, 50) heading (0, 0, 1)", output);
            Assert.Contains("[sound] Player startSound", output);
            // After GO the held axis has turned the ship.
            Assert.DoesNotContain("heading (0, 0, 1)", output.Substring(output.IndexOf("GO!")));
        }
    }

    [Fact]
    public void SteeringTurnsTheShipWhileScoreGrowsAndFuelDrains()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidHardSurvive"))) {
            // Half a second of full stick up, then 2 s with the stick centred.
            string output = s.Run("wait 3.5\nscreen\naxis Vertical Movement 1\nwait 0.5\naxis Vertical Movement 0\nwait 2\nwhere 0\nscreen");
            // Invert Y is on by default: the stick up pitches the nose down.
            Assert.Contains("heading (0, -0.5, 0.9)", output);
            Assert.Contains("fuel 394 score 223.8", output);
            Assert.Contains("SurviveTimer: 119 Seconds Left", output);
            Assert.Contains("HUD/Score: 223", output);
            // The HUD's fuel bar empties as the tank drains.
            Assert.Equal(new[] { "HUDCanvas/HUD/FuelContainer/FuelBar: [fill 1.00]", "HUDCanvas/HUD/FuelContainer/FuelBar: [fill 0.99]" },
                output.Split('\n').Where(l => l.Contains("FuelBar")));
            // With invert off the same stick pitches the other way, so half a second up brings the
            // nose back to (0, 0, 1).
            SaveLoadManager.optionsFile.invertY = false;
            output = s.Run("axis Vertical Movement 1\nwait 0.5\naxis Vertical Movement 0\nwait 0.1\nwhere 0\nscreen");
            Assert.Contains("heading (0, 0, 1)", output);
            // The timer has gone from 119 to 116 between the two dumps.
            Assert.Contains("SurviveTimer: 116 Seconds Left", output);
        }
    }

    [Fact]
    public void BarrelRollsMoveTheShipInFourDirections()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidEasyGoal"))) {
            s.Run("wait 3.5");
            foreach (string dir in new[] { "Left", "Right", "Up", "Down" }) {
                Vector3 before = Ship.transform.position;
                // Each roll is held 0.2 s, then given 1 s to finish.
                string output = s.Run("hold Barrel Roll " + dir + " 0.2\nwait 1");
                Vector3 moved = Ship.transform.position - before;
                Assert.Contains("[sound] Player barrelRollSound", output);
                Vector3 side = dir == "Left" ? Vector3.left : dir == "Right" ? Vector3.right : dir == "Up" ? Vector3.up : Vector3.down;
                // Each roll moves the ship 11 to 13 units toward its side.
                Assert.InRange(Vector3.Dot(moved, side), 11f, 13f);
            }
        }
    }

    [Fact]
    public void PickupsTakeEffectWithTheirPopups()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidEasyGoal"))) {
            s.Run("wait 3.5");
            PickUp.PickUpType[] order = { PickUp.PickUpType.Shields, PickUp.PickUpType.Multiplier, PickUp.PickUpType.Scrap,
                PickUp.PickUpType.Repair, PickUp.PickUpType.Fuel, PickUp.PickUpType.Boost };
            // Pickups 75 apart from 40 ahead: at 40, 115, 190, 265, 340 and 415.
            for (int i = 0; i < order.Length; i++) Ahead(NewPickup(order[i]), 40 + 75 * i);
            // Screen dumps about a second apart, one for each pickup's popup.
            string output = s.Run("wait 0.7\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwhere 0\nwait 1\nscreen\nwait 1\nwhere 0");
            Assert.Contains("ShieldPickupText(Clone): SHIELD", output);
            Assert.Contains("MultiplierPickupText(Clone): MULTIPLIER", output);
            // The multiplier adds a 2x mark to the score shown.
            Assert.Contains("HUD/Score: 182 2x", output);
            // The multiplier timer bar drains from 0.98 to 0.88 between dumps.
            Assert.True(output.IndexOf("HUD/MultiplierTimer: [fill 0.98]") < output.IndexOf("HUD/MultiplierTimer: [fill 0.88]"));
            Assert.Contains("ScrapPickupText(Clone): +10 SCRAP | +200 POINTS", output);
            // The scrap lands in the player's stats, not only in the popup.
            Assert.Equal(10, Ship.playerStats.scrap);
            // Nothing to repair: points instead.
            Assert.Contains("RepairPickupText(Clone): +200 POINTS", output);
            Assert.Contains("FuelPickupText(Clone): FUEL", output);
            Assert.Contains("fuel 399.6", output);
            Assert.Contains("BoostPickupText(Clone): BOOST", output);
            // Boost raises the speed to 150 from the 75 the starting parts give.
            Assert.Equal("150", Speed(output));
        }
    }

    [Fact]
    public void CollectMissionIsWonAtItsCount()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidNormalCollect"))) {
            // A count of 3 shortens the mission, and the run reads the edited asset.
            MissionAsset("AsteroidNormalCollect").collectCount = 3;
            s.Run("wait 3.5");
            PickUp[] objectives = Object.FindObjectsOfType<PickUp>().Where(p => p.pickUp == PickUp.PickUpType.Objective).Take(3).ToArray();
            // Three objectives placed 40, 80 and 120 ahead.
            for (int i = 0; i < 3; i++) Ahead(objectives[i], 40 + 40 * i);
            string output = s.Run("wait 1.3\nscreen");
            // After 1.3 s two are taken and there is no win yet.
            Assert.Contains("ObjectivePickupText(Clone): 2/3", output);
            Assert.DoesNotContain("playerWon", output);
            // The third follows, then the win screen after the delay.
            output = s.Run("wait 0.4\nscreen\nwait 5.2\nscreen");
            Assert.Contains("ObjectivePickupText(Clone): 3/3", output);
            Assert.Contains("[analytics] playerWon", output);
            Assert.Contains("WinText: Mission Complete!", output);
        }
    }

    [Fact]
    public void CheckpointMissionIsWonAtItsCountAndLostOnAnEmptyTank()
    {
        using (var s = new Session("AlienSpace", beforeBoot: () => LevelScenes.SetMissionPrefs("AlienEasyCheckpoint"))) {
            // Two checkpoints now win the run.
            MissionAsset("AlienEasyCheckpoint").checkpointCount = 2;
            // The first checkpoint is placed 300 ahead; passing it refuels the tank.
            string output = s.Run("wait 3.1\nwhere 1 Checkpoint\nwait 4\nscreen\nwhere 0");
            // After 3.1 s the first checkpoint lies at z 293.8, in line with the ship.
            Assert.Contains("Checkpoint(Clone) [PickUp] at (0, 0, 293.8)", output);
            Assert.Contains("CheckpointText(Clone): 1/2", output);
            Assert.Contains("fuel 390.2", output);
            // The second checkpoint, the one not yet collected, is moved 40 ahead.
            Ahead(Object.FindObjectsOfType<PickUp>().Single(p => p.pickUp == PickUp.PickUpType.Checkpoint && !p.collected), 40);
            output = s.Run("wait 1\nscreen\nwait 5\nscreen");
            Assert.Contains("CheckpointText(Clone): 2/2", output);
            Assert.Contains("WinText: Mission Complete!", output);
        }
        using (var s = new Session("AlienSpace", beforeBoot: () => LevelScenes.SetMissionPrefs("AlienEasyCheckpoint"))) {
            s.Run("wait 3.1");
            // Moving the only checkpoint 200 to the side makes the ship miss it, so the tank runs
            // dry.
            Object.FindObjectsOfType<PickUp>().Single(p => p.pickUp == PickUp.PickUpType.Checkpoint).transform.position += Vector3.right * 200;
            // 400 fuel at 40 a second.
            string output = s.Run("wait 9.9\nwhere 0\nwait 5.2\nscreen");
            // The death is reported once.
            Assert.Single(Regex.Matches(output, "playerDied"));
            // After 9.9 s the where line still shows fuel beginning with 4, before the death
            // appears.
            Assert.True(output.IndexOf("fuel 4") < output.IndexOf("playerDied"));
            Assert.Contains("WinText: Out Of Fuel", output);
        }
    }

    [Fact]
    public void SurviveMissionChosenOnTheBountyBoardIsWonAtTheTime()
    {
        using (var s = new Session()) {
            // Ten seconds instead of the mission's own time, set before the menu picks it.
            MissionAsset("AsteroidHardSurvive").surviveTime = 10;
            // The mission is chosen on the board and started with Next; by the dump 9 s remain.
            string output = s.Run("wait 2\npress Menu Submit\nwait 2\nclick Play\nwait 2\nselect Bounty 2\nclick Bounty 2\nwait 3\nclick Next\nwait 5\nscreen");
            Assert.Contains("[scene] AsteroidField", output);
            Assert.Contains("[log] STAGE_1_SURVIVE_HARD", output);
            Assert.Contains("SurviveTimer: 9 Seconds Left", output);
            Assert.DoesNotContain("playerWon", output);
            // Ten more seconds reach 0 and the win.
            output = s.Run("wait 10\nscreen\nwait 5\nscreen");
            Assert.Contains("[analytics] playerWon", output);
            Assert.Contains("Mission=Survive", output);
            Assert.Contains("SurviveTimer: 0 Seconds Left", output);
            Assert.Contains("WinText: Mission Complete!", output);
        }
    }

    [Fact]
    public void GoalMissionIsWonAtTheGate()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidEasyGoal"))) {
            string output = s.Run("wait 4\nscreen\nwait 14\nwait 5\nscreen");
            // At 4 s the marker reads 865, and the win follows within the next 19 s.
            Assert.Contains("ObjectiveMarker(Clone)/Distance: 865", output);
            Assert.Contains("[analytics] playerWon", output);
            Assert.Contains("Mission=Goal", output);
            Assert.Contains("WinText: Mission Complete!", output);
        }
    }

    [Fact]
    public void ShieldTakesAHitWingBreaksOffAndIsRepairedCrashEndsTheRun()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidEasyGoal"))) {
            s.Run("wait 3.5");
            // Three rocks from the level at unit scale.
            ObstacleScript[] rocks = Rocks(3);
            // A shield at 30 and a rock at 100: the shield takes the hit and the run goes on.
            Ahead(NewPickup(PickUp.PickUpType.Shields), 30);
            Ahead(rocks[0], 100);
            string output = s.Run("wait 2\nwhere 0");
            Assert.Contains("[sound] Player shieldEndSound", output);
            Assert.DoesNotContain("run over", output);
            // A rock 7.5 to the right clips a wing, which breaks off and drops the speed from 75
            // to 60.
            Ahead(rocks[1], 40, 7.5f);
            output = s.Run("wait 2\nwhere 0");
            Assert.Contains("[sound] Player damageSound", output);
            Assert.Equal("60", Speed(output));
            // A repair at 30 restores the wing and the 75.
            Ahead(NewPickup(PickUp.PickUpType.Repair), 30);
            output = s.Run("wait 0.7\nscreen\nwait 1\nwhere 0");
            Assert.Contains("RepairPickupText(Clone): REPAIR", output);
            Assert.Equal("75", Speed(output));
            // A rock dead ahead ends the run.
            Ahead(rocks[2], 40);
            output = s.Run("wait 1\nwhere 0\nwait 4\nscreen");
            Assert.Contains("[sound] Player explosionSound", output);
            Assert.Contains("(run over)", output);
            Assert.Contains("WinText: You Crashed!", output);
        }
    }

    // Issue 7, slip 2: each checkpoint ends on a clear candidate in front of the camera.
    [Fact]
    public void CheckpointsArePlacedClearAndInView()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidEasyGoal"))) {
            s.Run("wait 3.5");
            // A fixed seed makes the 20 placements repeat.
            Random.InitState(5);
            // Twenty placements from the same ship position.
            for (int i = 0; i < 20; i++) Ship.PlaceCheckPoint(false);
            PickUp[] checkpoints = Object.FindObjectsOfType<PickUp>().Where(p => p.pickUp == PickUp.PickUpType.Checkpoint).ToArray();
            Assert.Equal(20, checkpoints.Count());
            foreach (PickUp c in checkpoints) {
                // A screen z below 0 would be behind the camera.
                Assert.True(Camera.main.WorldToScreenPoint(c.transform.position).z >= 0, "behind the camera: " + c.transform.position);
                // No collider in the checkpoint mask, triggers included, may lie within 15 of any
                // checkpoint.
                Assert.False(Physics.CheckSphere(c.transform.position, 15f, Ship.checkpointMask, QueryTriggerInteraction.Collide));
            }
        }
    }
}
