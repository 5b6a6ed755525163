/*
 * Relays mouse-up events from click proxies to a target object by message name, and swings objects
 * back and forth on a sine wave around their starting local position. The map-object variant
 * reuses the same motion but sets its own length and period in Start, replacing any inspector
 * values.
 */
using UnityEngine;

public class HarvestBalloonCollision : MonoBehaviour
{
	public GameObject goCollider;	// 충돌 요청할 Stage_Object

	private void NyOnMouseUp()
	{
		// Harvest requests are dropped until map objects have finished loading; the movie relay
		// below has no such check.
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			return;
		else
		{
			goCollider.SendMessage("MHarvestFoods");
		}
	}
}

public class MapMovieCollision : MonoBehaviour
{
	public GameObject goCollider;	// 충돌 요청할 Stage_Object

	private void NyOnMouseUp()
	{
		//예외처리는 SendObject에서
		goCollider.SendMessage("MMovie");
	}
}

//--------------------------------------------------------------
// 왔다리 갔다리 움직이는 Script
//  - Alert 느낌으로 움직임
//--------------------------------------------------------------
public class CanMoveAlert : MonoBehaviour
{
	//--------------------------------------------------------------
	// 변수
	//--------------------------------------------------------------
	public float fMoveLength = 10;

	protected Vector3 vecCenterPos;
	private float fTheta;
	public float fRoundTime = 1;
	public bool upDown = true;
	//--------------------------------------------------------------
	// 기본 유니티 함수
	//--------------------------------------------------------------
	void Awake()
	{
		// The center is captured once here; FixedUpdate pulls the object back around it every
		// step, so call UpdateCenterPos after moving the object elsewhere.
		vecCenterPos = transform.localPosition;
	}

	void Start()
	{
		fTheta = 0;
	}

	protected void FixedUpdate()
	{
		// Theta advances 2π per fRoundTime seconds; for example, with fRoundTime 1 and fMoveLength
		// 10, after 0.25 s theta is π/2 and the offset peaks at 5.
		fTheta += Mathf.PI * 2 / fRoundTime * Time.deltaTime;
		// Wrapping keeps theta in [0, 2π) so it never grows without bound.
		fTheta = Mathf.Repeat(fTheta, Mathf.PI * 2);

		Vector3 vecResultPos;
		if (upDown)
			vecResultPos = Vector3.up * fMoveLength / 2 * Mathf.Sin(fTheta);
		else
			vecResultPos = Vector3.left * fMoveLength / 2 * Mathf.Sin(fTheta);

		// The offset spans half of fMoveLength on each side of the center, so total travel is
		// fMoveLength.
		transform.localPosition = vecCenterPos + vecResultPos;
	}

	public void UpdateCenterPos(Vector3 pos)
	{
		vecCenterPos = pos;
	}
}

//--------------------------------------------------------------
// Stage_Object를 위로, 아래로 움직이는 Script
//  - 왔다리 갔다리 움직이는 Script 상속받음
//  - Alert 느낌으로 움직임
//  - Stage_Object에 붙어서 쓰이기 위해 사용함
//--------------------------------------------------------------
public class CanMoveAlertMapObject : CanMoveAlert
{
	//--------------------------------------------------------------
	// 변수 재설정
	//--------------------------------------------------------------
	void Awake()
	{
		vecCenterPos = transform.localPosition;
	}
	//--------------------------------------------------------------
	// 기본 유니티 함수
	//--------------------------------------------------------------
	void Start()
	{
		// Both values are set in Start, giving a swing of 40 each way over a 1.6 s cycle.
		fMoveLength = 80;
		fRoundTime = 1.6f;
	}
}
