/*
 * Turns touch input into camera zoom and object events. One finger is raycast from the main camera
 * into the scene, and the object hit on the press receives NyOnMouseDown, NyOnMouseDrag and
 * NyOnMouseUp through SendMessage; two fingers pinch the orthographic size between fMinZoomSize
 * and fMaxZoomSize and report it through mainCameraChangeEvent. Init must be run as a coroutine to
 * set the horizontal band that accepts touches, and while a tutorial runs CheckTutorial filters
 * which phases and objects get events. goTouchedObject carries the pressed object across frames.
 */
using UnityEngine;
using System.Collections;

public class InputDirector : MonoBehaviour {
	public float	fMinZoomSize		= 3.75f;
	public float	fMaxZoomSize		= 19.5f;

	/// <summary>
	/// Invoked on every zoom step without a null check, so a handler must be subscribed before
	/// pinching.
	/// </summary>
	public static event System.Action<Vector3>	mainCameraChangeEvent;

	private GameObject	goTouchedObject	= null;
	
	private float		fDistance		= 0f;				// ピンチ距離(2本指時のみ）
	
	/// <summary>
	/// Set by a pinch so that the next single-finger frame is treated as a fresh press.
	/// </summary>
	private bool		boTwoTouch		= false;			// 2本指タッチの状態からの解除かどうか

	private int 		iInputLeftEnd	= 0;				// 有効なタッチ域の左端（メイン画面より左にあれば無効）
	private int 		iInputRightEnd	= 0;				// 右
	
	public	bool		boIsInput		= false;			// 入力を受け付けたかどうか
	
	public	static bool	boTwoTouchEnable = true;			// 2本指タッチ入力を受け付けるかどうか

	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Waits one frame, then sets a band mirrored around the screen centre from the main camera
	/// viewport x: a 1000-pixel screen with rect.x 0.1 accepts x from 101 to 899. Before this runs
	/// both ends are 0 and every single touch is rejected.
	/// </summary>
	public IEnumerator Init()
	{
		yield return null;

		Rect	rec		= Camera.main.rect;
		
		iInputLeftEnd	= (int)(Screen.width * rec.x);
		iInputRightEnd	= Screen.width - iInputLeftEnd;
	}

	// Update is called once per frame
	void Update () {
		Touch[]	touchs	= Input.touches;

		switch (touchs.Length)
		{
		case 1:
			OneTouchAction (touchs[0].position, touchs[0].phase);
			break;

		case 2:
			if (boTwoTouchEnable && Input.touchCount == 2)
			{
				boIsInput		= false;

				if (Input.touches[0].phase == TouchPhase.Began ||
				    Input.touches[1].phase == TouchPhase.Began)
				{
					// Resetting the baseline when either finger lands makes the first pinch
					// frame's difference zero, so the zoom never jumps.
					fDistance	= (Input.touches[0].position - Input.touches[1].position).magnitude;
				}

				// Positive diff means the fingers spread and the size shrinks by diff times
				// deltaTime: spreading 50 pixels at deltaTime 0.02 lowers it by 1, clamped at
				// fMinZoomSize; a negative diff grows it up to fMaxZoomSize. Changes within 1
				// pixel are ignored.
				float	diff	= (Input.touches[0].position - Input.touches[1].position).magnitude - fDistance;

				if (Mathf.Abs(diff) > 1f)
				{
					if (diff > 1f)
					{
						if (Camera.main.orthographicSize - diff * Time.deltaTime >= fMinZoomSize)
						{
							Camera.main.orthographicSize	-= diff * Time.deltaTime;
						}
						else
						{
							Camera.main.orthographicSize	= fMinZoomSize;
						}
					}
					else
					if (diff < -1f)
					{
						if (Camera.main.orthographicSize - diff * Time.deltaTime <= fMaxZoomSize)
						{
							Camera.main.orthographicSize	-= diff * Time.deltaTime;
						}
						else
						{
							Camera.main.orthographicSize	= fMaxZoomSize;
						}
					}
	
					float	total	= Camera.main.orthographicSize;
	
					Camera.main.transform.localScale		= new Vector3(total, total, total);
	
					mainCameraChangeEvent.Invoke(new Vector3(total, total, total));
				}
				
				// The baseline moves every frame, so diff measures only this frame's finger
				// movement.
				fDistance			= (Input.touches[0].position - Input.touches[1].position).magnitude;
				boTwoTouch			= true;
			}
			else
			{
				boIsInput			= false;
			}
			break;

		default:
			boIsInput				= false;
			break;
		}
	}

