/*
 * Shows Unity's frame count, seconds accumulated from deltaTime and an FPS estimate in three UI
 * Text objects found by name, and requests a target frame rate of 30.
 */
using UnityEngine;
using UnityEngine.UI; 
public class TestShowTimeInfo : MonoBehaviour
{
    private int Frame;
    private float Sec;

    private Text msg1;
    private Text msg2;
    private Text msg3;

	// Use this for initialization
	void Start ()
    {
        msg1 = GameObject.Find("Text1").GetComponent<Text>();
        msg2 = GameObject.Find("Text2").GetComponent<Text>();
        msg3 = GameObject.Find("Text3").GetComponent<Text>();
        Frame = 0;
        Sec = 0.0f;

        Application.targetFrameRate = 30;
	}
	
	// Update is called once per frame
	void Update ()
    {
        msg1.text = "Frame: " + Time.frameCount;
        msg2.text = "Sec: " + Sec;

        // With a target of 30, the FPS figure refreshes every 30th frame and is computed from that
        // single frame's deltaTime.
        if (Time.frameCount % Application.targetFrameRate == 0)
        {
            msg3.text = "FPS: " + (1 / Time.deltaTime);
        }

        ++Frame;
        Sec += Time.deltaTime;

	}
}
