using UnityEngine;
using UnityStandardAssets.CinematicEffects;

public class ScreenEffectsManager : MonoBehaviour
{
    //Effects
    [HideInInspector]
    public LensAberrations lensAbberations;

    // Use this for initialization
    void Start()
    {
        lensAbberations = GetComponent<LensAberrations>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
