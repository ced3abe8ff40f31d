// The boot scene: GameStartScript (parts list, DLC obstacle list), SteamManager, the loading
// screen with its loading and saving overlays, the two tagged audio sources and an EventSystem.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class BootScene
{
    public static void Build()
    {
        EventSystem es = Make.Obj("EventSystem").AddComponent<EventSystem>();
        EventSystem.current = es;

        Make.Obj("SteamManager").AddComponent<SteamManager>();

        // LoadingScreen looks its children up in Awake, so they come first.
        GameObject loading = Make.Obj("LoadingScreen", null, false);
        loading.AddComponent<Canvas>();
        foreach (string part in new[] { "Loading", "Saving" }) {
            GameObject group = Make.Obj("CanvasGroup" + part, loading.transform);
            group.AddComponent<CanvasGroup>();
            Make.Img(part + "Icon", group.transform);
            Make.Label(part + "Text", group.transform, part.ToUpper() + "...");
        }
        loading.AddComponent<LoadingScreen>();
        loading.SetActive(true);

        AudioSources();

        GameObject start = Make.Obj("GameStart", null, false);
        GameStartScript gs = start.AddComponent<GameStartScript>();
        gs.partsList = Assets.PartsList;
        gs.obstacleList = Assets.ObstacleList;
        start.SetActive(true);
    }

    /// <summary>The sound effect sources SoundEffectManager finds by tag, under one parent (kept across loads).</summary>
    public static void AudioSources()
    {
        GameObject sounds = Make.Obj("SoundEffects");
        GameObject a = Make.Obj("AudioSource", sounds.transform);
        a.tag = "AudioSource";
        a.AddComponent<AudioSource>();
        GameObject b = Make.Obj("AudioSourcePaused", sounds.transform);
        b.tag = "AudioSourcePaused";
        b.AddComponent<AudioSource>();
    }
}
