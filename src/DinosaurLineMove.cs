/*
 * Walks the creature straight toward a target transform while its animation reports movement. On
 * touching a line point under the same parent as the current target, it picks a random next target
 * from that point and flips the sprite to face it.
 */
using UnityEngine;

[RequireComponent (typeof(DinosaurAnimation))]
public class DinosaurLineMove : MonoBehaviour{
	private SsSprite _dinosaur;
	public float _moveSpeed = 0.25f;
	public Transform _target;

	private DinosaurAnimation _animation;

	void Start () {
		_dinosaur = this.GetComponent<SsSprite> ();
		_animation = this.GetComponent<DinosaurAnimation> ();
	}
	void OnTriggerEnter(Collider target){
		if (target.tag == "LinePoint" && target.transform.parent == _target.parent) {
			TargetPoint point = target.GetComponent<TargetPoint>();
			_target = point.target[Random.Range(0,point.target.Length)].transform;
			if(_target.position.x > this.transform.position.x){
				_dinosaur.hFlip = true;
			}else{
				_dinosaur.hFlip = false;
			}
		}
	}
	void Update () {
		if(_animation && _animation.move && _target != null){
			// MoveTowards never overshoots, so the creature rests on the target until a trigger
			// replaces it.
			this.transform.position = Vector3.MoveTowards(this.transform.position , _target.position , _moveSpeed * Time.deltaTime);
		}
	}

	public void SetTarget(Transform target){
		_target = target;
	}
}
