/*
 * Slides four cloud objects between the local positions they had at Start and the local origin.
 * Open snaps all four to the origin and moves go1 and go2 back out at once, with go11 and go22
 * following after fDelay_open2. Close enables uiCollider, snaps all four to their start positions
 * and moves them to the origin together. Start must run before either coroutine, since it sets the
 * static instance and the target positions they read. Both coroutines bracket their motion with
 * ActionManager.Start and ActionManager.Finish.
 */
using UnityEngine;
using System.Collections;

public class CloudAnimation : MonoBehaviour {
	public GameObject		go1;
	public GameObject		go2;

	public GameObject		go11;
	public GameObject		go22;

	public float			fTime_open1;
	public float			fTime_close1;
	
	public float			fTime_open2;
	public float			fTime_close2;

	public float			fDelay_open2;

	public BoxCollider		uiCollider;
	public Camera			CloudCamera;
	
	/// <summary>
	/// Start-time local positions: the targets of Open, the starting points of Close, and the
	/// distances used to derive speeds.
	/// </summary>
	Vector3					pos1;
	Vector3					pos2;
	
	Vector3					pos11;
	Vector3					pos22;

	/// <summary>
	/// Assigned in Start; the static methods act on whichever CloudAnimation last ran Start.
	/// </summary>
	static CloudAnimation	instance;

	void Start()
	{
		instance			= this;

		instance.pos1		= go1.transform.localPosition;
		instance.pos2		= go2.transform.localPosition;

		instance.pos11		= go11.transform.localPosition;
		instance.pos22		= go22.transform.localPosition;

		// Off until Close turns it on; Open turns it off again once the clouds are out.
		uiCollider.enabled	= false;

		TipsGUI.SetRenderingRect(instance.CloudCamera);
	}


	////////////////////////////////////////////////////////////////
	//			Core Function									  //
	////////////////////////////////////////////////////////////////
	public static IEnumerator Open()
	{
		ActionManager.Start();

		SetPosition(false);
		
		// The objects start at the origin, so magnitude is the whole distance and each arrives in
		// fTime_open1 seconds: a magnitude of 4 with fTime_open1 of 2 gives 2 units per second.
		float speed_1			= instance.pos1.magnitude / instance.fTime_open1;
		float speed_2			= instance.pos2.magnitude / instance.fTime_open1;
		
		float speed_11			= instance.pos11.magnitude / instance.fTime_open2;
		float speed_22			= instance.pos22.magnitude / instance.fTime_open2;

		float delayTime			= 0f;

		// MoveTowards lands exactly on its target, so this ends once all four have arrived; a pair
		// still waiting on the delay keeps the loop running.
		while (instance.go1.transform.localPosition != instance.pos1 ||
		    instance.go2.transform.localPosition != instance.pos2 ||
		    instance.go11.transform.localPosition != instance.pos11 ||
		    instance.go22.transform.localPosition != instance.pos22)
		{
			instance.go1.transform.localPosition		= Vector3.MoveTowards (instance.go1.transform.localPosition, instance.pos1, speed_1 * Time.deltaTime);
			instance.go2.transform.localPosition		= Vector3.MoveTowards (instance.go2.transform.localPosition, instance.pos2, speed_2 * Time.deltaTime);

			// delayTime grows by each frame's deltaTime after this check, so go11 and go22 first
			// move on the frame after the total reaches fDelay_open2; with a delay of 0 they start
			// on the first frame.
			if (delayTime >= instance.fDelay_open2)
			{
				instance.go11.transform.localPosition	= Vector3.MoveTowards (instance.go11.transform.localPosition, instance.pos11, speed_11 * Time.deltaTime);
				instance.go22.transform.localPosition	= Vector3.MoveTowards (instance.go22.transform.localPosition, instance.pos22, speed_22 * Time.deltaTime);
			}

			delayTime	+= Time.deltaTime;
			yield return 0;
		}
		
		instance.uiCollider.enabled						= false;
		ActionManager.Finish();
	}
	
	public static IEnumerator Close()
	{
		ActionManager.Start();
		instance.uiCollider.enabled						= true;

		// Snapping to the open positions first makes the close always cover the full magnitude its
		// speeds were derived from.
		SetPosition(true);
		
		float speed_1			= instance.pos1.magnitude / instance.fTime_close1;
		float speed_2			= instance.pos2.magnitude / instance.fTime_close1;
		
		float speed_11			= instance.pos11.magnitude / instance.fTime_close2;
		float speed_22			= instance.pos22.magnitude / instance.fTime_close2;

		// Unlike Open, all four move from the first frame with no delay.
		while (instance.go1.transform.localPosition != Vector3.zero ||
		    instance.go2.transform.localPosition != Vector3.zero ||
		    instance.go11.transform.localPosition != Vector3.zero ||
		    instance.go22.transform.localPosition != Vector3.zero)
		{
			instance.go1.transform.localPosition		= Vector3.MoveTowards (instance.go1.transform.localPosition, Vector3.zero, speed_1 * Time.deltaTime);
			instance.go2.transform.localPosition		= Vector3.MoveTowards (instance.go2.transform.localPosition, Vector3.zero, speed_2 * Time.deltaTime);
		
			instance.go11.transform.localPosition		= Vector3.MoveTowards (instance.go11.transform.localPosition, Vector3.zero, speed_11 * Time.deltaTime);
			instance.go22.transform.localPosition		= Vector3.MoveTowards (instance.go22.transform.localPosition, Vector3.zero, speed_22 * Time.deltaTime);

			yield return 0;
		}

		// Finish matches the ActionManager.Start call made at the start of Close.
		ActionManager.Finish();
	}

	////////////////////////////////////////////////////////////////
	//			Core Function									  //
	////////////////////////////////////////////////////////////////
	static void	SetPosition(bool open)
	{
		if (open)
		{
			instance.go2.transform.localPosition	= instance.pos2;
			instance.go1.transform.localPosition	= instance.pos1;
		
			instance.go11.transform.localPosition	= instance.pos11;
			instance.go22.transform.localPosition	= instance.pos22;
		}
		else
		{
			instance.go1.transform.localPosition	= instance.go2.transform.localPosition	=
			instance.go11.transform.localPosition	= instance.go22.transform.localPosition	= Vector3.zero;
		}
	}
}
