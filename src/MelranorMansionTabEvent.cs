/*
 * Each handler passes its tab number, 1 to 5, to MelranorMansionManager.SelectedTab; these are the
 * TabNumber values the tab controllers compare against SelectedTabNumber.
 */
using UnityEngine;

public class MelranorMansionTabEvent : MonoBehaviour {
	// タブを押した際のイベント

    public void OnClickGreenSoneTab() {
        MelranorMansionManager.Instance.SelectedTab(1);
    }

    public void OnClickBlueStoneTab() {
        MelranorMansionManager.Instance.SelectedTab(2);
    }

    public void OnClickOrangeStoneTab() {
        MelranorMansionManager.Instance.SelectedTab(3);
    }

    public void OnClickPinkStoneTab() {
        MelranorMansionManager.Instance.SelectedTab(4);
    }

    public void OnClickWhiteStoneTab() {
        MelranorMansionManager.Instance.SelectedTab(5);
    }
}
