using System;
using System.IO;
using UnityEngine;

// Drives the start program in-process: a fresh data folder, a boot, typed commands, and the
// transcript read back.
public sealed class Session : IDisposable
{
    public readonly string DataDir;
    readonly bool ownsDataDir;
    readonly StringWriter transcript = new StringWriter();

    // dataDir: reuse a folder (such as an earlier Session's DataDir), which is then left in place.
    public Session(string scene = null, int seed = 1, Action beforeBoot = null, string dataDir = null)
    {
        ownsDataDir = dataDir == null;
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Engine.Out = transcript;
        Application.isEditor = true;
        Application.persistentDataPath = DataDir;
        if (beforeBoot != null) beforeBoot();
        Host.Boot(DataDir, seed, scene);
        Application.isEditor = true;
    }

    public string Transcript { get { return transcript.ToString(); } }

    // Runs the commands, one a line, and returns what they printed.
    public string Run(string commands)
    {
        int start = transcript.GetStringBuilder().Length;
        foreach (string line in commands.Split('\n')) Host.Execute(line);
        return transcript.ToString().Substring(start);
    }

    public void Dispose()
    {
        Engine.Out = Console.Out;
        if (ownsDataDir) {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
