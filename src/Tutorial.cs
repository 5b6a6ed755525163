/*
 * Tutorial overlay panel created from a prefab under a parent, keeping the last-awakened instance
 * in a static field. Text can be set directly or queued with AddSetInfo; each click shows the next
 * queued line and, once the queue is empty, raises onTapTutorial instead. SetDepth and
 * SetRenderQueue save the panel's previous value so that ResetDepth and ResetRenderQueue can
 * restore it, so each Set should be paired with its Reset before the next Set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {

	public enum ArrowRotation
	{
		Up = 180,
		Right = 90,
		Down =0,
		Left =270
	}

	public UILabel _info;
	private static  Tutorial instance;

	private const float ALIGN_LEFT_POSITION_X = 414.0f;

	//イベントデリゲート
	public delegate void OnTapTutorial ();

	/// <summary>
	/// Starts with an empty delegate, so raising it needs no null check even when nobody has
	/// subscribed.
	/// </summary>
	public event OnTapTutorial onTapTutorial = delegate {};
	
	private	Queue<string> infoQueue;
	[SerializeField]UISprite tutorialFinger;
	private int oldDepth;
	private int oldRenderQueue;
	private static string PF = "Prefab/Common/Tutorial";

	private void Awake(){
		// A later instance overwrites this, so GetInstance returns the most recently awakened
		// tutorial.
		instance = this;
		infoQueue = new Queue<string>();
		if(tutorialFinger != null)
		{
			tutorialFinger.enabled = false;
		}
	}

	void Destory(){
		instance = null;
	}


	void OnClick(){
		// With two queued lines, clicks one and two show them and click three raises
		// onTapTutorial.
		if(infoQueue.Count == 0)
		{
			onTapTutorial();
		}
		else
		{
			SetInfo();
		}
	}

	public void SetInfo(string info){
		if(_info!=null){
			_info.text =info;
		}
	}
	public void SetInfo(){
		// Called with an empty queue, this clears the label to an empty string.
		string info = string.Empty;
		if(infoQueue.Count > 0)
		{
			info = infoQueue.Dequeue();
		}
		if(_info!=null){
			_info.text = info;
		}
	}


	public void SetInfoAlignLeft()
	{
		_info.alignment = NGUIText.Alignment.Left;
		// Moves only the label's x to 414 local units, keeping y and z.
		_info.transform.localPosition = new Vector3(ALIGN_LEFT_POSITION_X , _info.transform.localPosition.y, _info.transform.localPosition.z);
	}

	public void AddSetInfo(string info)
	{
		infoQueue.Enqueue(info);
	}


	public static Tutorial OpenTutorial (Vector3 pos,GameObject parent)
	{
		
		// Loads the prefab from Resources on each call, so every call makes a new instance,
		// parented with identity rotation and unit scale.
		GameObject obj = Instantiate(Resources.Load(PF)) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = pos;
		
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		Tutorial tutorial = obj.GetComponent<Tutorial>();
		return tutorial;
	}

	public static Tutorial GetInstance()
	{
		return instance;
	}


	#region

	/// <summary>
	/// Sets the depth.
	/// </summary>
	/// <param name="depth">Depth.</param>
	public void SetDepth (int depth) 
	{
		UIPanel commonPanel = this.gameObject.GetComponent<UIPanel>();
		if (commonPanel != null) {
			// Only the value seen by the latest SetDepth is kept, so calling it twice before
			// ResetDepth loses the original depth.
			this.oldDepth = commonPanel.depth;
			commonPanel.depth = depth;
		}
	}
	
	/// <summary>
	/// Resets the depth.
	/// </summary>
	public void ResetDepth()
	{
		UIPanel commonPanel = this.gameObject.GetComponent<UIPanel>();
		if (commonPanel != null) {
			commonPanel.depth = this.oldDepth;
		}
	}

	/// <summary>
	/// Sets the render queue.
	/// </summary>
	/// <param name="queue">Queue.</param>
	public void SetRenderQueue(int queue) 
	{
		UIPanel commonPanel = this.gameObject.GetComponent<UIPanel>();
		if (commonPanel != null) {
			this.oldRenderQueue = commonPanel.startingRenderQueue;
			commonPanel.startingRenderQueue = queue;
		}
	}
	
	/// <summary>
	/// Resets the render queue.
	/// </summary>
	public void ResetRenderQueue()
	{
		UIPanel commonPanel = this.gameObject.GetComponent<UIPanel>();
		if (commonPanel != null) {
			commonPanel.startingRenderQueue = this.oldRenderQueue;
		}
	}

	public void SetTutorialFinger(bool b)
	{
		if(tutorialFinger != null)
		{
			if(b)
			{
				tutorialFinger.enabled = true;
			}
			else
			{
				tutorialFinger.enabled = false;
			}
		}

	}

	/// <summary>
	/// 画面の表示非表示切り替えメソッド
	/// </summary>
	/// <param name="b">If set to <c>true</c> b.</param>
	public void SetActive(bool b)
	{
		this.gameObject.SetActive(b);
	}

	/// <summary>
	/// Sets the collider.
	/// </summary>
	/// <param name="b">If set to <c>true</c> b.</param>
	public void SetCollider(bool b)
	{
		BoxCollider commonCollider = this.gameObject.GetComponent<BoxCollider>();
		if(commonCollider != null)
		{
			commonCollider.enabled = b;
		}
	}
	
	#endregion
}
