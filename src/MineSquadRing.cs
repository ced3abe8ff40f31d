using UnityEngine;

public class MineSquadRing : MineSquadScript {
    [Header("Ring Formation")]
    [Tooltip("The minimun number of mines that can be spawned")]
    public int mineCountMin;
    [Tooltip("The maximum number of mines that can be spawned")]
    public int mineCountMax;

    protected override void Awake()
    {
        // The int overload of Random.Range never returns its maximum, so one more is passed for
        // mineCountMax mines to be chosen too.
        mineCount = Random.Range(mineCountMin, mineCountMax + 1);
        base.Awake();
    }
    protected override void Update()
    {
        base.Update();
    }

    protected override void GetFormationPositions()
    {
        base.GetFormationPositions();
    }

    public override void SetLasers()
    {
        base.SetLasers();
    }
}
