/*
 * Tells the player that habitats for a dinosaur attribute are full or missing, and offers to open
 * the shop's habitat tab for that attribute. OK opens the shop, and either button closes the
 * dialog.
 */
using DinosaurLib;
using UnityEngine;

public class HabitatBuyDialog : AlertBt2Dialog {
    public const string PB_PATH = "Prefab/AlertDialog/HabitatBuyDialog";
    SortUI.DINOSAUR_ATTRIBUTE _attri;
    public void Initalize(int attributeId, bool full)
    {
        // Attribute ids start at 1, so id 1 reads element 0; when full is true the "full" message
        // is used, otherwise the "none" message.
        var attri = DApiReceiverData.masterDinosaurAttributes[attributeId - 1].name;
        var message = string.Format(full ? Localization.Get("HabitatBuyFullAttributeText") : Localization.Get("HabitatBuyNoAttributeText"), attri);

        this.Initalize(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), message, Page_Kind.MAIN, null, null);
        // Kept for the OK button, which opens the shop filtered by this attribute.
        this._attri = (SortUI.DINOSAUR_ATTRIBUTE)attributeId;
    }
    void ButtonMessageReceiver(string buttonName)
    {
        // Presses are ignored while an action runs or another dialog is busy.
        if (ActionManager.action) return;
        if (BusyDialog())
        {
            return;
        }
        switch (buttonName)
        {
            case "OKButton":
                MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().MakeShopPage(CategoryTab.TAB.HABITAT,this._attri));
                CloseDialog(true, true);
                break;
            case "NoButton":
                CloseDialog(true, true);
                break;
        }//	switch end
    }//	func end
}
