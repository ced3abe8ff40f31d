using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The world jobs W02 to W09, each run in its level scene through the start's frame loop.
public class WorldTests
{
    static Session Level(string scene, string mission, int seed = 3)
    {
        return new Session(scene, seed, () => LevelScenes.SetMissionPrefs(mission));
    }

    static List<GameObject> Roots(string name)
    {
        return Host.AllActive().Where(g => g.transform.parent == null && g.name.StartsWith(name)).ToList();
    }

    static Transform Ship { get { return ApplicationManager.player.transform; } }

    static float Hue(Color c)
    {
        float h, s, v;
        Color.RGBToHSV(c, out h, out s, out v);
        return h;
    }

    static float HueGap(float a, float b)
    {
        float d = Mathf.Abs(a - b);
        return d > 0.5f ? 1 - d : d;
    }

    [Fact]
    public void GraveyardChunkGridFollowsTheShip()
    {
        using (var s = Level("ShipGraveyard", "GraveyardEasySurvive")) {
            s.Run("wait 13");
            // 27 chunks on a 150-unit grid round the chunk nearest the ship; the start grid is parked.
            var chunks = Host.AllActive().Where(g => g.GetComponent<ColourRandomiser>() != null || g.GetComponent<FrigateChunkScript>() != null).ToList();
            Vector3 centre = chunks.OrderBy(c => Vector3.Distance(c.transform.position, Ship.position)).First().transform.position;
            Assert.Equal(750, centre.z, 1);
            var cells = chunks.Select(c => (c.transform.position - centre) / 150).Select(v => (Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z))).ToList();
            Assert.Equal(27, cells.Distinct().Count());
            Assert.All(cells, c => Assert.True(Mathf.Abs(c.Item1) <= 1 && Mathf.Abs(c.Item2) <= 1 && Mathf.Abs(c.Item3) <= 1));
            // The difficulty curve has moved on to the medium pool (frigate chunks are medium).
            Assert.Contains(chunks, c => c.name.StartsWith("WreckChunkMedium") || c.name.StartsWith("FrigateChunk"));
            // Level colour away from the ship's hue; each wreck tinted near it; a pickup in each spawner.
            Color level = Object.FindObjectOfType<ChunkManager>().levelColour;
            Assert.True(HueGap(Hue(level), Hue(ApplicationManager.player.textureColour)) >= 0.2f);
            foreach (GameObject c in chunks) {
                foreach (Transform w in c.transform.Cast<Transform>().Where(t => t.name.StartsWith("Obstacle")))
                    Assert.True(HueGap(Hue(w.GetComponent<MeshRenderer>().material.GetColor("_TextureColour")), Hue(level)) <= 0.051f);
                foreach (PickUpSpawner p in c.GetComponentsInChildren<PickUpSpawner>().Where(p => !p.objectiveSpawner))
                    Assert.Equal(1, p.transform.childCount);
            }
            // The next move places chunks at zero scale on the far side; they grow in over a second.
            GameObject grown = null;
            for (int i = 0; i < 120 && grown == null; i++) {
                s.Run("wait 0.05");
                grown = Host.AllActive().FirstOrDefault(g => g.GetComponent<ColourRandomiser>() != null && g.transform.localScale.x < 1);
            }
            Assert.NotNull(grown);
            Assert.Equal(1050, grown.transform.position.z, 1);
            s.Run("wait 1.1");
            Assert.Equal(Vector3.one, grown.transform.localScale);
        }
        // An objective spawner in AlienSpace outside a Collect mission spawns nothing, and is not reset into one.
        using (var s = Level("AlienSpace", "AlienEasyCheckpoint")) {
            s.Run("wait 0.1");
            PickUpSpawner p = new GameObject("ObjectiveSpawner").AddComponent<PickUpSpawner>();
            p.objectiveSpawner = true;
            p.pickUps = Object.FindObjectOfType<RandomSpawning>().objectives;
            s.Run("wait 0.1");
            p.gameObject.BroadcastMessage("ResetPickup", SendMessageOptions.DontRequireReceiver);
            s.Run("wait 0.1");
            Assert.DoesNotContain("[error]", s.Transcript);
            Assert.Equal(0, p.transform.childCount);
        }
    }

    [Fact]
    public void CavesChainTunnelsToTheGoalGate()
    {
        using (var s = Level("CrystalCaves", "CrystalNormalGoal")) {
            s.Run("wait 7");
            // The start tunnel is deleted once the ship enters the next, which has added the one after.
            Assert.Empty(Roots("StartTunnel"));
            var tunnels = Roots("CaveChunk");
            Assert.Equal(2, tunnels.Count);
            foreach (GameObject t in tunnels) {
                Assert.True(t.transform.Find("Medium").gameObject.activeSelf);
                Assert.False(t.transform.Find("Hard").gameObject.activeSelf);
            }
            // Chained end to end along the ship's path, fuel in every other tunnel.
            var all = tunnels.OrderBy(t => t.transform.position.z).ToList();
            Assert.Equal(all[0].transform.position.z + 300, all[1].transform.position.z, 1);
            Assert.NotEqual(all[0].transform.Find("Fuel").gameObject.activeSelf, all[1].transform.Find("Fuel").gameObject.activeSelf);
            // Fog triggers blend towards their presets, also presets with fewer alpha keys than colour keys.
            FogBlender fog = Object.FindObjectOfType<FogBlender>();
            foreach (Gradient g in fog.GradientList) g.alphaKeys = new[] { new GradientAlphaKey(0.2f, 0), new GradientAlphaKey(1, 1) };
            string blended = s.Run("wait 10\nwhere 1 Cave");
            Assert.Matches("fog preset [12]", blended);
            Assert.DoesNotContain("[error]", blended);
            Assert.True(fog.AlphaList[7].time > 0.5f && fog.AlphaList[7].alpha > 0.5f);
            string output = s.Run("wait 11\nwhere 1 Gate\nscreen");
            Assert.Contains("Gate(Clone) [EndGoal]", output);
            Assert.Contains("WinText: Mission Complete!", output);
            // The crystal lights are on near the ship and go out beyond 500 units.
            var lights = Object.FindObjectsOfType<CaveLightScript>().Select(c => c.GetComponent<Light>()).ToList();
            Assert.All(lights, l => Assert.True(l.enabled));
            Ship.position += new Vector3(800, 0, 0);
            s.Run("wait 0.1");
            Assert.All(lights, l => Assert.False(l.enabled));
        }
    }

    [Fact]
    public void AlienCubesBobAndOrbitOnTheSharedTimer()
    {
        using (var s = Level("AlienSpace", "AlienEasyCheckpoint")) {
            string output = s.Run("wait 2");
            var cubes = Object.FindObjectsOfType<AlienCubeScript>().Select(c => c.transform).ToList();
            Assert.NotEmpty(cubes);
            // Over one orbit (6 s, one and a half bobs): the cube farthest ahead bobs along its own up
            // axis and comes back past where it started, and its Cube1 circles it both ways. Positions
            // are taken from the timer, a root that the floating origin moves with the cubes.
            Transform ahead = cubes.OrderBy(c => Camera.main.WorldToScreenPoint(c.position).z).Last();
            Transform timer = GameObject.FindGameObjectWithTag("Timer").transform;
            Vector3 start = ahead.position - timer.position;
            List<float> bob = new List<float>();
            List<Vector3> orbit = new List<Vector3>();
            for (int i = 0; i < 24; i++) {
                output += s.Run("wait 0.25");
                Vector3 moved = ahead.position - timer.position - start;
                Assert.True(moved.magnitude < 0.01f || Vector3.Cross(moved.normalized, ahead.up).magnitude < 0.01f);
                bob.Add(Vector3.Dot(moved, ahead.up));
                orbit.Add(ahead.Find("Cube1").localPosition);
            }
            int far = bob.IndexOf(bob.OrderBy(Mathf.Abs).Last());
            Assert.True(Mathf.Abs(bob[far]) > 1);
            // The curve sets the offset (up to floatAmount either way), so the bob spans no more.
            Assert.True(bob.Max() - bob.Min() <= 2 * ahead.GetComponent<AlienCubeScript>().floatAmount + 0.01f);
            Assert.Contains(bob.Skip(far), b => (bob[far] > 0 ? b : -b) < 0.2f);
            Assert.True(orbit.Max(p => p.y) > 1 && orbit.Min(p => p.y) < -1 && orbit.Max(p => p.z) > 1 && orbit.Min(p => p.z) < -1);

            // Lit in the spawner's colour: its brightness, the hue opposite the ship's within the threshold.
            Color colour = Object.FindObjectOfType<RandomSpawning>().storedColour;
            float opposite = (Hue(ApplicationManager.player.textureColour) + 0.5f) % 1;
            Transform inView = cubes.First(c => Camera.main.WorldToScreenPoint(c.position).z >= 20);
            foreach (Transform c in cubes) {
                Color lit = c.GetComponent<Light>().color;
                Assert.Equal(colour.maxColorComponent, lit.maxColorComponent, 3);
                Assert.True(HueGap(Hue(lit), opposite) <= 0.201f);
                // Cubes 1 and 2 (and 3 and 4) orbit opposite each other, every cube in view in step.
                if (Camera.main.WorldToScreenPoint(c.position).z < 20) continue;
                Vector3 p1 = c.Find("Cube1").localPosition, p3 = c.Find("Cube3").localPosition;
                Assert.Equal(-p1, c.Find("Cube2").localPosition);
                Assert.Equal(-p3, c.Find("Cube4").localPosition);
                Assert.Equal(inView.Find("Cube1").localPosition, p1);
            }
            // The dust spawner adds one a second round its point (8 s in); no DLC obstacles without the list.
            Assert.InRange(Roots("SpaceDust").Count, 7, 9);
            Assert.Contains("[log] DLC: 0", output);
        }
    }

    [Fact]
    public void DlcObstaclesJoinTheAlienCubesWhenTheListIsFilled()
    {
        using (var s = Level("MenuScene", "AlienEasyCheckpoint")) {
            Engine.BuildingAssets = true;
            GameObject block = new GameObject("DLCBlock");
            block.AddComponent<SphereCollider>().radius = 5;
            block.AddComponent<Rigidbody>().isKinematic = true;
            ObstacleScript o = block.AddComponent<ObstacleScript>();
            o.minScale = 2;
            o.maxScale = 3;
            Engine.BuildingAssets = false;
            Assets.ObstacleList.obstacles.Add(o);
            Engine.LoadScene("AlienSpace");
            string output = s.Run("wait 1");
            Assert.Contains("[log] DLC: 1", output);
            Assert.Equal(4, Roots("DLCBlockSpawned").Count);
            Assert.Equal(4, Roots("AlienCubeSpawned").Count);
        }
    }

    [Fact]
    public void FrigateFiresShotsThatExplodePushAndShake()
    {
        using (var s = Level("AsteroidField", "AsteroidEasyGoal")) {
            s.Run("wait 4");
            // The barrels only pitch up (0 to -90): a ship below the frigate is out of their reach.
            Transform frigate = Roots("Frigate")[0].transform;
            frigate.position = Ship.position + Ship.forward * 250 + Ship.up * 40;
            Assert.DoesNotContain("Turret Fire", s.Run("wait 4"));
            frigate.position = Ship.position + Ship.forward * 400 - Ship.up * 40;
            GameObject crate = new GameObject("Crate");
            Rigidbody rb = crate.AddComponent<Rigidbody>();
            rb.useGravity = false;
            crate.AddComponent<SphereCollider>().radius = 1;
            string output = "";
            for (int i = 0; i < 40 && !output.Contains("Shot Explosion"); i++) {
                crate.transform.position = Ship.position + Ship.up * 30;
                output += s.Run("wait 0.1");
            }
            Assert.Contains("[sound] Turret Fire", output);
            Assert.Contains("[sound] Shot Explosion", output);
            Assert.True(rb.velocity.magnitude > 0);
            Assert.Contains("camera shake", s.Run("where 1"));
        }
    }

    [Fact]
    public void MineSquadsFormAcrossThePathAndLinkLasers()
    {
        using (var s = Level("AsteroidField", "AsteroidEasyGoal")) {
            s.Run("wait 4");
            GameObject ring = Roots("MineSquadRing")[0], net = Roots("MineSquadNet")[0];
            // Scattered inside the squad's sphere until the ship comes near.
            Assert.All(ring.GetComponentsInChildren<MineScript>(), m => Assert.True(m.transform.localPosition.magnitude <= 20));
            ring.transform.position = Ship.position + Ship.forward * 200;
            net.transform.position = Ship.position + Ship.forward * 150 + Ship.right * 60;
            string output = s.Run("wait 2");
            Assert.Contains("[sound] Laser Link", output);
            // The ring stands across the ship's path: every mine 18.5 from the centre, in the plane facing the ship.
            MineScript[] mines = ring.GetComponentsInChildren<MineScript>();
            foreach (MineScript m in mines) {
                Vector3 d = m.transform.position - ring.transform.position;
                Assert.Equal(18.5f, d.magnitude, 1);
                Assert.Equal(0, Vector3.Dot(d, ring.transform.forward), 1);
            }
            Assert.True(Vector3.Angle(ring.transform.forward, -Ship.forward) < 30);
            Assert.Equal(mines.Length * (mines.Length - 1) / 2, ring.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("Laser")));
            // The net is a grid 12 apart, each mine linked to its right and upper neighbour.
            int n = net.GetComponentsInChildren<MineScript>().Length, g = Mathf.CeilToInt(Mathf.Sqrt(n));
            int links = Enumerable.Range(0, n).Sum(k => (k + g < n ? 1 : 0) + (k % g < g - 1 && k + 1 < n ? 1 : 0));
            Assert.Equal(links, net.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("Laser")));
        }
    }

    [Fact]
    public void FloatingOriginRecentresTheWorldWhenTheCameraIsFarOut()
    {
        using (var s = Level("ShipGraveyard", "GraveyardEasySurvive")) {
            s.Run("wait 15");
            GameObject manager = Roots("MissionManager")[0];
            Assert.Equal(Vector3.zero, manager.transform.position);
            s.Run("wait 2");
            // Ship and scene moved back together by the camera's offset (just past 1000).
            Vector3 shift = manager.transform.position;
            Assert.InRange(-shift.z, 1000, 1100);
            Assert.InRange(Ship.position.z, 0, 200);
        }
    }

    [Fact]
    public void StarFieldsAreRandomOrReadFromTheCatalogue()
    {
        using (var s = Level("AsteroidField", "AsteroidEasyGoal")) {
            s.Run("wait 0.5");
            Assert.Equal(8000, Roots("StarField")[0].GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        }
        using (var s = Level("AlienSpace", "AlienEasyCheckpoint")) {
            s.Run("wait 0.5");
            int stars = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "stars.csv")).Length - 1;
            Transform field = Roots("StarField")[0].transform;
            Assert.Null(field.GetComponent<MeshFilter>());
            Assert.Equal(4 * stars, field.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            // Quoted fields, and a row without its colour index (mid-gradient), as PAStarField imports them.
            PAStarField[] quoted = PACSVField.CreateStarFieldsFromData("\"RA\",\"Dec\",Mag,ColorIndex\n\"6.752\",-16.72,-1.46,0.00\n18.616,38.78,0.03", 3f, field);
            s.Run("wait 0.1");
            Assert.Equal(8, quoted[0].GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        }
    }

    [Fact]
    public void RandomChunkGenerationFillsItsCube()
    {
        using (var s = Level("AlienSpace", "AlienEasyCheckpoint")) {
            s.Run("wait 0.1");
            Transform chunk = Roots("GeneratedChunk")[0].transform;
            var parts = chunk.Cast<Transform>().ToList();
            Assert.Equal(10, parts.Count(t => t.name == "Debris"));
            Assert.Equal(2, parts.Count(t => t.name == "BigDebris"));
            Assert.Equal(5, parts.Count(t => t.tag == "PickUp"));
            Assert.All(parts, t => Assert.True(Mathf.Max(Mathf.Abs(t.position.x), Mathf.Abs(t.position.y), Mathf.Abs(t.position.z)) <= 400));
            Assert.All(parts.Where(t => t.name == "BigDebris"), t => Assert.InRange(t.localScale.x, 3, 5));
        }
    }
}