	/// <summary>
	/// Outside a tutorial everything passes. Otherwise events that need no object allow only Began
	/// and Moved, events tied to a building defer to ObjectTutorialCheck with that building, and
	/// some events switch between the two by tutorialCount. The indexed lists must already hold the
	/// indexed entries.
	/// </summary>
	bool	CheckTutorial(TouchPhase t)
	{
		if (!TutorialController.InTutorialNow())
			return true;

		switch (TutorialController.GetCurrentTutorialEvent())
		{
		case (int)TutorialController.TutorialEvent.EVENT_GOALS:
		case (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS:
		case (int)TutorialController.TutorialEvent.EVENT_BUY_EGG:
		case (int)TutorialController.TutorialEvent.EVENT_FINISH_PLACE_EGG:
		case (int)TutorialController.TutorialEvent.EVENT_BUY_FOODHOUSE:
			return (t == TouchPhase.Moved || t == TouchPhase.Began) ? true : false;

		case (int)TutorialController.TutorialEvent.EVENT_BUILD_HABITATS:
		case (int)TutorialController.TutorialEvent.EVENT_FINISH_HABITATS:
		case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR:
			return ObjectTutorialCheck(t, GameObjectList.habitats[0]);

		case (int)TutorialController.TutorialEvent.EVENT_BUILD_HABITATS_2:
			return ObjectTutorialCheck(t, GameObjectList.habitats[1]);

		case (int)TutorialController.TutorialEvent.EVENT_BREED:
		case (int)TutorialController.TutorialEvent.EVENT_BREED_PLACE:
			return ObjectTutorialCheck(t, GameObjectList.lab);

		case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG:
		case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_2:
		case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_3:
			if (TutorialController.tutorialCount == 3)
			{
				return	true;
			}
			else
			{
				return	ObjectTutorialCheck(t, GameObjectList.nest);
			}

		case (int)TutorialController.TutorialEvent.EVENT_MAKE_FOOD:
		case (int)TutorialController.TutorialEvent.EVENT_MAKEING_FOOD:
			if (TutorialController.tutorialCount == 0)
			{
				return (t == TouchPhase.Moved || t == TouchPhase.Began) ? true : false;
			}
			else
			{
				return	ObjectTutorialCheck(t, GameObjectList.foodhouse[0]);
			}

		case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_2:
			if (TutorialController.tutorialCount == 2)
			{
				return (t == TouchPhase.Moved || t == TouchPhase.Began) ? true : false;
			}
			else
			{
				return ObjectTutorialCheck(t, GameObjectList.habitats[0]);
			}

		case (int)TutorialController.TutorialEvent.EVENT_FINISH_FOOD:
			return	ObjectTutorialCheck(t, GameObjectList.foodhouse[0]);

		default:
			return (t == TouchPhase.Moved || t == TouchPhase.Began) ? true : false;
		}
	}

	void	OneTouchAction(Vector2 pos, TouchPhase tp)
	{
		// Set before the area check, so a touch outside the band still counts as input.
		boIsInput		= true;

		if (!IsInsideTouchArea((int)pos.x))
			return;

		// Direction (0, -1, √3) has length 2 and points 30 degrees below horizontal toward +z; the
		// ray reaches 100 units.
		Ray	ray			= new Ray(Camera.main.ScreenToWorldPoint(pos), new Vector3(0f, -1, Mathf.Sqrt(3f)));

		string	touchEventName	= GetTouchEventName(tp);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 100f))
		{
			// Hits on objects outside the accepted names and layer are ignored, leaving
			// goTouchedObject as it was.
			if (!EventHitObject(hit.transform))
				return;
			
			if (tp == TouchPhase.Began || boTwoTouch) 
			{
				// An Image_Collider hit is redirected to the ObjectCollider found under its
				// great-grandparent.
				if (hit.transform.name != "Image_Collider")
				{
					goTouchedObject		= hit.transform.gameObject;
				}
				else
				{
					goTouchedObject		= hit.transform.parent.parent.parent.GetComponentInChildren<ObjectCollider>().gameObject;
				}

				// The press is reported as NyOnMouseDown whatever the phase, since this may be the
				// first frame after a pinch.
				touchEventName		= "NyOnMouseDown";
				boTwoTouch			= false;
			}

			// Runs after the capture, so the pressed object is recorded even when the tutorial
			// refuses this event.
			if (!CheckTutorial(tp)) return;

			if (goTouchedObject != null) 
			{
				// A release on an object named MapCollider or Drag gets the hit point as the
				// message argument.
				if (tp == TouchPhase.Ended && (goTouchedObject.name == "MapCollider" || goTouchedObject.name == "Drag"))
				{
					goTouchedObject.SendMessage (touchEventName, hit.point, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					if (!(hit.transform.name == "Drag" && touchEventName == "NyOnMouseUp"))
						goTouchedObject.SendMessage (touchEventName, SendMessageOptions.DontRequireReceiver);
				}


				if (tp == TouchPhase.Ended)
				{
					goTouchedObject.SendMessage ("ForcingOnMouseUp", SendMessageOptions.DontRequireReceiver);//接触解除判定
				}
			
				if (tp == TouchPhase.Ended)
				{
					goTouchedObject	= null;
				}
			}
		}
	}
	
