/*
 * Smooths each frame's unscaled duration and writes the resulting frame rate, or a running
 * average, to a UI Text on the assigned object every tenth frame.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    public GameObject fpsPlaceholder;
    string text;
    UnityEngine.UI.Text fpsText;
    float fps;
    bool showAverage = false;
    long samples = 0;
    double average = 0;
    void Start()
    {
        fpsText = fpsPlaceholder.GetComponent<UnityEngine.UI.Text>();
    }

    void Update()
    {
        // Moves the estimate a tenth of the way toward the new frame time; for example, 0.02 with
        // 0.03 arriving becomes 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        fps = 1.0f / deltaTime;
        samples++;
        if (showAverage && deltaTime != 0)
        {
            average += fps;
        }
        if (samples%10 == 0) 
        {
			if(showAverage)
			text = string.Format ("{0:0.0} fps", (average / samples));
			else
			text = string.Format ("{0:0.0} fps", fps);
		   
            fpsText.text = text;
        }
    }
}
