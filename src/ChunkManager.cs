/*
 * Builds an endless level as a 3×3×3 grid of 150-unit chunks centred on the chunk nearest the
 * ship, reusing pooled instances instead of creating new ones. Start loads the prefabs for the
 * mission's difficulty, picks a level colour, fills the pools, then places the start chunk and its
 * first grid. Each frame CheckPlayerChunk looks for an active chunk closer to the ship. When it
 * finds one it recentres there: DeleteChunk parks chunks two or more chunk sizes away back in
 * their pools, and MoveWorld fills the empty grid cells from the pool chosen by the current
 * keyframe of levelSpawnCurve, after which ChangeDifficulty may advance that keyframe.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChunkManager : MonoBehaviour
{
    //Lists all the chunks for the level around the player
    public List<GameObject> Difficulty0Chunks;
    public List<GameObject> Difficulty1Chunks;
    public List<GameObject> Difficulty2Chunks;
    /// <summary>
    /// Filled in Start with every prefab loaded from FolderPath; SpawnAllChunks makes ten instances
    /// of each.
    /// </summary>
    public List<GameObject> ChunkTypes;
    /// <summary>
    /// Chunks currently placed in the level; only these are checked against the ship's position.
    /// </summary>
    public List<GameObject> ActiveChunks;
    public List<Color> LevelColours;
    /// <summary>
    /// Smallest hue distance, measured round the colour wheel, allowed between the level colour and
    /// the ship colour. Two hues can be at most 0.5 apart, so with this capped at 0.4
    /// SetLevelColour's loop always has hues to find.
    /// </summary>
    [Range(0f, 0.4f)]
    public float colourThreshold;
    /// <summary>
    /// MoveWorld only handles keyframe values 0, 0.1 and 0.2, each picking one difficulty pool;
    /// ChangeDifficulty steps through the keyframes in order rather than sampling the curve by
    /// time.
    /// </summary>
    public AnimationCurve levelSpawnCurve;
    public float ScaleTimeInSeconds = 1f;

    //The start chunk that the player begins on
    public GameObject StartChunk;
    //The player's ship
    public GameObject PlayerShip;
    //The difficulty of the level
    public int Difficulty;
    //Where the world is relative to the player
    public Vector3 PlayerChunkPos = Vector3.zero;
    /// <summary>
    /// Read once in Start for the difficulty that picks the prefab folder.
    /// </summary>
    public MissionManager missionManager;

    /// <summary>
    /// Resources folder paths for difficulties 0, 1 and 2; any other difficulty falls back to the
    /// hard folder.
    /// </summary>
    public string FolderPathEasy;
    public string FolderPathMedium;
    public string FolderPathHard;

    //The folder path for where the obstacles are kept
    private string FolderPath;

    //The chunk size must be equal to the same sapcings between the obstacles
    private float chunkSize = 150f;

    //The chunk the player is nearest to, is updated as the player moves through the world
    GameObject playerCurrentChunk;

    /// <summary>
    /// SetLevelColour replaces only the hue, so the saturation and brightness set here are kept.
    /// ColourRandomiser reads this when each chunk first becomes active, so it must be set before
    /// any chunk is activated.
    /// </summary>
    public Color levelColour;

    /// <summary>
    /// The keyframe of levelSpawnCurve in use; its value picks the pool in MoveWorld.
    /// </summary>
    Keyframe currentKey;
    PlayerScript player;

    //Added to the curve keyframe when needed, starts at 0
    int currentKeyIndex;

    //The distance between the closest chunk center and the ship
    float distanceFromChunkToPlayer;

    /// <summary>
    /// Set while checking one grid cell when an active chunk already sits exactly at that position,
    /// so the cell is not filled twice; reset after every cell.
    /// </summary>
    bool spawn;
    bool chosenFirstChunk;

    // Use this for initialization
    void Start()
    {
        // SetLevelColour needs the player's texture colour, so the player is fetched before it
        // runs.
        player = ApplicationManager.player;

        //Set level difficulty by Difficulty 
        int Difficulty = missionManager.difficulty;

        // currentKeyIndex is 0 here, so the level begins at the curve's first keyframe.
        currentKey = levelSpawnCurve.keys[currentKeyIndex];

        switch (Difficulty)
        {
            case (0):
                {
                    FolderPath = FolderPathEasy;
                    break;
                }
            case (1):
                {
                    FolderPath = FolderPathMedium;
                    break;
                }
            case (2):
                {
                    FolderPath = FolderPathHard;
                    break;
                }
            default:
                {
                    Debug.Log("Difficulty was set to " + Difficulty + ", that shoudn't happen");
                    FolderPath = FolderPathHard;
                    break;
                }
        }

        //Load all the prefabs at the path FolderPath and adds them to the list ChunkTypes
        var resources = Resources.LoadAll(FolderPath, typeof(GameObject));
        // Any loaded prefab sitting at the origin becomes the provisional current chunk until
        // SpawnFirstWorld replaces it with a placed instance.
        foreach (UnityEngine.Object r in resources)
        {
            ChunkTypes.Add(r as GameObject);

            if ((r as GameObject).transform.position == Vector3.zero)
            {
                playerCurrentChunk = r as GameObject;
            }
        }

        // Order matters: the colour is set before any chunk can become active, the pools must
        // exist before SpawnFirstWorld draws from them, and PlayerShip is looked up before the
        // first Update uses it.
        SetLevelColour();

        SpawnAllChunks();
        SpawnFirstWorld();

        PlayerShip = GameObject.FindWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        CheckPlayerChunk();
    }

    /// <summary>
    /// Draws random hues until one is at least colourThreshold from the ship's hue around the
    /// colour wheel. A raw gap over 0.5 is folded back: ship hue 0.9 and random hue 0.1 give a gap
    /// of 0.8, which becomes 0.2, since the hues are only 0.2 apart going through 1.
    /// </summary>
    void SetLevelColour()
    {
        float randomHue = 0f, h = 0f, s = 0f, v = 0f, ph = 0f, ps = 0f, pv = 0f;

        Color.RGBToHSV(levelColour, out h, out s, out v);
        Color.RGBToHSV(player.textureColour, out ph, out ps, out pv);
        float differenceAbsolute = 0f;
        do
        {
            randomHue = Random.Range(0f, 1f);
            differenceAbsolute = Mathf.Abs(randomHue - ph);
            if (differenceAbsolute > 0.5f) differenceAbsolute = 1f - differenceAbsolute;
        }
        while (differenceAbsolute < colourThreshold);
        // Only the hue is new; saturation and brightness come from the levelColour set in the
        // inspector.
        levelColour = Color.HSVToRGB(randomHue, s, v);

    }

    //Create one of each chunk, then moves them out of view of the player. They are then set false, then when they are needed
    //the chunk then moves to where it's needed and turns on again
    void SpawnAllChunks()
    {
        //Instantiates prefab pools of all the different chunks and sets them to be moved in the generation area
        //This way, it saves instantiating new chunks, causing major lag when trying to make new chunks for the world
        for (int x = 0; x < ChunkTypes.Count; x++)
        {
            // Ten instances per prefab make up the whole supply; no chunk is instantiated after
            // this.
            for (int i = 0; i < 10; i++)
            {
                // Parked chunks sit at 10000 on each axis, on layer 9, with colliders off and the
                // object inactive; DeleteChunk returns chunks to this same state.
                GameObject chunk = Instantiate(ChunkTypes[x], new Vector3(10000f, 10000f, 10000f), Quaternion.identity);
                // Integer Random.Range excludes the upper bound, so each axis turns by 0, 90 or
                // 180 degrees, giving copies of one prefab different orientations.
                chunk.transform.Rotate(Random.Range(0, 3) * 90, Random.Range(0, 3) * 90, Random.Range(0, 3) * 90);
                chunk.layer = 9;

                foreach (Collider col in chunk.GetComponentsInChildren<MeshCollider>())
                {
                    col.enabled = false;
                }
                foreach (Collider col in chunk.GetComponentsInChildren<BoxCollider>())
                {
                    col.enabled = false;
                }
                chunk.SetActive(false);
                // Frigate chunks go to the medium pool whatever their difficultyCurve; the rest
                // are sorted by difficultyCurve, which must be exactly 0, 1 or 2.
                if (chunk.GetComponent<FrigateChunkScript>() != null)
                {
                    Difficulty1Chunks.Add(chunk);
                }
                else if (chunk.GetComponent<ColourRandomiser>().difficultyCurve == 0f)
                {
                    Difficulty0Chunks.Add(chunk);
                }
                else if (chunk.GetComponent<ColourRandomiser>().difficultyCurve == 1f)
                {
                    Difficulty1Chunks.Add(chunk);
                }
                else if (chunk.GetComponent<ColourRandomiser>().difficultyCurve == 2f)
                {
                    Difficulty2Chunks.Add(chunk);
                }
                else Debug.Log("Something went wrong and the chunk's difficulty is too damn high");
            }
        }
    }

    //Spawns a specific chunk used at the start of the level as the ship's first chunk
    void SpawnFirstWorld()
    {
        chosenFirstChunk = false;
        for (int j = 0; j < Difficulty0Chunks.Count; j++)
        {
            // Takes the pooled instance named StartChunk2 or its clone as the start chunk, placed
            // at the origin with no rotation, so the ship always begins on the same layout.
            if (Difficulty0Chunks[j].name == "StartChunk2" || Difficulty0Chunks[j].name == "StartChunk2(Clone)" && !chosenFirstChunk)
            {
                StartChunk = Difficulty0Chunks[j];
                Difficulty0Chunks[j].transform.position = Vector3.zero;
                Difficulty0Chunks[j].transform.localEulerAngles = Vector3.zero;
                Difficulty0Chunks[j].SetActive(true);
                ActiveChunks.Add(Difficulty0Chunks[j]);
                playerCurrentChunk = Difficulty0Chunks[j];
                Difficulty0Chunks.Remove(Difficulty0Chunks[j]);
                chosenFirstChunk = true;
            }
        }

        // Fills the 27 cells of a grid around PlayerChunkPos: each index 0, 1 or 2 gives an offset
        // of -150, 0 or +150, so with PlayerChunkPos at the origin the cells run from
        // (-150,-150,-150) to (150,150,150). The centre cell already holds the start chunk and is
        // skipped.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                for (int k = 0; k < 3; k++)
                {

                    foreach (GameObject c in ActiveChunks)
                    {
                        if (c.transform.position == new Vector3(PlayerChunkPos.x - chunkSize + chunkSize * i, PlayerChunkPos.y - chunkSize + chunkSize * j, PlayerChunkPos.z - chunkSize + chunkSize * k) && c.activeSelf)
                        {
                            spawn = true;
                        }
                    }
                    if (spawn == false)
                    {
                        // The first grid always uses easy chunks, whatever the curve's first
                        // keyframe holds.
                        int randomInt = Random.Range(0, Difficulty0Chunks.Count);
                        Difficulty0Chunks[randomInt].transform.position = new Vector3(PlayerChunkPos.x - chunkSize + chunkSize * i, PlayerChunkPos.y - chunkSize + chunkSize * j, PlayerChunkPos.z - chunkSize + chunkSize * k);
                        Difficulty0Chunks[randomInt].SetActive(true);
                        ActiveChunks.Add(Difficulty0Chunks[randomInt]);
                        Difficulty0Chunks.Remove(Difficulty0Chunks[randomInt]);
                    }

                    spawn = false;
                }
            }
        }

        // The whole first grid gets its colliders back at once; chunks placed later by MoveWorld
        // get theirs only when they become the chunk nearest the ship.
        for (int i = 0; i < ActiveChunks.Count; i++)
        {
            foreach (Collider col in ActiveChunks[i].GetComponentsInChildren<BoxCollider>())
            {
                col.enabled = true;
            }
            foreach (Collider col in ActiveChunks[i].GetComponentsInChildren<MeshCollider>())
            {
                col.enabled = true;
            }
        }
    }
    //Spawns a new world seamlessly. The position of the current chunk the player is on is always known, then this function
    //is called to spawn 27 new chunks, in preperation generating the next world wiht the same pattern
    //it then removes all chunks that aren't needed anymore, so that generation doesn't slow down the frame rate
    void MoveWorld()
    {

        // Same 27-cell scan as in SpawnFirstWorld, around the new PlayerChunkPos. Cells still
        // holding a chunk from the old grid are kept, so after moving one chunk along x only the
        // nine cells on the new far side are filled.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                for (int k = 0; k < 3; k++)
                {

                    foreach (GameObject c in ActiveChunks)
                    {
                        if (c.transform.position == new Vector3(PlayerChunkPos.x - chunkSize + chunkSize * i, PlayerChunkPos.y - chunkSize + chunkSize * j, PlayerChunkPos.z - chunkSize + chunkSize * k) && c.activeSelf)
                        {
                            spawn = true;
                        }
                    }
                    if (spawn == false)
                    {
                        // The current keyframe's value picks the pool: 0 easy, 0.1 medium, 0.2
                        // hard. These are exact float comparisons; any other value logs a message
                        // and leaves the cell empty.
                        if (currentKey.value == 0f)
                        {
                            int randomInt = Random.Range(0, Difficulty0Chunks.Count);
                            Difficulty0Chunks[randomInt].transform.position = new Vector3(PlayerChunkPos.x - chunkSize + chunkSize * i, PlayerChunkPos.y - chunkSize + chunkSize * j, PlayerChunkPos.z - chunkSize + chunkSize * k);
                            // Scale starts at zero; ColourRandomiser.OnEnable, triggered by
                            // SetActive, grows the chunk back to full size over its
                            // ScaleTimeInSeconds. The chunk stays on layer 9 with colliders off
                            // until CheckPlayerChunk makes it the current chunk.
                            Difficulty0Chunks[randomInt].transform.localScale = Vector3.zero;
                            Difficulty0Chunks[randomInt].SetActive(true);

                            // Passing true includes inactive children, so every spawner in the
                            // chunk is asked for a pickup each time the chunk is reused.
                            foreach (PickUpSpawner p in Difficulty0Chunks[randomInt].GetComponentsInChildren<PickUpSpawner>(true))
                            {
                                p.SpawnPickup();
                            }

                            ActiveChunks.Add(Difficulty0Chunks[randomInt]);
                            Difficulty0Chunks.Remove(Difficulty0Chunks[randomInt]);
                        }
                        else if (currentKey.value == 0.1f)
                        {
                            int randomInt = Random.Range(0, Difficulty1Chunks.Count);
                            Difficulty1Chunks[randomInt].transform.position = new Vector3(PlayerChunkPos.x - chunkSize + chunkSize * i, PlayerChunkPos.y - chunkSize + chunkSize * j, PlayerChunkPos.z - chunkSize + chunkSize * k);
                            Difficulty1Chunks[randomInt].transform.localScale = Vector3.zero;
                            Difficulty1Chunks[randomInt].SetActive(true);

                            foreach (PickUpSpawner p in Difficulty1Chunks[randomInt].GetComponentsInChildren<PickUpSpawner>(true))
                            {
                                p.SpawnPickup();
                            }
                            ActiveChunks.Add(Difficulty1Chunks[randomInt]);
                            Difficulty1Chunks.Remove(Difficulty1Chunks[randomInt]);
                        }
                        else if (currentKey.value == 0.2f)
                        {
                            int randomInt = Random.Range(0, Difficulty2Chunks.Count);
                            Difficulty2Chunks[randomInt].transform.position = new Vector3(PlayerChunkPos.x - chunkSize + chunkSize * i, PlayerChunkPos.y - chunkSize + chunkSize * j, PlayerChunkPos.z - chunkSize + chunkSize * k);
                            Difficulty2Chunks[randomInt].transform.localScale = Vector3.zero;
                            Difficulty2Chunks[randomInt].SetActive(true);

                            foreach (PickUpSpawner p in Difficulty2Chunks[randomInt].GetComponentsInChildren<PickUpSpawner>(true))
                            {
                                p.SpawnPickup();
                            }
                            ActiveChunks.Add(Difficulty2Chunks[randomInt]);
                            Difficulty2Chunks.Remove(Difficulty2Chunks[randomInt]);
                        }
                        else Debug.Log("There has been an issue with the Difficulty, it is too high");
                    }
                    spawn = false;
                }
            }
        }
        // Difficulty changes only after a full refill, so every cell filled in one move comes from
        // the same pool.
        ChangeDifficulty();
    }

    //Checks what chunk is nearest the player, then updates onlt if that chunk is new. 
    //Finds the distance between the chunks and the ship, then if the distance is 
    //smaller than the previous chunk, a new world is spawned around the new chunk 
    //that was nearest the ship
    void CheckPlayerChunk()
    {
        // Compares every active chunk with the current one, and any chunk strictly closer to the
        // ship takes over. Ties keep the current chunk, so the world only moves once the ship is
        // nearer another chunk's centre.
        for (int i = 0; i < ActiveChunks.Count; i++)
        {
            if (playerCurrentChunk != null)
            {
                if (Vector3.Distance(ActiveChunks[i].transform.position, PlayerShip.transform.position) <
                    Vector3.Distance(playerCurrentChunk.transform.position, PlayerShip.transform.position))
                {
                    playerCurrentChunk = ActiveChunks[i];
                    // The new nearest chunk moves from layer 9 to the default layer and gets its
                    // colliders back; chunks placed by MoveWorld become solid only here.
                    ActiveChunks[i].layer = 0;

                    foreach (Collider col in ActiveChunks[i].GetComponentsInChildren<BoxCollider>())
                    {
                        col.enabled = true;
                    }
                    foreach (Collider col in ActiveChunks[i].GetComponentsInChildren<MeshCollider>())
                    {
                        col.enabled = true;
                    }
                    distanceFromChunkToPlayer = Vector3.Distance(ActiveChunks[i].transform.position, PlayerShip.transform.position);
                    // DeleteChunk must run before MoveWorld: it measures from the new current
                    // chunk, and the cells it frees are the ones MoveWorld then refills.
                    PlayerChunkPos = playerCurrentChunk.transform.position;
                    DeleteChunk();
                    MoveWorld();
                }
            }
        }
    }

    //Cleans up the list of chunks, so that only active chunks are in the list, and moved off screen chunks are returned
    //back to where the generation can acess them again
    void DeleteChunk()
    {
        // Parks every active chunk at least two chunk sizes (300) from the current chunk. The
        // farthest cell of a grid is about 260 from its centre (150 × √3), so the new grid is
        // kept, while after a move of one cell along x the old far layer is 300 or more away and
        // is parked.
        for (int i = 0; i < ActiveChunks.Count; i++)
        {
            if (Vector3.Distance(playerCurrentChunk.transform.position, ActiveChunks[i].transform.position) >= chunkSize * 2)
            {
                ActiveChunks[i].transform.position = new Vector3(10000f, 10000f, 10000f);
                ActiveChunks[i].layer = 9;

                foreach (Collider col in ActiveChunks[i].GetComponentsInChildren<MeshCollider>())
                {
                    col.enabled = false;
                }
                foreach (Collider col in ActiveChunks[i].GetComponentsInChildren<BoxCollider>())
                {
                    col.enabled = false;
                }
                ActiveChunks[i].SetActive(false);
                // Chooses the pool as SpawnAllChunks does, except that frigate chunks are
                // recognised here by their tag rather than by FrigateChunkScript.
                if (ActiveChunks[i].tag == "FrigateChunk")
                {
                    Difficulty1Chunks.Add(ActiveChunks[i]);
                }
                else if (ActiveChunks[i].GetComponent<ColourRandomiser>().difficultyCurve == 0f)
                {
                    Difficulty0Chunks.Add(ActiveChunks[i]);
                }
                else if (ActiveChunks[i].GetComponent<ColourRandomiser>().difficultyCurve == 1f)
                {
                    Difficulty1Chunks.Add(ActiveChunks[i]);
                }
                else if (ActiveChunks[i].GetComponent<ColourRandomiser>().difficultyCurve == 2f)
                {
                    Difficulty2Chunks.Add(ActiveChunks[i]);
                }
                else Debug.Log("There was an issue deleting chunk, it's difficulty is too damn high");
                // Stepping i back after the removal stops the next chunk, which has shifted into
                // index i, from being skipped.
                ActiveChunks.Remove(ActiveChunks[i]);
                i--;
            }
        }
    }

    /// <summary>
    /// Steps through levelSpawnCurve's keyframes in order. Below the last keyframe, each refill has
    /// a one in three chance of moving to the next, since Random.Range(0, 3) returns 0, 1 or 2; on
    /// the last keyframe it wraps straight back to the first. With keys 0, 0.1 and 0.2 the level
    /// runs easy, medium, hard, then easy again.
    /// </summary>
    void ChangeDifficulty()
    {
        //If the curve is not at the max time, increment the level difficulty
        //If the curve is at the max time, set the difficulty to 0
        if (currentKey.time != levelSpawnCurve.keys[levelSpawnCurve.length - 1].time)
        {
            if (Random.Range(0, 3) == 2)
            {
                currentKey = levelSpawnCurve.keys[currentKeyIndex + 1];
                currentKeyIndex++;
            }
        }
        else
        {
            currentKey = levelSpawnCurve.keys[0];
            currentKeyIndex = 0;
        }
    }

    void ScaleChunks()
    {

    }
}
