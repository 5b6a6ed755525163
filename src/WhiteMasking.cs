/*
 * Caches the mask's UISprite and Animator in Start and sets its initial active state; the getters
 * return null until Start has run.
 */
using UnityEngine;

public class WhiteMasking : MonoBehaviour
{
	[SerializeField] private GameObject _whiteMask;
	[SerializeField] private bool _initActive = false;
	
	private UISprite _sprite;
	private Animator _anim;

	void Start ()
	{
		_sprite = _whiteMask.GetComponent<UISprite>();
		_anim = _whiteMask.GetComponent<Animator>();

		_whiteMask.SetActive (_initActive);
	}

	public UISprite GetSprite()
	{
		return _sprite;
	}

	public Animator GetAnimator()
	{
		return _anim;
	}
	
	public GameObject GetMaskObj()
	{
		return _whiteMask;
	}
}
