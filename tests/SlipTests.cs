/*
 * Two checks. The first builds a mine squad prefab by hand and replays the random draws it will
 * make so that every candidate point of its first mine is blocked. The second boots a level, holds
 * pitch for a second, releases it and reads the ship's private turn value by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The three slips of the run code: each test fails on the first commit's code.
public class SlipTests
{
    [Fact]
    public void MineSquadKeepsSpawningAfterOneMineFindsNoFreePoint()
    {
        Engine.Reset();
        // The mine and the squad are built as templates while this flag is set. It is cleared
        // before the blockers and the instance are created.
        Engine.BuildingAssets = true;
        GameObject mine = new GameObject("Mine");
        mine.AddComponent<MineScript>();
        GameObject squadPrefab = new GameObject("Squad");
        SphereCollider area = squadPrefab.AddComponent<SphereCollider>();
        area.radius = 50f;
        area.isTrigger = true;
        MineSquadRing ring = squadPrefab.AddComponent<MineSquadRing>();
        ring.minePrefab = mine;
        ring.mineCountMin = 3;
        ring.mineCountMax = 3;
        ring.mask = 1;
        Engine.BuildingAssets = false;

        // Every point the first mine draws (101 of them) is blocked; the later mines' are free.
        Random.InitState(7);
        // The flag is cleared before the blockers and the instance are created.
        Random.Range(3, 4);
        Vector3[] firstMinePoints = Enumerable.Range(0, 101).Select(i => Random.insideUnitSphere * 50f).ToArray();
        foreach (Vector3 p in firstMinePoints) {
            GameObject blocker = new GameObject("Blocker");
            blocker.transform.position = p;
            blocker.AddComponent<SphereCollider>().radius = 0.6f;
        }
        // Reseeding with 7 makes the squad's Instantiate draw the same sequence the blockers were
        // placed from.
        Random.InitState(7);
        GameObject squad = Object.Instantiate(squadPrefab, Vector3.zero, Quaternion.identity);

        string[] mines = Enumerable.Range(0, squad.transform.childCount).Select(i => squad.transform.GetChild(i).name).ToArray();
        // Two children, Mine1 and Mine2, show that the squad went on after its first mine found no
        // free point.
        Assert.Equal(new[] { "Mine1", "Mine2" }, mines);
    }

    [Fact]
    public void ReleasingPitchStoresThePitchRateForItsEaseOut()
    {
        using (var s = new Session("AsteroidField", beforeBoot: () => LevelScenes.SetMissionPrefs("AsteroidEasyGoal"))) {
            s.Run("wait 4\naxis Vertical Movement 1\nwait 1\naxis Vertical Movement 0\nwait 0.05");
            // The private field is read by reflection 0.05 seconds after the stick is released. It
            // must still be above 0.5 in magnitude, so the ease-out starts from the held pitch
            // rate.
            float turnAmountY = (float)typeof(ShipScript).GetField("turnAmountY", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ApplicationManager.player);
            Assert.True(System.Math.Abs(turnAmountY) > 0.5f, "turnAmountY " + turnAmountY);
        }
    }
}
