/*
 * Draws a smoothed frame time and frame rate as a text label along the top edge of the screen,
 * updating an exponential moving average each frame and showing it from OnGUI.
 */
using UnityEngine;

public class Fps : MonoBehaviour
{
    float deltaTime = 0.0f;
    public Color c;
    void Awake()
    {
        Application.targetFrameRate = 300;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The estimate moves a tenth of the way toward the newest frame time, so 0.020 s followed
        // by a 0.030 s frame gives 0.021 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = c;
        float ms = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);
        GUI.Label(rect, text, style);
    }
}
