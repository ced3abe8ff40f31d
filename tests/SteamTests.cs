/*
 * Runs boots through Session and checks the "[steam]" lines in the transcript, PlayerPrefs and
 * static state. Three tests start a second Session on the first one's DataDir. That folder is then
 * kept, so the second boot reads back what the first stored: stats and achievements, a leaderboard
 * best, or an edited save. Score pulls a run's score from the line for a given end event. The
 * leaderboard test drives the ship away from the checkpoints to force a fuel death at a known
 * moment, and in the second run presses F4 to mark the player as cheating.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The Steam jobs (S01 to S03) on the Steamworks stand-in, driven through typed commands.
public class SteamTests
{
    static int Score(string output, string ending)
    {
        // Takes the first event name followed by " Score=" and digits. With no match the group is
        // empty and int.Parse throws.
        return int.Parse(Regex.Match(output, ending + @" Score=(\d+)").Groups[1].Value);
    }

    [Fact]
    public void StatsAndAchievementsAreStoredAndReadBackAtTheNextBoot()
    {
        using (var first = new Session(seed: 3)) {
            // Bounty 1 is GraveyardNormalGoal with this seed; the ship flies into the goal gate.
            string output = first.Run("wait 2\npress Menu Submit\nwait 2\nclick Play\nwait 2\nselect Bounty 1\nclick Bounty 1\nwait 3\nclick Next\nwait 30");
            Assert.Equal("GraveyardNormalGoal", PlayerPrefs.GetString("Mission"));
            int score = Score(output, "playerWon");
            Assert.Contains("[steam] achievement BEAT_STAGE_GOAL_1_10", output);
            Assert.DoesNotContain("BEAT_STAGE_HARD_1_7", output);
            Assert.Contains("[steam] stat total_score = " + score, output);
            // The save is written inside a per-user folder under the data folder.
            Assert.True(File.Exists(Path.Combine(first.DataDir, "76561198000000001", "ScrapperGameSave2.gbg")));

            // Passing dataDir makes this Session reuse the folder and leave it in place when
            // disposed. The outer Session then deletes it.
            using (var second = new Session(dataDir: first.DataDir)) {
                second.Run("wait 2");
                Assert.Equal(score, ApplicationManager.totalScore);
                Assert.True(SteamStatsAndAchievements.CheckAchievement("BEAT_STAGE_GOAL_1_10"));
            }
        }
    }

    [Fact]
    public void LeaderboardTakesTheScoreAndNotifiesTheNextRunButNotFromACheater()
    {
        // Steered off the checkpoints, the tank runs dry 10 seconds after the countdown.
        const string SteerAway = "wait 3.5\naxis Horizontal Movement 1\n";
        using (var first = new Session("AlienSpace", 3, () => LevelScenes.SetMissionPrefs("AlienEasyCheckpoint"))) {
            string output = first.Run(SteerAway + "wait 14");
            int score = Score(output, "playerDied");
            Assert.Contains("[steam] leaderboard STAGE_4_CHECKPOINT_EASY found", first.Transcript);
            Assert.Contains("[steam] leaderboard STAGE_4_CHECKPOINT_EASY upload " + score, output);
            Assert.Equal(score, SteamFunctions.entries.Single().m_nScore);

            using (var second = new Session("AlienSpace", 3, dataDir: first.DataDir)) {
                // F4 marks the second run as cheating. The notification still compares against the
                // first run's best, but no upload may follow.
                output = second.Run(SteerAway + "key F4\nwait 4\nscreen\nwait 10");
                Assert.Matches(@"Notification1/Text: \d+ POINTS TO PERSONAL BEST!", output);
                Assert.Contains("[log] You're lousy!", output);
                Assert.DoesNotContain("upload", output);
            }
        }
    }

    [Fact]
    public void TheBountyBoardNeverOffersTheDlcMission()
    {
        using (var first = new Session("MenuScene")) {
            first.Run("wait 0.5");
            // A save whose board still holds the DLC mission, with scrap for four shuffles.
            PlayerSaveData stats = Object.FindObjectOfType<PlayerSaveData>();
            SaveLoadManager.LoadGame(stats);
            stats.scrap = 200;
            stats.missionNames.Clear();
            stats.missionNames.Add("BlockadeNormalGoal");
            SaveLoadManager.SaveGame(stats);

            using (var second = new Session("MenuScene", dataDir: first.DataDir)) {
                // The save has 200 scrap and the test asserts HAVE: 0 SCRAP after four shuffles,
                // so each shuffle costs 50. The first screen, before any shuffle, must not show
                // the DLC mission either.
                string output = second.Run("wait 0.5\nscreen" + string.Concat(Enumerable.Repeat("\nclick Shuffle\nwait 1.5\nscreen", 4)));
                Assert.Contains("HAVE: 0 SCRAP", output);
                Assert.DoesNotContain("BLOCKADE", output);
            }
        }
    }
}
