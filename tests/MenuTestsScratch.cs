using System.IO;
using UnityEngine;
using Xunit;

public class MenuTestsScratch
{
    [Fact]
    public void ScratchWriteSave()
    {
        if (Directory.Exists("/tmp/mt2")) Directory.Delete("/tmp/mt2", true);
        using (var s = new Session("MenuScene", dataDir: "/tmp/mt2")) {
            s.Run("wait 0.1");
            PlayerSaveData stats = Object.FindObjectOfType<PlayerSaveData>();
            SaveLoadManager.LoadGame(stats);
            stats.scrap = 300;
            SaveLoadManager.FindAllShips(stats);
        }
    }

    [Fact]
    public void ScratchSaving()
    {
        using (var s = new Session()) {
            s.Run("wait 2\npress Menu Submit\nwait 1.5");
            CanvasGroup g = GameObject.Find("LoadingScreen").transform.Find("CanvasGroupSaving").GetComponent<CanvasGroup>();
            s.Run("click Play");
            for (int i = 0; i < 80; i++) { Engine.Step(); System.Console.Error.WriteLine(i + " " + g.alpha); }
        }
    }
}
