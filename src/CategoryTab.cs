/*
 * Drives a six-tab category selector. Initalize builds the per-tab widget groups, marks the
 * starting toggle and shows only that tab's widgets. ChangeTab starts a coroutine that reads which
 * toggle is on and rejects tabs the current tutorial step forbids. On an accepted tab it plays a
 * sound when the tab differs, runs the callback and redraws. The selection is static, so all
 * instances and GetTabName share it.
 */
using UnityEngine;
using System.Collections;

public class CategoryTab : TabBase
{
    public enum TAB {
        EGG = 0,
        HABITAT = 1,
        BUILDING = 2,
        EXPAND = 3,
        DECOR = 4,
        VALUES = 5,
    }

    /// <summary>
    /// Localization keys indexed by the TAB values, so entries must stay in the enum's order.
    /// </summary>
    public static string[] TABName = new string[] {
        "Eggs",
        "Habitats",
        "Buildings",
        "Expansion",
        "Decoration",
        "Values",        
    };


    public UIWidget[] eggWidget;
    public UIWidget[] habitatWidget;
    public UIWidget[] buildingWidget;
    public UIWidget[] expandWidget;
    public UIWidget[] decorWidget;
    public UIWidget[] valuesWidget;

    public static TAB selectTab;

    bool check;

    /// <summary>
    /// Must run before ChangeTab, because SetTab indexes widgetsGroup, which is only built here.
    /// </summary>
    public void Initalize(TAB tab, System.Action action)
    {
        InitWidgetsGroup();
        tabAction = action;
        selectTab = tab;
        tabToggle[(int)selectTab].value = true;
        SetTab();
    }

    public void ChangeTab()
    {
        StartCoroutine(Check());
    }

    protected System.Collections.IEnumerator Check()
    {
        // The check flag drops calls made while an earlier selection is still waiting its frame.
        if (check)
            yield break;

        check = true;

        // Waits one frame so the toggle values read below include the change made this frame.
        yield return 0;

        var index = System.Array.FindIndex(tabToggle, x => x.value);

        // A refused tab releases the guard and leaves selectTab and the shown widgets as they
        // were.
        if (CheckTutorial((TAB)index) == false)
        {
            check = false;
            yield break;
        }

        if ((int)selectTab != index)
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);

        selectTab = (TAB)index;

        if (this.tabAction != null)
            this.tabAction();

        check = false;

        SetTab();
    }

    void InitWidgetsGroup()
    {
        if (this.widgetsGroup == null)
            this.widgetsGroup = new UIWidget[][] { eggWidget, habitatWidget, buildingWidget, expandWidget, decorWidget, valuesWidget };
    }

    void SetTab()
    {
        for (int i = 0; i < this.tabToggle.Length; i++)
        {
            if (i == (int)selectTab)
                EnableTabWidget(this.widgetsGroup[i], 2);
            else
                DisableTabWidget(this.widgetsGroup[i]);
        }
    }

    public string GetTabName()
    {
        return Localization.Get(TABName[(int)selectTab]);
    }

    /// <summary>
    /// Only tutorial events 4, 1, 24 and 8 restrict the choice: 4 allows only EGG, 1 and 24 only
    /// HABITAT, and 8 only BUILDING. Any other event, or no tutorial, allows every tab.
    /// </summary>
    private bool CheckTutorial(TAB tab)
    {
        var result = true;
        if (TutorialController.InTutorialNow())
        {
            var currentEventNo = TutorialController.GetCurrentTutorialEvent();

            switch (currentEventNo)
            {
                case 4:
                    if ((int)tab != (int)CategoryTab.TAB.EGG)
                        result = false;
                    break;

                case 1:
                case 24:
                    if (tab != CategoryTab.TAB.HABITAT)
                        result = false;
                    break;
                case 8:
                    if (tab != CategoryTab.TAB.BUILDING)
                        result = false;
                    break;
                default:
                    break;
            }
        }
        return result;
    }
}
