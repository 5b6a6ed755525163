/*
 * Selects the row on release only if no drag happened since the press, so dragging the list
 * selects nothing.
 */
using UnityEngine;

public class MelranorMansionStoneListEvent : MonoBehaviour {
    bool isDrag = false;

    public void OnDrag(Vector2 delta) {
		isDrag = true;
	}

	public void OnPress(bool isDown) {
		if (isDown) {
			isDrag = false;
		} else {
            if (!isDrag) {
                gameObject.GetComponent<MelranorMansionStoneListController>().SelectedStoneList();
            }
        }
	}
}
