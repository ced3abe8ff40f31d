/*
 * Builds a squad of mines that bob in place until the player comes within 100 units, then slide
 * into a ring across the player's path and link every pair of mines with a laser. Awake scatters
 * the mines at random free points inside the squad's sphere collider. Update watches the player's
 * distance and, once the player is close, calls GetFormationPositions to place ring-slot and start
 * markers. It then tweens mineMoveTimer from 0 to 1 and lerps each mine between its two markers,
 * calling SetLasers when the move ends. ResetEnemy, which runs on every enable, removes the lasers
 * and slots and scatters the mines again so the squad can form anew.
 */
using UnityEngine;
using DG.Tweening;

public class MineSquadScript : MonoBehaviour {

    //Mine Spawning
    [Header("Mine Spawning")]
    [Tooltip("The mine prefab")]
    public GameObject minePrefab;
    [Tooltip("The mine position prefab")]
    public GameObject minePosPrefab;
    [Tooltip("The laser prefab")]
    public GameObject laserPrefab;
    [Tooltip("Layermask that determines what objects the mines can't spawn in")]
    public LayerMask mask;

    //References
    protected float radiusSize;
    protected PlayerScript player;

    //Protected Variables
    protected bool inFormation;
    protected bool lasersActive;

    /// <summary>
    /// Number of mines Awake tries to spawn; a mine whose position search fails is not created, so
    /// mines.Count can end up lower.
    /// </summary>
    protected int mineCount;
    /// <summary>
    /// Driven from 0 to 1 over half a second by DOTween once a formation starts; Update uses it as
    /// the lerp fraction and calls SetLasers when it reaches 1.
    /// </summary>
    protected float mineMoveTimer;
    protected bool minesMoving;

    [Tooltip("The AudioProfile that holds the sound that plays when the lasers are created")]
    public AudioProfile audioProfile;
    protected AudioSource audioSource;

    [Tooltip("The mines that have been spawned")]
    protected System.Collections.Generic.List<MineScript> mines = new System.Collections.Generic.List<MineScript>();
    protected System.Collections.Generic.List<GameObject> lasers = new System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// Formation slot markers, children of the squad so they follow its movement and rotation; they
    /// are rebuilt each time a formation starts.
    /// </summary>
    protected System.Collections.Generic.List<GameObject> minePositions = new System.Collections.Generic.List<GameObject>();
    protected System.Collections.Generic.List<GameObject> minePositionsStart = new System.Collections.Generic.List<GameObject>();

    protected virtual void Awake()
    {
        player = ApplicationManager.player;
        audioSource = GetComponent<AudioSource>();

        inFormation = false;
        lasersActive = false;

        // Uses the collider's local radius without the transform's scale; it sets both the spawn
        // volume and the ring size.
        radiusSize = GetComponent<SphereCollider>().radius;

        Vector3 spawnPosition;
        // Each mine gets up to about 100 random points inside the radius; a point is rejected
        // while a sphere half the mine prefab's X scale across overlaps anything on mask, ignoring
        // triggers.
        for (int i = 0; i < mineCount; i++)
        {
            var tries = 0;
            bool gaveUp = false;
            do
            {
                spawnPosition = transform.position + (Random.insideUnitSphere * radiusSize);
                tries++;
                if (tries > 100) { gaveUp = true; }
            }
            while (Physics.CheckSphere(spawnPosition, 0.5f * minePrefab.transform.localScale.x, mask, QueryTriggerInteraction.Ignore) && !gaveUp);

            if (!gaveUp)
            {
                GameObject mine = Instantiate(minePrefab, transform);
                mine.transform.position = spawnPosition;
                mine.name = "Mine" + i;
                mines.Add(mine.GetComponent<MineScript>());
            }
        }
    }

    protected virtual void OnEnable()
    {
        // Awake has already run when OnEnable first fires, so the mines exist to be reset;
        // re-enabling a squad also returns it to its scattered, laser-free state.
        ResetEnemy();
    }

