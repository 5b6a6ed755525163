/*
 * Sets one render queue value on every material of the attached Renderer. It applies in Start,
 * each time _Change is ticked, in OnEnable when _OnEnable is set, and in ChangeQueue.
 * GameObjectChangeQueue does the same for any other object.
 */
using UnityEngine;

/// <summary>
/// マテリアルのレンダーキュー
/// </summary>
public class ChangeRenderQueue : MonoBehaviour {
	[SerializeField] private bool _OnEnable;
	public bool _Change;
	/// <summary>
	/// 3000 is Unity's Transparent queue.
	/// </summary>
	[SerializeField] private int _RenderQueue = 3000;
	
	// Use this for initialization
	void Start () {
		if(this.gameObject.GetComponent<Renderer>().material != null)
		{
			this.gameObject.GetComponent<Renderer>().material.renderQueue = _RenderQueue;
		}
		if(this.gameObject.GetComponent<Renderer>().materials !=null)
		{
	   		// Renderer.materials gives per-renderer instances, so only this renderer's copies
	   		// change, not the shared assets.
	   		for(int i=0;i<GetComponent<Renderer>().materials.Length;i++)     
			{
			    Material mat= GetComponent<Renderer>().materials [i];
			    mat.renderQueue = _RenderQueue;
		   	}
		}
	}
	void Update()
	{
	   if(_Change)
	   {
		  Start();
	   }
		// The flag is cleared every frame, so ticking it in the inspector applies the queue once.
		_Change=false;
	}

	void OnEnable()
	{
		if (_OnEnable) {
			Start ();
		}
	}

	public void ChangeQueue(int value)
	{
		_RenderQueue = value;
		Start ();
	}

	public static void GameObjectChangeQueue(GameObject obj,int value)
	{
		if(obj.GetComponent<Renderer>().materials !=null)
		{
			for(int i=0;i<obj.GetComponent<Renderer>().materials.Length;i++)     
			{
				Material mat= obj.GetComponent<Renderer>().materials [i];
				mat.renderQueue = value;
			}
		}
	}
}
