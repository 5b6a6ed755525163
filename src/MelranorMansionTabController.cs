using UnityEngine;

/// <summary>
/// Shows the on or off sprite for one stone tab; clicks are handled by MelranorMansionTabEvent.
/// </summary>
public class MelranorMansionTabController : MonoBehaviour {

    // 石のタブの画像を管理するクリス
    // タブを押したときのイベントはAlanMansionTabEvent
    
    [SerializeField] int TabNumber; // 1 ~ 5
    
    [SerializeField] UIAtlas UIAtlasObject;
    
    [SerializeField] string SpriteNameOn = "Btn_Sim_IEO_StoneTabOn{0}";
    [SerializeField] string SpriteNameOff = "Btn_Sim_IEO_StoneTabOff{0}";
    
    private UISprite UISpriteComponent;

	void Start () {

        UISpriteComponent = gameObject.GetComponent<UISprite>();
        UISpriteComponent.atlas = UIAtlasObject;

    }

    /// <summary>
    /// Polls the manager every frame, so the tab follows selection changes made from anywhere.
    /// </summary>
    void Update () {

       if (MelranorMansionManager.Instance.SelectedTabNumber == TabNumber) {

           UISpriteComponent.spriteName = string.Format(SpriteNameOn, TabNumber);

       } else {

           UISpriteComponent.spriteName = string.Format(SpriteNameOff, TabNumber);

       }

    }

}
