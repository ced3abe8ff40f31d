// Each level's world, made inactive for LevelScenes.Build to wake after the mission manager:
// AsteroidField and AlienSpace spawn with RandomSpawning (asteroids or alien cubes, pickups,
// mine squads, frigates; AlienSpace adds the cube timer, WorldSpawnDuringRun, the DLC obstacle
// list and a RandomChunkGeneration cube), ShipGraveyard with ChunkManager (chunk prefabs in
// Resources folders), CrystalCaves with CaveSpawning (tunnel chunks, lights, fog triggers).
// Also the enemies (frigates with turrets and explosive shots, mine squads) and the star fields.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static partial class LevelScenes
{
    // ---------------------------------------------------------------- AsteroidField, AlienSpace

    // The LevelSpawner: RandomSpawning with its trigger sphere. Its own kinematic body keeps its
    // trigger messages from reaching the ship it is parented to.
    static GameObject Asteroids(MissionManager mm, bool alien)
    {
        GameObject go = Make.Obj("LevelSpawner", null, false);
        go.tag = "LevelSpawner";
        go.AddComponent<SphereCollider>().isTrigger = true;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        RandomSpawning rs = go.AddComponent<RandomSpawning>();
        rs.missionManager = mm;
        rs.numSmallObjectsEasy = 40; rs.numBigObjectsEasy = 8; rs.numPowerupsEasy = 12; rs.numObjectivesEasy = 12; rs.numEnemiesEasy = 2; rs.numFrigatesEasy = 1;
        rs.numSmallObjectsMedium = 55; rs.numBigObjectsMedium = 10; rs.numPowerupsMedium = 12; rs.numObjectivesMedium = 17; rs.numEnemiesMedium = 3; rs.numFrigatesMedium = 1;
        rs.numSmallObjectsHard = 70; rs.numBigObjectsHard = 12; rs.numPowerupsHard = 12; rs.numObjectivesHard = 22; rs.numEnemiesHard = 4; rs.numFrigatesHard = 2;
        rs.spawnRadius = 600;
        rs.playerSpace = 60;
        rs.maxPositionChecksStart = 20;
        rs.maxPositionChecksUpdate = 10;
        rs.maxPositionChecksReplace = 5;
        rs.radiusExpandAmount = 50;
        rs.ObstacleScaleModifier = 1;
        rs.mask = ObstacleMask;
        rs.storedColour = new Color(0.2f, 0.9f, 0.8f);
        rs.hueTime = 10;
        rs.colourThreshold = 0.2f;
        rs.obstacleListDLC = Assets.ObstacleList;
        rs.frigate = Prefab(Frigate);
        rs.powerups = PowerUps();
        rs.objectives = new List<PickUp> { ObjectivePrefab() };
        rs.enemies = new List<GameObject> { Prefab(() => MineSquad(true)), Prefab(() => MineSquad(false)) };
        if (alien) {
            rs.bigObstacles = new List<ObstacleScript> { Prefab(AlienCube) };
            rs.obstacles = new List<ObstacleScript> { Prefab(() => Rock("SmallCrystal", 1, 2)) };
        } else {
            rs.bigObstacles = new List<ObstacleScript> { Prefab(() => Rock("BigAsteroid", 5, 9)) };
            rs.obstacles = new List<ObstacleScript> { Prefab(() => Rock("Asteroid", 1, 3)), Prefab(() => Rock("RoundAsteroid", 1, 2)) };
        }
        return go;
    }

    // An asteroid: kinematic body, sphere of radius 5 scaled by the spawner.
    static ObstacleScript Rock(string name, float min, float max, bool cube = false)
    {
        GameObject go = Make.Obj(name);
        go.tag = "Asteroid";
        go.layer = ObstacleLayer;
        go.AddComponent<MeshRenderer>();
        if (cube) go.AddComponent<BoxCollider>().size = new Vector3(8, 8, 8);
        else go.AddComponent<SphereCollider>().radius = 5;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        ObstacleScript o = go.AddComponent<ObstacleScript>();
        o.minScale = min;
        o.maxScale = max;
        return o;
    }

    // An alien cube: a big obstacle with a light and four orbiting cubes Cube1 to Cube4.
    static ObstacleScript AlienCube()
    {
        ObstacleScript o = Rock("AlienCube", 2, 4, true);
        o.gameObject.AddComponent<Light>();
        AlienCubeScript a = o.gameObject.AddComponent<AlienCubeScript>();
        a.floatAmount = 2;
        a.orbitDistance = 8;
        // Up and back down over the timer's cycle, as the inspector's curves would be, so a cube
        // bobs in place and the small cubes circle it.
        a.floatYCurve = a.orbitPosCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.5f, 0), new Keyframe(0.75f, -1), new Keyframe(1, 0));
        for (int i = 1; i <= 4; i++) Make.Obj("Cube" + i, o.transform).AddComponent<MeshRenderer>();
        return o;
    }

    static IEnumerable<GameObject> AlienWorld(MissionManager mm)
    {
        yield return Asteroids(mm, true);
        GameObject timer = Make.Obj("AlienCubeTimer", null, false);
        timer.tag = "Timer";
        AlienCubeTimer t = timer.AddComponent<AlienCubeTimer>();
        t.floatTime = 4;
        t.orbitTime = 6;
        yield return timer;

        // Drifting dust spawned around a point ahead of the ship's start, one a second.
        GameObject dust = Make.Obj("WorldSpawner", null, false);
        dust.transform.position = new Vector3(0, 0, 400);
        dust.transform.localScale = new Vector3(600, 600, 600);
        WorldSpawnDuringRun w = dust.AddComponent<WorldSpawnDuringRun>();
        w.RateOfSpawn = 1;
        w.ObjectToSpawn = Prefab(() => { GameObject d = Make.Obj("SpaceDust"); d.AddComponent<ParticleSystem>(); return d; });
        yield return dust;

        // A cube of drifting wreckage filled once by RandomChunkGeneration.
        GameObject gen = Make.Obj("ChunkGenerator", null, false);
        RandomChunkGeneration g = gen.AddComponent<RandomChunkGeneration>();
        g.objectHolder = Make.Obj("GeneratedChunk", gen.transform);
        g.ChunkSize = 800;
        g.numSmallObjects = 10;
        g.numBigObjects = 2;
        g.numPowerups = 5;
        g.maxPositionChecksStart = 20;
        g.ObstacleScaleModifier = 1;
        g.mask = ObstacleMask;
        g.obstacles = new List<ObstacleScript> { Prefab(() => Rock("Debris", 1, 2)) };
        g.bigObstacles = new List<ObstacleScript> { Prefab(() => Rock("BigDebris", 3, 5)) };
        g.powerups = PowerUps().ConvertAll(p => p.gameObject);
        yield return gen;
    }

    // ---------------------------------------------------------------- enemies

    // A frigate: box hull, placement sphere (a trigger), two turrets whose barrels hold the shot
    // points; it keeps itself ahead of the ship and fires explosive shots in range.
    static GameObject Frigate()
    {
        GameObject go = Make.Obj("Frigate");
        go.tag = "Enemy";
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>().size = new Vector3(20, 10, 60);
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 40;
        go.AddComponent<AudioSource>();
        Make.Obj("Jet", go.transform).AddComponent<ParticleSystem>();
        ExplosiveShot shot = Prefab(ExplosiveShotPrefab);
        foreach (string name in new[] { "TurretTop", "TurretSide" }) {
            GameObject turret = Make.Obj(name, go.transform);
            turret.transform.localPosition = name == "TurretTop" ? new Vector3(0, 8, 10) : new Vector3(12, 0, -10);
            TurretScript ts = turret.AddComponent<TurretScript>();
            ts.shotPrefab = shot;
            ts.minBaseRotation = -180;
            ts.maxBaseRotation = 180;
            ts.minTurretRotation = -90;
            ts.maxTurretRotation = 0;
            ts.adjustRotationTurret = true;
            GameObject barrel = Make.Obj(name == "TurretTop" ? "Barrel" : "BarrelMini", turret.transform);
            Make.Obj("TurretPoint", barrel.transform).transform.localPosition = new Vector3(0, 0, 3);
        }
        FrigateScript f = go.AddComponent<FrigateScript>();
        f.spawnDistance = 400;
        f.maxDistance = 800;
        f.shotDistance = 300;
        f.mask = ObstacleMask;
        f.shotPrefab = shot.gameObject;
        f.shotDelay = 3;
        f.shotRandomness = 20;
        f.moveAutomatically = true;
        f.positionCheckCount = 20;
        f.shotParticleTop = Prefab(() => Make.Obj("ShotFlashTop").AddComponent<ParticleSystem>());
        f.shotParticleSide = Prefab(() => Make.Obj("ShotFlashSide").AddComponent<ParticleSystem>());
        f.audioProfile = Sounds<FrigateAudioProfile>("Frigate");
        f.audioProfile.turretSounds.Add(Assets.Clip("Turret Fire"));
        MarkerObject m = go.AddComponent<MarkerObject>();
        m.spawnMarkerAtStart = true;
        m.markerType = UIScript.MarkerType.Enemy;
        return go;
    }

    // The shot flies to its target point and explodes into a growing sphere (tag Explosion).
    static ExplosiveShot ExplosiveShotPrefab()
    {
        GameObject go = Make.Obj("ExplosiveShot");
        go.tag = "Explosion";
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        go.AddComponent<AudioSource>();
        Make.Obj("Shot", go.transform).AddComponent<SphereCollider>().radius = 1;
        GameObject sphere = Make.Obj("Sphere", go.transform);
        sphere.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        sphere.AddComponent<SphereCollider>().radius = 1;
        ExplosiveShot s = go.AddComponent<ExplosiveShot>();
        s.speed = 150;
        s.explosionTime = 0.5f;
        s.posPrefab = Make.Obj("ShotTarget");
        s.audioProfile = Sounds<ExplosiveShotAudioProfile>("Shot");
        s.audioProfile.explosionSounds.Add(Assets.Clip("Shot Explosion"));
        return s;
    }

    // A mine squad (ring or net): a trigger sphere the mines scatter in; they form across the
    // ship's path and link with lasers.
    static GameObject MineSquad(bool ring)
    {
        GameObject go = Make.Obj(ring ? "MineSquadRing" : "MineSquadNet");
        go.tag = "Enemy";
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = 20;
        go.AddComponent<AudioSource>();
        MineSquadScript s;
        if (ring) {
            MineSquadRing r = go.AddComponent<MineSquadRing>();
            r.mineCountMin = 4;
            r.mineCountMax = 7;
            s = r;
        } else {
            MineSquadNet n = go.AddComponent<MineSquadNet>();
            n.mineDistance = 12;
            n.mineCountOptions = new List<int> { 4, 6, 9 };
            s = n;
        }
        s.mask = ObstacleMask;
        s.audioProfile = Sounds<AudioProfile>("Laser Link");
        GameObject mine = Make.Obj("Mine");
        mine.tag = "Enemy";
        mine.transform.localScale = new Vector3(2, 2, 2);
        mine.AddComponent<MeshRenderer>();
        mine.AddComponent<SphereCollider>().radius = 1;
        mine.AddComponent<Rigidbody>().useGravity = false;
        mine.AddComponent<MineScript>().mineSpeed = 20;
        s.minePrefab = mine;
        s.minePosPrefab = Make.Obj("MinePosition");
        // The beam grows along the laser's forward: a box of height 2 turned onto the z axis.
        GameObject laser = Make.Obj("Laser");
        laser.tag = "Laser";
        GameObject beam = Make.Obj("Beam", laser.transform);
        beam.tag = "Laser";
        beam.transform.localEulerAngles = new Vector3(90, 0, 0);
        beam.AddComponent<MeshRenderer>();
        BoxCollider bc = beam.AddComponent<BoxCollider>();
        bc.size = new Vector3(1, 2, 1);
        bc.center = new Vector3(0, 1, 0);
        s.laserPrefab = laser;
        MarkerObject m = go.AddComponent<MarkerObject>();
        m.spawnMarkerAtStart = true;
        m.markerType = UIScript.MarkerType.Enemy;
        return go;
    }

    // ---------------------------------------------------------------- ShipGraveyard

    // ChunkManager with its chunk prefabs registered under the Resources folders it loads from.
    static GameObject Graveyard(MissionManager mm)
    {
        GameObject go = Make.Obj("ChunkManager", null, false);
        ChunkManager cm = go.AddComponent<ChunkManager>();
        cm.missionManager = mm;
        cm.FolderPathEasy = "Chunks/Easy";
        cm.FolderPathMedium = "Chunks/Medium";
        cm.FolderPathHard = "Chunks/Hard";
        cm.Difficulty0Chunks = new List<GameObject>();
        cm.Difficulty1Chunks = new List<GameObject>();
        cm.Difficulty2Chunks = new List<GameObject>();
        cm.ChunkTypes = new List<GameObject>();
        cm.ActiveChunks = new List<GameObject>();
        cm.LevelColours = new List<Color>();
        cm.colourThreshold = 0.2f;
        cm.levelColour = new Color(0.8f, 0.35f, 0.3f);
        cm.levelSpawnCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0.1f), new Keyframe(2, 0.2f));

        List<PickUp> powerups = PowerUps();
        PickUp objective = ObjectivePrefab();
        GameObject frigate = Prefab(() => GraveyardFrigateChunk(powerups));
        List<GameObject> all = new List<GameObject> { Prefab(() => Chunk("StartChunk2", 0, 0, powerups, objective)), frigate };
        for (int i = 0; i < 3; i++) {
            all.Add(Prefab(() => Chunk("WreckChunkEasy" + i, 0, 3 + i, powerups, objective)));
            all.Add(Prefab(() => Chunk("WreckChunkMedium" + i, 1, 5 + i, powerups, objective)));
            all.Add(Prefab(() => Chunk("WreckChunkHard" + i, 2, 7 + i, powerups, objective)));
        }
        // Every folder holds every chunk, so each pool can fill a whole grid on its own.
        foreach (string folder in new[] { cm.FolderPathEasy, cm.FolderPathMedium, cm.FolderPathHard })
            foreach (GameObject chunk in all) Engine.AddResource(folder, chunk);
        return go;
    }

    // A 150-unit chunk of wrecks ("Obstacle" children, kept out of the middle lane of the start
    // chunk) with a pickup spawner and an objective spawner.
    static GameObject Chunk(string name, int difficulty, int wrecks, List<PickUp> powerups, PickUp objective)
    {
        GameObject go = Make.Obj(name);
        ColourRandomiser cr = go.AddComponent<ColourRandomiser>();
        cr.difficultyCurve = difficulty;
        cr.hueChangeAmount = 0.05f;
        // Seeded from the name's characters, the same in every process.
        int seed = 0;
        foreach (char ch in name) seed = seed * 31 + ch;
        System.Random r = new System.Random(seed & 0xffff);
        // Each coordinate is at least 22 from the middle, so the lanes along the axes stay clear
        // however ChunkManager turns the copy.
        Func<float> c = () => (r.Next(2) == 0 ? -1 : 1) * (22 + r.Next(40));
        for (int i = 0; i < wrecks; i++) {
            GameObject w = Make.Obj("Obstacle" + i, go.transform);
            w.transform.localPosition = new Vector3(c(), c(), c());
            w.AddComponent<MeshRenderer>();
            w.AddComponent<BoxCollider>().size = new Vector3(8 + r.Next(5), 6, 8 + r.Next(5));
        }
        Spawner("PickUpSpawner", go.transform, new Vector3(25, -25, 20), powerups, false);
        Spawner("ObjectiveSpawner", go.transform, new Vector3(-25, 25, -20), new List<PickUp> { objective }, true);
        return go;
    }

    static void Spawner(string name, Transform parent, Vector3 at, List<PickUp> pickups, bool objective)
    {
        GameObject s = Make.Obj(name, parent);
        s.transform.localPosition = at;
        PickUpSpawner p = s.AddComponent<PickUpSpawner>();
        p.pickUps = pickups;
        p.objectiveSpawner = objective;
    }

    // A chunk holding a frigate that stays where the chunk puts it.
    static GameObject GraveyardFrigateChunk(List<PickUp> powerups)
    {
        GameObject go = Make.Obj("FrigateChunk");
        go.tag = "FrigateChunk";
        go.AddComponent<FrigateChunkScript>().difficultyCurve = 1;
        GameObject f = Frigate();
        f.transform.SetParent(go.transform, false);
        f.transform.localPosition = new Vector3(40, 30, 0);
        f.GetComponent<FrigateScript>().moveAutomatically = false;
        Spawner("PickUpSpawner", go.transform, new Vector3(-30, -30, 0), powerups, false);
        return go;
    }

    // ---------------------------------------------------------------- CrystalCaves

    const float TunnelLength = 300;

    // CaveSpawning (tagged LevelSpawner) with the start tunnel in the scene and the chunk prefabs.
    static IEnumerable<GameObject> Caves(MissionManager mm)
    {
        GameObject start = Tunnel("StartTunnel", false, 0);
        start.SetActive(false);
        start.transform.position = new Vector3(0, 0, -TunnelLength / 2);
        GameObject go = Make.Obj("LevelSpawner", null, false);
        go.tag = "LevelSpawner";
        CaveSpawning cs = go.AddComponent<CaveSpawning>();
        cs.missionManager = mm;
        cs.startTunnel = start;
        cs.chunkCountEasy = 3;
        cs.chunkCountNormal = 5;
        cs.chunkCountHard = 7;
        cs.gate = Prefab(() => { GameObject g = Gate(); g.SetActive(true); return g; });
        cs.caveChunks = new List<GameObject> { start };
        for (int i = 0; i < 3; i++) cs.caveChunks.Add(Prefab(() => Tunnel("CaveChunk" + i, true, i)));
        yield return start;
        yield return go;
    }

    // A straight tunnel 60 wide along +z: four walls, the Exit point at its end, and for the
    // chunks the Entrance trigger (deletes the chunk behind), a spawn trigger half way (adds the
    // next chunk), the Medium/Hard crystals, the Fuel pickups, a crystal light and a fog trigger.
    static GameObject Tunnel(string name, bool chunk, int fog)
    {
        GameObject go = Make.Obj(name);
        Transform t = go.transform;
        float h = TunnelLength / 2;
        Vector3[] walls = { new Vector3(35, 0, h), new Vector3(-35, 0, h), new Vector3(0, 35, h), new Vector3(0, -35, h) };
        foreach (Vector3 w in walls) {
            GameObject wall = Make.Obj("Wall", t);
            wall.transform.localPosition = w;
            wall.AddComponent<MeshRenderer>();
            wall.AddComponent<BoxCollider>().size = w.x != 0 ? new Vector3(10, 80, TunnelLength) : new Vector3(80, 10, TunnelLength);
        }
        Make.Obj("Exit", t).transform.localPosition = new Vector3(0, 0, TunnelLength);
        GameObject light = Make.Obj("CrystalLight", t);
        light.transform.localPosition = new Vector3(0, 25, h);
        light.AddComponent<Light>();
        light.AddComponent<CaveLightScript>();
        if (!chunk) return go;

        GameObject entrance = Make.Obj("Entrance", t);
        entrance.transform.localEulerAngles = new Vector3(0, 180, 0);
        Trigger(entrance, new Vector3(60, 60, 4)).AddComponent<CaveTriggerScript>().entrance = true;
        GameObject spawn = Make.Obj("SpawnTrigger", t);
        spawn.transform.localPosition = new Vector3(0, 0, h);
        Trigger(spawn, new Vector3(60, 60, 4)).AddComponent<CaveTriggerScript>();
        GameObject fogGo = Make.Obj("FogTrigger", t);
        fogGo.transform.localPosition = new Vector3(0, 0, 40);
        FogChangeTrigger f = Trigger(fogGo, new Vector3(60, 60, 4)).AddComponent<FogChangeTrigger>();
        f.FogID = fog;
        f.TransitionSpeed = 2;

        string[] sections = { "Medium", "Hard" };
        for (int s = 0; s < 2; s++) {
            GameObject sec = Make.Obj(sections[s], t, false);
            for (int i = 0; i < 2; i++) {
                GameObject crystal = Make.Obj("Crystal", sec.transform);
                crystal.transform.localPosition = new Vector3(s == 0 ? 18 : -18, i == 0 ? 18 : -18, 100 + 60 * i + 20 * s);
                crystal.AddComponent<MeshRenderer>();
                crystal.AddComponent<BoxCollider>().size = new Vector3(12, 12, 12);
            }
        }
        GameObject fuel = Make.Obj("Fuel", t, false);
        fuel.transform.localPosition = new Vector3(0, 0, 200);
        List<PickUp> fuelPickup = new List<PickUp> { Prefab(() => Pickup("FuelPickup", PickUp.PickUpType.Fuel, 3, 0, "FUEL", UIScript.MarkerType.PowerUp)).GetComponent<PickUp>() };
        Spawner("FuelSpawner", fuel.transform, Vector3.zero, fuelPickup, false);
        return go;
    }

    static GameObject Trigger(GameObject go, Vector3 size)
    {
        BoxCollider c = go.AddComponent<BoxCollider>();
        c.isTrigger = true;
        c.size = size;
        return go;
    }

    /// <summary>
    /// The fog a cave blends: StylizedFog with its FogBlender and three eight-key presets. It rides
    /// on the ship model, the collider tagged Player that meets the fog triggers, so it is added
    /// once the ship has built its model.
    /// </summary>
    public class ShipFog : MonoBehaviour
    {
        void Awake() { FogOnShip(ApplicationManager.player); }
    }

    static void FogOnShip(PlayerScript player)
    {
        Transform model = player.shipModelParent.transform.GetChild(0);
        GameObject go = Make.Obj("Fog", model);
        StylizedFog fog = go.AddComponent<StylizedFog>();
        fog.rampGradient = new Gradient();
        FogBlender b = go.AddComponent<FogBlender>();
        Color[] tints = { new Color(0.3f, 0.1f, 0.5f), new Color(0.1f, 0.4f, 0.5f), new Color(0.5f, 0.2f, 0.1f) };
        foreach (Color c in tints) {
            GradientColorKey[] keys = new GradientColorKey[8];
            GradientAlphaKey[] alphas = new GradientAlphaKey[8];
            for (int i = 0; i < 8; i++) {
                keys[i] = new GradientColorKey(Color.Lerp(c, Color.white, i / 7f), i / 7f);
                alphas[i] = new GradientAlphaKey(i / 7f, i / 7f);
            }
            Gradient g = new Gradient();
            g.SetKeys(keys, alphas);
            b.GradientList.Add(g);
        }
    }

    // ---------------------------------------------------------------- star field

    // A random sky, or (AlienSpace) the sky imported from the star catalogue that the start ships
    // beside itself (start/stars.csv).
    static GameObject StarField(bool csv)
    {
        GameObject go = Make.Obj("StarField", null, false);
        PAStarField f = go.AddComponent<PAStarField>();
        f.starCount = 2000;
        f.colorGradient = Grad(new Color(0.7f, 0.8f, 1f), new Color(1f, 0.9f, 0.7f));
        if (csv) {
            f.mode = PAStarField.GenerationMode.Import;
            f.csvAsset = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stars.csv")));
        }
        return go;
    }
}
