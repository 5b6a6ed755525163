/*
 * Turns touch input on the adventure map into object messages and camera zoom. Each frame, when
 * InputAllow is set, a single touch is raycast into the scene, and the object hit on press
 * receives NyOnMouseDown, Drag or Up messages by SendMessage. Two touches pinch-zoom the main
 * orthographic camera within the configured bounds. The boTwoTouch flag links the two modes: after
 * a pinch, the next single touch counts as a fresh press.
 */
using UnityEngine;

public class InputDirectorAdventure : MonoBehaviour {

	public static bool boTwoTouchEnable = true;
    public static bool InputAllow = true;
    //オブジェクトで何かタッチしているか保持するための変数
    private GameObject goTouchedObject = null;
	float fDistance = 0f;
	private bool boTwoTouch;
	public bool boIsInput = false;
	
	int iInputLeftEnd;
	int iInputRightEnd;
	
	public float fMinZoomSize = 1f;
	public float fMaxZoomSize = 2.1f;
	
	
	void Start () {
		
		Rect rect = Camera.main.rect;
		// Touches are accepted only in the band the camera viewport covers. With a width of 1000
		// and rect.x of 0.1, the bounds are 100 and 900.
		iInputLeftEnd = (int)( Screen.width * rect.x );
		iInputRightEnd = Screen.width - iInputLeftEnd;
		
	}
	
