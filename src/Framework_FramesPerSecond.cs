/*
 * Shows the average frame rate on a TextMesh every half second; each frame adds timeScale /
 * deltaTime, so frames of 0.02 s at time scale 1 show FPS:50.00.
 */
using UnityEngine;

public class Framework_FramesPerSecond : MonoBehaviour
{
    float accum = 0;
    int frames = 0; //帧数统计
    float timeleft; //FPS显示的频率控制
    public TextMesh text; //3D文字显示
    float updateInterval = 0.5f;//GUI界面刷新的频率/秒

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        frames++;
        if (timeleft <= 0)
        {
            text.text = "FPS:" + (accum / frames).ToString("f2");
            timeleft = updateInterval;
            accum = 0;
            frames = 0;
        }
    }
} //End of class
