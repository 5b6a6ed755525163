/*
 * On-screen debug overlay: PushLog keeps the latest 20 strings through the instance set in Awake,
 * OnGUI draws them with an FPS value, and Update refreshes that value about every half second.
 */
using UnityEngine;
using System.Collections;

public class NyDebug : MonoBehaviour
{	
	public	Rect	drawRect	= new Rect(0, 0, 300, 20);
	public	Color	drawColor	= Color.green;
	public	bool	drawLog		= true;
	public	bool	drawFPS		= true;
	
	static private NyDebug instance;
	private readonly uint NUM_LOG = 20;
	private readonly float FPS_UPDATE_RATE = 0.5f;
	private Queue logQueue = new Queue();
	private float totalTime;
	private float fps;
	private int numFrames;
	
	void Awake()
	{
		instance = this;
	}
	
	
	void OnGUI() 
	{
		if (drawLog == false) {
			return;
		}
		RenderLog(drawRect, drawColor);
	}
	
	public static NyDebug GetInstance()
	{
		return instance;
	}
	
	public static void	PushLog(string str, bool console = false)
	{
		// Awake must have run, since instance is used without a check; strings pushed while
		// drawLog is off are dropped.
		if (instance.drawLog == false) {
			return;
		}
		instance._PushLog(str, console);
	}
	
	public void	_PushLog(string str, bool console = false)
	{
		if (logQueue.Count >= NUM_LOG) {
			logQueue.Dequeue();
		}
		logQueue.Enqueue(str);
		if (console) {
			DebugPlayMode.Log(str);
		}
	}
	
	public void RenderLog(Rect rect, Color color)
	{
		// Rows are drawn upward from the bottom, oldest lowest: three logs of height 20 from y 0
		// start at 40, or at 60 when the FPS label takes row 0.
		float y = rect.y + rect.height*(logQueue.Count-1);
		Color oldColor = GUI.color;
		
		GUI.color = color;
		if (drawFPS) {
			y += rect.height;
			GUI.Label(rect, fps.ToString());
		}
		
		foreach (string item in logQueue) 
		{
			GUI.Label(new Rect(rect.x, y, rect.width, rect.height), item);
			y -= rect.height;
		}
		
		GUI.color = oldColor;
	}
	
	void Update()
	{
		CalcFPS();
	}
	
	private void CalcFPS()
	{
		totalTime += Time.deltaTime;
		numFrames++;
		if (totalTime > FPS_UPDATE_RATE)
		{
			// Average over the window: 31 frames in 0.51 seconds gives about 60.8.
			fps = numFrames / totalTime;
			totalTime = 0;
			numFrames = 0;
		}
	}
}
