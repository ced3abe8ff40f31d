// Stand-in for the Steamworks API (Steam client, user, stats and achievements, leaderboards,
// DLC): a running client signed in as one local user, whose stats, achievements and leaderboard
// entries are kept in "steam-standin.txt" in Application.persistentDataPath. No DLC is owned.
// Leaderboards hold only this user's entries. What it stores is printed as "[steam] ..." lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t { public uint m_AppId; public AppId_t(uint id) { m_AppId = id; } }

    public struct SteamAPICall_t { public ulong m_SteamAPICall; }
    public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }
    public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal, k_ELeaderboardDataRequestGlobalAroundUser, k_ELeaderboardDataRequestFriends }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest, k_ELeaderboardUploadScoreMethodForceUpdate }

    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; }

    /// <summary>
    /// Delivers the result of one asynchronous call to its function, from SteamAPI.RunCallbacks.
    /// Set replaces a call that has not been delivered yet.
    /// </summary>
    public class CallResult<T>
    {
        private Action<T, bool> func;
        private ulong pending;

        public static CallResult<T> Create(Action<T, bool> func)
        {
            return new CallResult<T> { func = func };
        }

        public void Set(SteamAPICall_t call)
        {
            ulong id = call.m_SteamAPICall;
            pending = id;
            SteamAPI.queue.Add(() =>
            {
                object result;
                if (pending == id && SteamAPI.results.Remove(id, out result))
                {
                    pending = 0;
                    func((T)result, false);
                }
            });
        }
    }

    public static class SteamAPI
    {
        internal static bool running;
        internal static readonly List<Action> queue = new List<Action>();
        internal static readonly Dictionary<ulong, object> results = new Dictionary<ulong, object>();
        private static ulong lastCall;

        internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, "steam-standin.txt"); } }

        /// <summary>
        /// Starts the client and reads the user's stored stats, achievements and entries.
        /// </summary>
        public static bool Init()
        {
            SteamUserStats.Load();
            queue.Clear();
            results.Clear();
            running = true;
            // Init succeeds every time here, whereas the real SteamAPI.Init returns false when the
            // Steam client is not running or the app cannot be initialized.
            return true;
        }

        /// <summary>
        /// Runs the results of the calls made since the last run.
        /// </summary>
        public static void RunCallbacks()
        {
            List<Action> now = new List<Action>(queue);
            queue.Clear();
            foreach (Action a in now)
                a();
        }

        public static void Shutdown()
        {
            running = false;
            queue.Clear();
            results.Clear();
        }

        internal static SteamAPICall_t Call(object result)
        {
            results[++lastCall] = result;
            return new SteamAPICall_t { m_SteamAPICall = lastCall };
        }
    }

    public static class SteamUser
    {
        /// <summary>
        /// The ID returned is fixed, while the real GetSteamID returns the ID of the account signed
        /// in to the Steam client.
        /// </summary>
        internal static readonly CSteamID user = new CSteamID(76561198000000001UL);

        public static CSteamID GetSteamID()
        {
            return user;
        }
    }

    public static class SteamApps
    {
        /// <summary>
        /// The local user owns no DLC.
        /// </summary>
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            // Steamworks returns true when the user owns the DLC and it is installed.
            return false;
        }
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, double> stats = new Dictionary<string, double>();
        private static readonly HashSet<string> achievements = new HashSet<string>();
        private static readonly Dictionary<string, int> scores = new Dictionary<string, int>();
        private static readonly List<string> boards = new List<string>();
        private static readonly List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();
        private static readonly List<string> unstored = new List<string>();

        internal static void Load()
        {
            stats.Clear();
            achievements.Clear();
            scores.Clear();
            boards.Clear();
            downloads.Clear();
            unstored.Clear();
            if (!File.Exists(SteamAPI.FilePath))
                return;
            foreach (string line in File.ReadAllLines(SteamAPI.FilePath))
            {
                string[] p = line.Split(' ');
                if (p[0] == "stat" && p.Length == 3)
                    stats[p[1]] = double.Parse(p[2], CultureInfo.InvariantCulture);
                else if (p[0] == "achievement" && p.Length == 2)
                    achievements.Add(p[1]);
                else if (p[0] == "leaderboard" && p.Length == 3)
                    scores[p[1]] = int.Parse(p[2], CultureInfo.InvariantCulture);
            }
        }

        private static void Save()
        {
            List<string> lines = new List<string>();
            foreach (var s in stats)
                lines.Add("stat " + s.Key + " " + s.Value.ToString(CultureInfo.InvariantCulture));
            foreach (string a in achievements)
                lines.Add("achievement " + a);
            foreach (var s in scores)
                lines.Add("leaderboard " + s.Key + " " + s.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(SteamAPI.FilePath, lines);
        }

        /// <summary>
        /// The stats are kept locally, so they are current as soon as the client runs.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            // No UserStatsReceived_t callback is posted here, while in Steamworks this call starts
            // an asynchronous request whose result arrives as that callback.
            return SteamAPI.running;
        }

        // A stat never set reads 0, as a stat of the app's schema does.
        public static bool GetStat(string name, out int data)
        {
            double v;
            stats.TryGetValue(name, out v);
            data = (int)v;
            // Any name succeeds here, while Steamworks returns false for a stat missing from the
            // app's schema or of the other type.
            return SteamAPI.running;
        }

        public static bool GetStat(string name, out float data)
        {
            double v;
            stats.TryGetValue(name, out v);
            data = (float)v;
            return SteamAPI.running;
        }

        public static bool SetStat(string name, int data)
        {
            return SetStat(name, (double)data);
        }

        public static bool SetStat(string name, float data)
        {
            return SetStat(name, (double)data);
        }

        private static bool SetStat(string name, double data)
        {
            // SetStat and SetAchievement accept any name here, while Steamworks returns false for
            // a name the app's schema lacks.
            if (!SteamAPI.running)
                return false;
            double old;
            if (!stats.TryGetValue(name, out old) || old != data)
                unstored.Add("stat " + name + " = " + data.ToString(CultureInfo.InvariantCulture));
            stats[name] = data;
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = achievements.Contains(name);
            return SteamAPI.running;
        }

        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.running)
                return false;
            if (achievements.Add(name))
                unstored.Add("achievement " + name);
            return true;
        }

        /// <summary>
        /// Writes the file and prints every stat and achievement changed since the last store.
        /// </summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.running)
                return false;
            foreach (string s in unstored)
                Engine.Print("[steam] " + s);
            unstored.Clear();
            // The file is written at once and nothing is queued for RunCallbacks, while in
            // Steamworks StoreStats uploads asynchronously and reports through a UserStatsStored_t
            // callback.
            Save();
            return true;
        }

        public static bool IndicateAchievementProgress(string name, uint current, uint max)
        {
            if (!SteamAPI.running)
                return false;
            Engine.Print("[steam] progress " + name + " " + current + "/" + max);
            return true;
        }

        public static bool ResetAllStats(bool achievementsToo)
        {
            if (!SteamAPI.running)
                return false;
            stats.Clear();
            if (achievementsToo)
                achievements.Clear();
            Engine.Print("[steam] stats reset" + (achievementsToo ? " with achievements" : string.Empty));
            Save();
            return true;
        }

        /// <summary>
        /// Every board name is found (the app's boards are not known here); its result comes
        /// through RunCallbacks.
        /// </summary>
        public static SteamAPICall_t FindLeaderboard(string name)
        {
            if (!boards.Contains(name))
                boards.Add(name);
            Engine.Print("[steam] leaderboard " + name + " found");
            return SteamAPI.Call(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)(boards.IndexOf(name) + 1) },
                m_bLeaderboardFound = 1
            });
        }

        private static string BoardName(SteamLeaderboard_t board)
        {
            int i = (int)board.m_SteamLeaderboard - 1;
            return SteamAPI.running && i >= 0 && i < boards.Count ? boards[i] : null;
        }

        /// <summary>
        /// KeepBest keeps a higher stored score; ForceUpdate replaces it.
        /// </summary>
        public static bool UploadLeaderboardScore(SteamLeaderboard_t board, ELeaderboardUploadScoreMethod method, int score)
        {
            // Steamworks' UploadLeaderboardScore also takes score details and returns a
            // SteamAPICall_t whose LeaderboardScoreUploaded_t result comes through a call result,
            // while here it takes no details, returns a bool and stores the score at once.
            string name = BoardName(board);
            if (name == null)
                return false;
            Engine.Print("[steam] leaderboard " + name + " upload " + score);
            int old;
            if (method == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate || !scores.TryGetValue(name, out old) || old < score)
                scores[name] = score;
            Save();
            return true;
        }

        /// <summary>
        /// The user is the board's only entry, at rank 1: Global takes ranks start to end,
        /// GlobalAroundUser takes start to end around the user, Friends takes the user.
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t board, ELeaderboardDataRequest request, int start, int end)
        {
            string name = BoardName(board);
            int score;
            List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
            if (name != null && scores.TryGetValue(name, out score))
            {
                int at = request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal ? 1 : 0;
                if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends || (start <= at && at <= end))
                    entries.Add(new LeaderboardEntry_t { m_steamIDUser = SteamUser.user, m_nGlobalRank = 1, m_nScore = score });
            }
            downloads.Add(entries.ToArray());
            Engine.Print("[steam] download " + entries.Count + " entries");
            return SteamAPI.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = board,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)downloads.Count },
                m_cEntryCount = entries.Count
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t entries, int index, out LeaderboardEntry_t entry)
        {
            entry = default(LeaderboardEntry_t);
            int i = (int)entries.m_SteamLeaderboardEntries - 1;
            if (i < 0 || i >= downloads.Count || index < 0 || index >= downloads[i].Length)
                return false;
            entry = downloads[i][index];
            return true;
        }
    }
}