    protected virtual void Update()
    {
        if (!inFormation)
        {
            for (int i = 0; i < mines.Count; i++)
            {
                // Idle bob: vertical speed is 3·sin(2(t + offset)) per second, so each mine drifts
                // about ±1.5 units with its own phase.
                mines[i].transform.position += new Vector3(0, Mathf.Sin((Time.time + mines[i].timeOffset) * 2) * 3 * Time.deltaTime, 0);
            }

            // Fires once, on the first frame the player is within 100 units; inFormation then
            // stays true until ResetEnemy clears it.
            if (Vector3.Distance(transform.position, player.transform.position) < 100f)
            {
                inFormation = true;

                GetFormationPositions();

                minesMoving = true;

                mineMoveTimer = 0;
                // Tweens the field through getter and setter lambdas, so one 0–1 value drives
                // every mine's lerp.
                DOTween.To(() => mineMoveTimer, x => mineMoveTimer = x, 1f, 0.5f);

                for (int i = 0; i < mines.Count; i++)
                {
                    // Makes each start marker match the mine's current position so the move begins
                    // exactly where the mine is.
                    if (minePositionsStart[i].transform.position != mines[i].transform.position)
                    {
                        minePositionsStart[i].transform.position = mines[i].transform.position;
                    }
                }
            }
        }

        if (minesMoving)
        {
            for (int i = 0; i < mines.Count; i++)
            {
                // Both ends are marker transforms under the squad, so if the squad moves during
                // the half-second slide, the path moves with it.
                mines[i].transform.position = Vector3.Lerp(minePositionsStart[i].transform.position, 
                    minePositions[i].transform.position, mineMoveTimer);
            }

            // Clearing minesMoving makes this block, and so SetLasers, run only once per
            // formation.
            if (mineMoveTimer >= 1f)
            {
                minesMoving = false;

                SetLasers();
            }
        }

    }

    /// <summary>
    /// Creates one ring slot per mine, then a start marker at each mine's current position. The
    /// mines are detached while the squad is rotated so their world positions don't swing with it.
    /// </summary>
    protected virtual void GetFormationPositions()
    {
        //Temporarily remove children so that their global positions do not change
        for (int i = 0; i < mines.Count; i++)
        {
            mines[i].transform.SetParent(null);
        }

        //Temporarily zero out rotation so that square algorithm functions properly
        transform.rotation = Quaternion.identity;

        //Form the square around the player
        for (int i = 0; i < mines.Count; i++)
        {
            // Each slot starts radiusSize − 1.5 units along the squad's up axis, which is world up
            // after the reset above, and is then rotated about the centre around the Z axis.
            var slotPosition = transform.position + (transform.up * (radiusSize - 1.5f));
            // The angle step shares 360° evenly: 4 mines give 0, 90, 180 and 270°, and 7 mines
            // give steps of about 51.4°.
            Quaternion slotRotation = Quaternion.Euler(new Vector3(0f, 0f, i * (360f / mines.Count)));
            slotPosition = ShipScript.RotateAroundPoint(slotPosition, transform.position, slotRotation);

            var minePos = Instantiate(minePosPrefab, transform);
            minePos.transform.position = slotPosition;
            minePos.name = "FormationPosition" + i;
            minePositions.Add(minePos);
        }

        //Point one of the mines towards the player
        transform.LookAt(player.transform, player.transform.up);

        //Reset parents, create the start position list
        for (int i = 0; i < mines.Count; i++)
        {
            // By now the squad has turned toward the player and carried the slot markers with it,
            // so the ring lies across the player's approach; the mines are reparented only after
            // that turn so they keep their world positions.
            mines[i].transform.SetParent(transform);
            var startPos = Instantiate(minePosPrefab, transform);
            startPos.transform.position = mines[i].transform.position;
            startPos.name = "StartPosition" + i;
            minePositionsStart.Add(startPos);
        }
    }

