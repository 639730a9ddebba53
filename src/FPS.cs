/*
 * Draws a frame-rate label averaged over the whole run: frameCount / time, so 3000 frames in 50 s
 * shows 60 fps.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperCenter;
        style.fontSize = h * 4 / 100;
        style.normal.textColor = Color.white;
        float fps = Time.frameCount / Time.time;
        string text = string.Format("{0:0} fps", fps);
        GUI.Label(rect, text, style);
    }
}
