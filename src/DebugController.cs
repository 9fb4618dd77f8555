/*
 * Draws a red on-screen readout of smoothed frame time, frame rate and current touch count.
 */
using UnityEngine;

public class DebugController : MonoBehaviour
{

	float deltaTime = 0.0f;
	
	void Update()
	{
		// Moving average: each frame closes 10% of the gap to the latest unscaled frame time, e.g.
		// 0.010 toward 0.020 gives 0.011, so time scale changes don't affect it.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		GUIStyle style = new GUIStyle();
		Rect rect = new Rect(5, 0, 40, 500);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = 20;
		style.normal.textColor = Color.red;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		float touch = Input.touchCount;
		string text = string.Format("{0:0.0} ms ({1:0.} fps) \n {2:0} touch", msec, fps, touch);
		GUI.backgroundColor = Color.white;
		GUI.Box(rect, text, style);
	}
}