    /// <summary>
    /// Runs once per formation, guarded by lasersActive. It freezes every mine's rigidbody and
    /// gives each mine the mines after it as targets: with 4 mines, mine 0 targets 1–3, mine 1
    /// targets 2–3 and mine 2 targets 3, so each of the 6 pairs gets exactly one laser.
    /// </summary>
    public virtual void SetLasers()
    {
        if (!lasersActive)
        {
            // Finishes any tween with the id "MineTween" at once, before the mines are frozen.
            DOTween.Complete("MineTween");
            var firstTarget = 1;
            for (int i = 0; i < mines.Count; i++)
            {
                mines[i].rBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationZ;
                
                for (int k = firstTarget; k < mines.Count; k++)
                {
                    mines[i].targets.Add(mines[k]);
                }
                firstTarget += 1;
            }

            CreateLasers();
        }
    }

    protected void CreateLasers()
    {
        // Plays the creation sound once for the whole set, scaled by the saved effect and master
        // volumes.
        audioSource.PlayOneShot(audioProfile.defaultSound, SaveLoadManager.optionsFile.EffectVolume * SaveLoadManager.optionsFile.MasterVolume);
        for (int i = 0; i < mines.Count; i++)
        {
            for (int k = 0; k < mines[i].targets.Count; k++)
            {
                // Each laser is a child of its source mine at the mine's centre, aimed at the
                // target with the squad's up as its up.
                GameObject laser = Instantiate(laserPrefab, mines[i].transform);
                laser.transform.localPosition = Vector3.zero;

                laser.transform.LookAt(mines[i].targets[k].transform, transform.up);
                
                // The visible child starts with zero Y scale and grows over 0.2 s. Its target Y is
                // half the mine-to-mine distance divided by the mine's scale, because as a child
                // it inherits that scale; mines 12 units apart with scale 2 give a Y of 3.
                laser.transform.GetChild(0).localScale = new Vector3(0.5f, 0f, 0.5f) / 3f;
                laser.transform.GetChild(0).DOScale(new Vector3(0.5f, Vector3.Distance(mines[i].transform.position, 
                    mines[i].targets[k].transform.position) / 2f, 0.5f) / mines[i].transform.localScale.x,
                    0.2f);

                lasers.Add(laser);
            }
        }

        lasersActive = true;
    }

    /// <summary>
    /// Same random search as Awake, but it moves existing mines and allows about 50 tries; a mine
    /// whose search fails keeps its old position.
    /// </summary>
    protected void PlaceMines()
    {
        Vector3 spawnPosition;
        for (int i = 0; i < mines.Count; i++)
        {
            var tries = 0;
            bool gaveUp = false;
            do
            {
                spawnPosition = transform.position + (Random.insideUnitSphere * radiusSize);
                tries++;
                if (tries > 50) { gaveUp = true; }
            }
            while (Physics.CheckSphere(spawnPosition, 0.5f * minePrefab.transform.localScale.x, mask, QueryTriggerInteraction.Ignore) && !gaveUp);

            if (!gaveUp)
            {
                mines[i].transform.position = spawnPosition;
            }
        }
    }

    public void ResetEnemy()
    {
        // Clears each mine's laser targets so SetLasers can build a fresh pairing next time.
        for (int i = 0; i < mines.Count; i++)
        {
            mines[i].targets.Clear();
            mines[i].inPosition = false;
        }

        for (int i = 0; i < lasers.Count; i++)
        {
            Destroy(lasers[i]);
        }
        lasers.Clear();

        // Formation slots and start markers are destroyed here and rebuilt by the next
        // GetFormationPositions.
        for (int i = 0; i < minePositions.Count; i++)
        {
            Destroy(minePositions[i]);
        }
        minePositions.Clear();
        for (int i = 0; i < minePositionsStart.Count; i++)
        {
            Destroy(minePositionsStart[i]);
        }
        minePositionsStart.Clear();

        PlaceMines();

        inFormation = false;
        lasersActive = false;
        // A slide cut short by the reset does not go on over the cleared slots.
        minesMoving = false;
    }
}