	void Update () {

        //タッチ操作を許容しないなら抜ける
        if(!InputAllow) {
            return;
        }

        // マルチタッチ
		Touch[] touches = Input.touches;
		// Exactly one finger goes to OneTouchAction; two fingers take the pinch branch below.
		if( touches.Length == 1 )
			OneTouchAction( touches[0].position, touches[0].phase );
		
		// ピンチイン・ピンチアウト
		if (Input.touchCount == 2) {
			boIsInput = false; //拡大するならtrue
			
			//TouchPhase列挙体　指が触れた：Began、指が動いた：Moved、指が離れた：End、指の動きが止まった：Stationary、動作がシステム側で取り消された：Canceled
			if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began) {	//1本目2本目の指の少なくとも一方が触れた瞬間だったら
				// The baseline distance is reset when either finger lands, so a new pinch doesn't
				// reuse an old gap.
				fDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;
			}
			
			float fDistance2 = (Input.touches[0].position - Input.touches[1].position).magnitude;
			// Change in finger gap since the last frame, in pixels. Positive means the fingers
			// spread, and changes of one pixel or less are ignored.
			float zoomValue = fDistance2 - fDistance;
			
			if( Mathf.Abs(zoomValue) > 1f )
			{
				if (zoomValue > 1f)	//ズームイン
				{
					//ズーム率を比較して許容範囲内ならばそのまま加算 それ以外ならば限界値となる
					if(Camera.main.orthographicSize - zoomValue * Time.deltaTime >= fMinZoomSize)
					{
						// Spreading shrinks the orthographic size, which zooms in. A 30-pixel gain
						// over a 0.02-second frame takes 0.6 off the size, and the size stops at
						// fMinZoomSize.
						Camera.main.orthographicSize -= zoomValue * Time.deltaTime;
					}
					else
					{
						Camera.main.orthographicSize = fMinZoomSize;
					}
				}
				else if (zoomValue < -1f)	//ズームアウト
				{
					//ズーム率を比較して許容範囲内ならばそのまま加算 それ以外ならば限界値となる
					if(Camera.main.orthographicSize - zoomValue * Time.deltaTime <= fMaxZoomSize)
					{
						// Pinching closed subtracts a negative value, so the size grows, capped at
						// fMaxZoomSize.
						Camera.main.orthographicSize -= zoomValue * Time.deltaTime;
					}
					else
					{
						Camera.main.orthographicSize = fMaxZoomSize;
					}
				}

				float z = Camera.main.orthographicSize;
				// The camera's transform scale follows the orthographic size on all three axes.
				Camera.main.transform.localScale = new Vector3(z,z,z);
			}
			
			// Storing the current gap makes the next frame's zoomValue a per-frame change.
			fDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;
			boTwoTouch = true;		
		}
		else if( touches.Length != 1 )
		{
			// No fingers, or three or more, clear boIsInput.
			boIsInput = false;
		}
	}

	/// <summary>
	/// ワンタップ入力
	/// </summary>
	/// <param name="pos"> Position </param>
	/// <param name="tp"> Touch Phase </param>
	void OneTouchAction(Vector2 pos, TouchPhase tp)
	{
		// Set before the touch-area test, so a touch outside the band still counts as input.
		boIsInput = true;
		
		if (!IsInsideTouchArea((int)pos.x))
			return;
		
		// レイを飛ばし、オブジェクトがあるかどうか確認する
		RaycastHit hit;
		// The ray starts at the touch's world point, aims along (0, -1, 100) and is limited to 100
		// units.
		Ray ray = new Ray(Camera.main.ScreenToWorldPoint(pos), new Vector3(0, -1, 100));

		string key = GetTouchEventName(tp);
		if (!Physics.Raycast(ray, out hit, 100f))
			return;
		if (!EventHitObject(hit.transform))
			return;
		
		// 指が当たったオブジェクトがTouchedオブジェクトに登録されていなかったら登録
		if (tp == TouchPhase.Began || boTwoTouch)
		{
			goTouchedObject = hit.transform.gameObject;
			key = "NyOnMouseDown";
			boTwoTouch = false;
		}

		//チュートリアル中
		if( CheckTutorial(tp) == false )
			return;


		if (goTouchedObject != null)
		{
			// マップ上で指が離れた時は指の座標を渡す
			if (tp == TouchPhase.Ended &&
			    (goTouchedObject.name == "MapCollider" ||
				 goTouchedObject.name == "Drag"))//(ネストを浅くするため&&外に記述
			{
				// Releasing over MapCollider or Drag sends the world hit point with the message,
				// so the receiver knows where the finger lifted.
				goTouchedObject.SendMessage(key, hit.point, SendMessageOptions.DontRequireReceiver );
			}			
			else if(!(hit.transform.name == "Drag" && key == "NyOnMouseUp" ) )
			{
				// Other objects get the message with no argument. A release whose ray hits Drag
				// sends nothing here.
				goTouchedObject.SendMessage(key, SendMessageOptions.DontRequireReceiver);
			}
			
			// Clearing on Ended ends the capture; the next press picks a new object.
			if (tp == TouchPhase.Ended)
				goTouchedObject = null;
		}
	}
	
	/// <summary>
	/// Checks the tutorial.
	/// </summary>
	/// <returns>
	/// true  = チュートリアルのボタン処理を実行する
	/// false = ボタン処理の終了
	/// </returns>
	private bool CheckTutorial(TouchPhase tp)
	{
		// Returns true for every phase, so dispatch always continues past this check.
		return true;
	}
	
	private bool ObjectTutorialCheck(TouchPhase tp, GameObject accept)
	{
        return true;
	}	
	
	/// <summary>
	/// タッチフェイズからボタン名を取得する
	/// </summary>
	/// <param name="phase">Phase.</param>
	private string GetTouchEventName(TouchPhase phase)
	{
		switch (phase) 
		{
			case TouchPhase.Began:
				return "NyOnMouseDown";
			case TouchPhase.Stationary:
				//longTapボタンのモーダル外処理が汚かったので修正のため少し条件を付加
				if(ObjectCollider.goSelectedObject)//あれば
				{
					return string.Empty;//何もしない	
				}
				return "NyOnMouseDrag";

			case TouchPhase.Moved:
				return "NyOnMouseDrag";
			case TouchPhase.Ended:
				return "NyOnMouseUp";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// オブジェクト取得
	/// </summary>
	/// <returns>コライダーチェック</returns>
	/// <param name="layObject">TransForm</param>
	private bool EventHitObject(Transform layObject)
	{
		// Only objects named Collider or MapCollider, or those on layer 12, accept touch messages.
		return layObject.name == "Collider" ||
				layObject.name == "MapCollider" ||
				layObject.gameObject.layer == 12;//効果音オブジェクト
	}

	/// <summary>
	/// タッチエリアの判定を調査する
	/// </summary>
	/// <param name="xPosition">現在のXPosition</param>
	bool IsInsideTouchArea( int xPosition )
	{
		return (iInputLeftEnd < xPosition && xPosition < iInputRightEnd);
	}
	
}