	// チュートリアル時の特別処理
	bool	ObjectTutorialCheck(TouchPhase tp, GameObject accept)
	{
		// goTouchedObject is null when the touch began off any object; such a touch is refused.
		if (goTouchedObject == null) return false;
		// While something is selected, only a release on a direct child of accept, or on one of
		// its balloons four levels below it, passes; with nothing selected, Began and Moved always
		// pass and other phases need that same match.
		if (ObjectCollider.goSelectedObject)						// 選択中なら
		{
			if (goTouchedObject.transform.parent.gameObject == accept || 
				((goTouchedObject.name == "CollectBalloon" || 
			  	goTouchedObject.name == "HarvestBalloon" || 
			  	goTouchedObject.name == "ExpBalloon") && 
			  	goTouchedObject.transform.parent.parent.parent.parent.gameObject == accept))
			{													// 選択対象なら
				return tp == TouchPhase.Ended ? true : false;
			}

			return	false;
		}
		else
		{															// 選択中でないなら
			if (tp == TouchPhase.Moved || tp == TouchPhase.Began)
			{
				return	true;
			}

			return	goTouchedObject.transform.parent.gameObject == accept || 
					(goTouchedObject.name == "CollectBalloon" || 
					goTouchedObject.name == "HarvestBalloon" || 
					goTouchedObject.name == "ExpBalloon") && 
					goTouchedObject.transform.parent.parent.parent.parent.gameObject == accept ? true : false;
		}
	}

	string	GetTouchEventName(TouchPhase phase)
	{
		switch (phase)
		{
		case TouchPhase.Began:
			return "NyOnMouseDown";

		case TouchPhase.Stationary:
			// A held finger counts as a drag only while nothing is selected.
			return ObjectCollider.goSelectedObject ? string.Empty : "NyOnMouseDrag";

		case TouchPhase.Moved:
			return "NyOnMouseDrag";

		case TouchPhase.Ended:
			return "NyOnMouseUp";

		default:
			return string.Empty;
		}
	}
	
	bool	EventHitObject(Transform layObject)
	{
		// Names are matched exactly; any object on layer 12 is also accepted.
		return	layObject.name == "Collider" || 
				layObject.name == "Drag" || 
				layObject.name == "MapCollider" || 
				layObject.name == "ExpBalloon" || 
				layObject.name == "Balloon" || 
				layObject.name == "BreedBalloon" || 
				layObject.name == "HarvestBalloon" || 
				layObject.name == "ExploreBalloon" || 
				layObject.name == "CollectBalloon" || 
				layObject.name == "Image_Collider" || 
				layObject.gameObject.layer == 12 ? true : false;
	}
	
	bool	IsInsideTouchArea(int xPosition)
	{
		return iInputLeftEnd < xPosition && xPosition < iInputRightEnd ? true : false;
	}
}
