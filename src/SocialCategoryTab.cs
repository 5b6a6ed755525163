/*
 * Manages the social screen's four tabs. The TAB enum order matches the TABName keys, the widget
 * groups and the toggle indices. Initalize builds the widget groups once, stores the callback,
 * switches on the given toggle and applies the visuals. ChangeTab starts Check, which waits one
 * frame, reads which toggle is on, plays a sound if the tab changed, runs the callback and then
 * updates the widgets. The check flag stops a second run from starting while one is pending.
 * selectTab is static, so the current tab is shared across instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// タブ
/// </summary>
public class SocialCategoryTab : TabBase  {
    public static string[] TABName = new string[] { "FrinedList", "FriendInvite", "FriendApplication", "FriendSearch" };
    public UIWidget[] frinedListWidget;
    public UIWidget[] friendInviteWidget;
    public UIWidget[] friendApplicationWidget;
    public UIWidget[] friendSearchWidge;

    //タブで選んだタブ
    public static TAB selectTab;
    public enum TAB {
        FrinedList,
        FriendInvite,
        FriendApplication,
        FriendSearch
    }

    private bool check;

    public static bool _charaChange = false;

    // ステージアイテムの色定義（関数で色RGBを作ると ボタンの Enableを切り替えるとき 引っ掛かって、同じ色形式を定義しました。）
    private readonly Color DISABLE_COLOR = new Color(126f / 255f, 126f / 255f, 126f / 255f);
    public void Initalize(TAB tab, Action action) {
        InitWidgetsGroup();
        tabAction = action;
        selectTab = tab;
        tabToggle[(int)selectTab].value = true;
        SetTab();
        Debug.Log("aaafasfasdfasdfaf");
    }

    public void ChangeTab() {
        StartCoroutine(Check());
        _charaChange = false;
    }
    protected IEnumerator ChangeTabMain(TAB tab) {
        // ChangeTabMain sets the tab directly instead of reading the toggles and plays no sound,
        // but it is guarded by the same check flag as Check.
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

        // Waits one frame before reading the toggles.
        yield return 0;

        // The first toggle whose value is on becomes the selected tab index.
        int index = Array.FindIndex(tabToggle, x => x.value);
        if ((int)selectTab != index) {
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
        }
        selectTab = (TAB)index;

        if (tabAction != null) {
            tabAction();
        }

        check = false;

        SetTab();
    }

    /// <summary>
    /// ウィジットを配列に格納します
    /// </summary>
    private void InitWidgetsGroup() {
        if (widgetsGroup == null) {
            // Built only once; the order here must match the TAB enum.
            widgetsGroup = new UIWidget[][] { frinedListWidget, friendInviteWidget, friendApplicationWidget, friendSearchWidge };
        }
    }

    private void SetTab() {
        for (int i = 0; i < tabToggle.Length; i++) {
            if (i == (int)selectTab) {
                // The selected group is enabled and every other group is greyed with
                // DISABLE_COLOR, about 126/255 per channel.
                EnableTabWidget(widgetsGroup[i], NO_SETTING_DEPTH);
            } else {
                DisableTabWidget(widgetsGroup[i], DISABLE_COLOR);
            }
        }
    }

    public string GetTabName() {
        // Returns the localized text for the key that matches the selected tab.
        return Localization.Get(TABName[(int)selectTab]);
    }
}
