/*
 * Relays a tap on the alert to the collider's DestroyObstacle once map loading has ended.
 */
using UnityEngine;

public class ObstacleAlertCollision : MonoBehaviour {
	public GameObject goCollider;

	void NyOnMouseUp() {
		if(!StageDirectorWithServer.makeMapObjectLoadEnd) { return; }
		goCollider.SendMessage("DestroyObstacle");
	}
}
