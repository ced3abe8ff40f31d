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


        // Written at once; as in the engine, a missing folder is not made: an error line, no file.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            try { File.WriteAllBytes(filename, blankPng); }
            catch (DirectoryNotFoundException) { Debug.LogError("Failed to store screen shot (" + filename + ")"); }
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
