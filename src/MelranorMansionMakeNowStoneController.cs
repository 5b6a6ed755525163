/*
 * Shows a stone icon from the serialized atlas only while StoneNumber and ItemIndex are both
 * nonzero, clearing the sprite otherwise. The sprite name is rebuilt every frame, so field changes
 * show on the next Update.
 */
using UnityEngine;

public class MelranorMansionMakeNowStoneController : MonoBehaviour {
	[SerializeField]
	private UIAtlas UIAtlasObject;
	[SerializeField]
	public  int     StoneNumber;                                  // 持っている所持石数
	[SerializeField]
	public  int     ItemIndex;                      // 片方が0の時は何も表示しない．

	private UISprite UISpriteComponent;
	[SerializeField]
	private string SpriteName = "Icon_Sim_IEO_MakeNowStone{0}";

	// Use this for initialization
	void Start () {
		UISpriteComponent = gameObject.GetComponent <UISprite>();
		UISpriteComponent.atlas = UIAtlasObject; 
		UISpriteComponent.spriteName = null;
	}
	
	// Update is called once per frame
	void Update () {
		if (StoneNumber != 0 && ItemIndex != 0) {
			// e.g. StoneNumber 3 gives Icon_Sim_IEO_MakeNowStone3; ItemIndex only decides whether
			// the icon shows.
			UISpriteComponent.spriteName = string.Format(SpriteName,StoneNumber);
		} else {
			UISpriteComponent.spriteName = null;
		}
	}
}
