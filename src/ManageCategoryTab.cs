/*
 * Switches the manage screen's category tabs. Each TAB value indexes tabToggle, widgetsGroup and
 * TABName, so their orders must match. User changes go through Check, which reads the active
 * toggle a frame later, and code-driven changes go through ChangeTabCharaChangeMode. Both run the
 * tab action and then SetTab, which enables the selected widget group and greys out the rest.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 管理画面のカテゴリタブクラス
/// </summary>
public class ManageCategoryTab : TabBase {
    public enum TAB {
        EditTeam = 0,
        LeaderChange,
        Placement,
        Summary,
    }

    public UIWidget[] editTeamWidget;
    public UIWidget[] leaderChangeWidget;
    public UIWidget[] placementWidget;
    public UIWidget[] summaryWidge;

    public static string[] TABName = {
      "EditTeam",
      "LeaderChange",
      "Placement" ,
      "Summary"
  };

    /// <summary>
    /// Static, so the selected tab and _charaChange are shared by every instance.
    /// </summary>
    public static TAB selectTab;
     /// <summary>
     /// Blocks a second Check or ChangeTabMain while one is waiting out its frame.
     /// </summary>
     bool check = false;
     readonly Color32 DISABLE_COLOR = new Color32( 126, 126, 126, 255 );
    
    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Initalize(TAB tab, System.Action action) {
        InitWidgetsGroup();
        tabAction = action;
        selectTab = tab;
        tabToggle[(int)selectTab].value = true;
        SetTab();
    }

    /// <summary>
    /// タブ変更
    /// </summary>
    public void ChangeTab() {
        StartCoroutine( Check() );
        _charaChange = false;
    }

    
    public void ChangeTabCharaChangeMode( TAB tab ){
        
        selectTab = tab;

        tabToggle[ (int)selectTab ].value = true;

        StartCoroutine( ChangeTabMain( tab ) );
        _charaChange = true;
    }





    public static bool _charaChange = false;



    /// <summary>
    /// タブ変更
    /// </summary>
    protected IEnumerator ChangeTabMain(TAB tab) {
        if (check) {
            yield break;
        }
        check = true;

        yield return 0;

        selectTab = tab;

        if (tabAction != null) {
            tabAction();
        }
        check = false;

        SetTab();
    
    }

    protected IEnumerator Check() {
        if (check) {
            yield break;
        }
        _charaChange = false;
        check = true;

        yield return 0;

        // FindIndex returns -1 when no toggle is on, and SetTab then matches no group and disables
        // all of them.
        int index = System.Array.FindIndex(tabToggle, x => x.value);
        if (selectTab != (TAB)index) {
            SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT );
        }

        selectTab = (TAB)index;

        if (tabAction != null) {
            tabAction();
        }
        check = false;

        SetTab();
    }

    private void InitWidgetsGroup() {
        // Built only once; Initalize calls this before SetTab indexes the groups.
        if (widgetsGroup == null) {
            widgetsGroup = new UIWidget[][] { editTeamWidget, leaderChangeWidget, placementWidget, summaryWidge };
        }
    }

    private void SetTab() {
        for (int i=0; i<tabToggle.Length; i++) {
            if (i == (int)selectTab) {
                EnableTabWidget(widgetsGroup[i]);
            } else {
                DisableTabWidget(widgetsGroup[i], DISABLE_COLOR);
            }
        }
    }

    public string GetTabName() {

        return Localization.Get( TABName[ (int)selectTab ] );
    }
}
