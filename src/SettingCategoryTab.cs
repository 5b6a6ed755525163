/*
 * Runs a three-tab settings selector. Initalize builds the widget groups and shows the starting
 * tab. ChangeTab starts a coroutine that waits a frame, reads the active toggle, plays a sound on
 * a change, runs the callback and redraws. ChangeTabMain selects a given tab directly, without
 * reading toggles or playing a sound. selectTab and _charaChange are static and shared by all
 * instances, and the check flag stops overlapping selections.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingCategoryTab : TabBase
{
    public enum TAB
    {
        Setting,
        Help,
        DeviceChange,
    }
    /// <summary>
    /// Localization keys indexed by TAB, so they must stay in enum order.
    /// </summary>
    public static string[] TABName = new string[]
    {
        "SettingTabTitleSetting",
        "SettingTabTitleHelp",
        "SettingTabTitleDeviceChange",
    };

    public UIWidget[] tab1Widget;
    public UIWidget[] tab2Widget;
    public UIWidget[] tab3Widget;

    public static TAB selectTab;
    public static bool _charaChange = false;
 
    bool check;

    private readonly Color DISABLE_COLOR = new Color(0.49411765f, 0.49411765f, 0.49411765f);
    public void Initalize(TAB tab, System.Action action)
    {
        InitWidgetsGroup();
        tabAction = action;
        selectTab = tab;
        tabToggle[(int)selectTab].value = true;
        SetTab();
Debug.Log("aaafasfasdfasdfaf");
    }

    public void ChangeTab()
    {
        StartCoroutine(Check());
        // Cleared right away, before the coroutine's waiting frame passes.
        _charaChange = false;
    }

    /// <summary>
    /// Returns at once if another selection is in progress, so a call made during Check's waiting
    /// frame is dropped.
    /// </summary>
    protected System.Collections.IEnumerator ChangeTabMain(TAB tab)
    {
        if (check)
            yield break;

        check = true;

        yield return 0;

        selectTab = tab;

        if (this.tabAction != null)
            this.tabAction();

        check = false;

        SetTab();
    }

    protected System.Collections.IEnumerator Check()
    {
        if (check)
            yield break;
 
        _charaChange = false;

        check = true;

        yield return 0;

        var index = System.Array.FindIndex(tabToggle, x => x.value);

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
            this.widgetsGroup = new UIWidget[][] { tab1Widget, tab2Widget, tab3Widget };
    }

    void SetTab()
    {
        for (int i = 0; i < this.tabToggle.Length; i++)
        {
            // Unselected groups are greyed with DISABLE_COLOR rather than the default.
            if (i == (int)selectTab)
                EnableTabWidget(this.widgetsGroup[i], NO_SETTING_DEPTH);
            else
                DisableTabWidget(this.widgetsGroup[i], DISABLE_COLOR);
        }
    }

    public string GetTabName()
    {
        return Localization.Get(TABName[(int)selectTab]);
    }
}
