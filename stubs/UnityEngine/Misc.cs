// Stand-in for UnityEngine's ScreenCapture (writes a blank 1x1 PNG at the path given) and
// UnityEngine.Analytics (CustomEvent prints "[analytics] NAME k=v ..." to the transcript).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC");


        // Written at once; its folder is made when missing.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(filename, blankPng);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = "[analytics] " + customEventName;
            if (eventData != null)
                foreach (KeyValuePair<string, object> kv in eventData)
                    line += " " + kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
            Engine.Print(line);
            return AnalyticsResult.Ok;
        }
    }
}
