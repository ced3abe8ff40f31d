/*
 * Shows frame time and frames per second in cyan text at the top-left, 2% of the screen height
 * tall. The frame time is smoothed so the numbers don't flicker.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Update()
    {
        // Exponential moving average that moves 10% of the way toward each new frame time. For
        // example, 0.02 followed by a 0.03 frame gives 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = Color.cyan;
        float msec = deltaTime * 1000.0f;
        // 1 / deltaTime gives frames per second. A smoothed 16.7 ms shows about 60 fps.
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
