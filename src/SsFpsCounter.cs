/**
    FPS表示
**/
using UnityEngine;

public class SsFpsCounter : MonoBehaviour {
	float updateInterval = 0.5f;
	double	lastInterval;
	int	frames = 0;
	float fps;

	public void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}
	
	public void OnGUI()
	{
		// Shows the last computed average, which stays 0 until the first interval closes.
		UnityEngine.GUILayout.Label("" + fps.ToString("f2") );
	}

	public void Update()
	{
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		if( timeNow > lastInterval + updateInterval ) {
			// This is an average over the interval, not one frame: for example, 31 frames across
			// 0.52 s of real time gives about 59.6.
			fps = (float)(frames / (timeNow - lastInterval));
			frames = 0;
			lastInterval = timeNow;
		}
	}

}
