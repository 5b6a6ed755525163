/*
 * Lists the player's stored food per attribute in a scrolling grid. Initialize anchors the dialog
 * and starts a coroutine. One frame later that coroutine creates a card for each attribute the
 * master data enables. A second coroutine then waits one more frame before it lays out the grid
 * and resets the scroll position.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;

public class FoodStorageDialog : Dialog {
    public const string PB_PATH = "Prefab/SeineGeneratingFacility/FoodStorageDialog";

    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UIGrid _grid;

    public void Initialize(Dialog.Page_Kind pageType) {
        SetAnchorCamera(pageType, null, false);
        StartCoroutine(SetFoodList());
    }

    private IEnumerator SetFoodList() {
        yield return null;
        bool[] attributeFoods = Dinosaur.GetMasterAttributeFoodEnable();
        if (attributeFoods != null) {
            for (int i = 0; i < attributeFoods.Length; i++) {
                if (attributeFoods[i]) {
                    // Index i becomes attribute id i + 1, and the same index reads the player's
                    // food count. The enable flags and the player's food array must therefore have
                    // the same order, and the food array must be at least as long.
                    FoodStorageCard card = AddFoodStorageCard(i + 1, DApiReceiverData.playerData.attributeFoods[i]);
                }
            }
        }
        StartCoroutine(Reposition());
    }
    private FoodStorageCard AddFoodStorageCard(int attributeId, int foodNum) {
        GameObject obj = Instantiate(Resources.Load(FoodStorageCard.PB_PATH)) as GameObject;
        obj.transform.parent = this._grid.gameObject.transform;
        // The name is the attribute id padded with zeros to three digits, e.g. id 5 gives
        // "List005".
        obj.name = string.Format("List{0:d3}", attributeId);

        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;

        FoodStorageCard card = obj.GetComponent<FoodStorageCard>();
        card.Initialize(gameObject, attributeId, foodNum);

        return card;
    }

    private IEnumerator Reposition() {
        // Runs one frame after the cards are created, so the grid lays out every card at once.
        yield return null;
        this._grid.Reposition();
        this._scrollView.ResetPosition();
    }

    public void ButtonMessageReceiver(string buttonName) {
        if (BusyDialog()) {
            return;
        }

        switch (buttonName) {
            case "CloseBtn":
                CloseDialog(true, true);
                break;
        }
    }
}
