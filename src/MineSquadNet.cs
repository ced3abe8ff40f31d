/*
 * Arranges a squad's mines in a square grid that faces the player, and links grid neighbours for
 * lasers. Awake picks the mine count from mineCountOptions before the base Awake runs, then sizes
 * the grid from the resulting mines list. GetFormationPositions creates a target slot for each
 * mine plus a marker at its current spot. SetLasers moves each mine to its slot, records neighbour
 * pairs and calls CreateLasers.
 */
using System.Collections.Generic;
using UnityEngine;

public class MineSquadNet : MineSquadScript {
    [Header("Net Formation")]
    [Tooltip("How far apart the mines are when in formation")]
    public float mineDistance;
    [Tooltip("The different possibile amounts of mines that can be spawned")]
    public List<int> mineCountOptions = new List<int>();


    private int gridCount;
    private MineScript[,] mineFormation;

    protected override void Awake()
    {
        // The int overload of Random.Range excludes its maximum, so any index in the list can be
        // picked.
        mineCount = mineCountOptions[Random.Range(0, mineCountOptions.Count)];
        base.Awake();
        // With 10 mines, sqrt gives 3.16, which rounds up to 4, so the grid is 4x4 and its last 6
        // cells stay empty.
        gridCount = (int)Mathf.Ceil(Mathf.Sqrt(mines.Count));
    }
    protected override void Update()
    {
        base.Update();
    }

    protected override void GetFormationPositions()
    {
        for(int i = 0; i < mines.Count; i++)
        {
            // Mines are unparented so resetting the squad's rotation and turning it toward the
            // player do not move them.
            mines[i].transform.SetParent(null);
        }
        transform.rotation = Quaternion.identity;
        mineFormation = new MineScript[gridCount, gridCount];
        for (int i = 0; i < gridCount; i++)
        {
            for (int j = 0; j < gridCount; j++)
            {
                // Cells fill row by row in list order. With gridCount 4, mine 5 goes to cell [1,
                // 1], and minePositions ends up in the same order as mines.
                int listIndex = gridCount * i + j;
                if (listIndex < mines.Count)
                {
                    // Integer division centres odd grids only. gridCount 3 gives offsets -1 to 1,
                    // while gridCount 4 gives -2 to 1.
                    Vector3 minePos = transform.position + (new Vector3(i - gridCount / 2, j - gridCount / 2, 0) * mineDistance);
                    GameObject minePosition = Instantiate(minePosPrefab, transform);
                    minePosition.transform.position = minePos;
                    minePositions.Add(minePosition);

                    mineFormation[i, j] = mines[listIndex];
                }
            }
        }
        // Turning the squad also turns the slot objects parented to it.
        transform.LookAt(player.transform, player.transform.up);
        for (int i = 0; i < mines.Count; i++)
        {
            mines[i].transform.SetParent(transform);
            GameObject minePosition = Instantiate(minePosPrefab, transform);
            minePosition.transform.position = mines[i].transform.position;
            minePositionsStart.Add(minePosition);
        }
    }

    public override void SetLasers()
    {
       
        if (!lasersActive)
        {
            for (int i = 0; i < mines.Count; i++)
            {
                mines[i].transform.position = minePositions[i].transform.position;
            }
            for (int i = 0; i < gridCount; i++)
            {
                for(int j = 0; j < gridCount; j++)
                {
                    // Only the +1 neighbours are linked, so each adjacent pair is linked once.
                    // Because cells fill in order, a filled neighbour means cell [i, j] is filled
                    // too.
                    if(i < gridCount-1 && mineFormation[i+1, j] != null)
                    {
                        mineFormation[i, j].targets.Add(mineFormation[i + 1, j]);
                    }
                    if (j < gridCount-1 && mineFormation[i, j+1] != null)
                    {
                        mineFormation[i, j].targets.Add(mineFormation[i, j+1]);
                    }
                }
            }
            CreateLasers();
        }
    }
}
