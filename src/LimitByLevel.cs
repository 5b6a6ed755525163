/*
 * Locks a tab button until the player reaches level 6, checking only once at Start. Below level 6
 * it disables ButtonBase and the collider, greys the sprite to 0.74 and shows the limitation
 * label. Otherwise it restores them and hides the label.
 */
using UnityEngine;

public class LimitByLevel : MonoBehaviour {

    [SerializeField]
    private GameObject limitLabel;
    
    void Start () {

        var tabButton = GetComponent<ButtonBase>();
        var tabButtonCollider = GetComponent<BoxCollider>();
        var buttonSprite      = GetComponent<UISprite>();

        if (CalcPlayerLv.CalcLv(DinosaurLib.DApiReceiverData.playerData.totalExp) < 6) {

            tabButton.enabled = false;
            tabButtonCollider.enabled = false;
            buttonSprite.color = new Color(0.74f, 0.74f, 0.74f);

            // The label is optional; without one, only the button itself changes.
            if (limitLabel == null) return;
            limitLabel.SetActive(true);

            limitLabel.GetComponent<UILabel>().text = Localization.Get("FriendInviteLimitation");
        } else {

            tabButton.enabled = true;
            tabButtonCollider.enabled = true;
            buttonSprite.color = new Color(1f, 1f, 1f);

            if (limitLabel == null) return;
            limitLabel.SetActive(false);
        }
    }
}
