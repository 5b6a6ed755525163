/*
 * Shows the widgets of one goal category tab and hides the other's, keeping the chosen tab in a
 * static field. Initalize sets the starting tab and its toggle, and ChangeTab later reads which
 * toggle is on, stores it and calls the stored action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoalCategoryTab : TabBase {

	public static string[] TABName = new string[]{
	    "Feature",
	    "Event"
	};
	
	public enum TAB {
	    FEATURE=0,
	    EVENT,
	};

	/// <summary>
	/// Static, so every instance shares it, and GetTabName reads it.
	/// </summary>
	public static TAB selectTab;
	
	public UIWidget[] featureWidget;
	public UIWidget[] eventWidget;
	
	private bool check = false;

	public void Initalize(TAB tab, Action action){
		InitWidgetsGroup();
		
		tabAction = action;
	    selectTab=tab;
	    tabToggle[(int)selectTab].value=true;
	    SetTab();
	}

	/// <summary>
	/// ゴールカテゴリータブを切り替えた時
	/// </summary>
	public void ChangeTab() {
		StartCoroutine(Check());
	}
	
	
	protected IEnumerator Check() {
		// A ChangeTab call is dropped while an earlier check is still waiting for its frame.
		if(check){ yield break; }
		check = true;
		// The toggles are read one frame later, not at the moment of the call.
		yield return 0;
		int index = Array.FindIndex (tabToggle, x => x.value);
		
		if((int)selectTab != index) {
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
	    selectTab = (TAB)index;
		if(tabAction!=null) {
			tabAction();
		}
		check = false;
		SetTab();
	}

	private void InitWidgetsGroup(){
		if(widgetsGroup == null){
			// Order follows the TAB values, so widgetsGroup[i] belongs to tab i in SetTab.
			widgetsGroup = new UIWidget[][]{
				featureWidget,
				eventWidget
			};
		}
	}

	private void SetTab() {

	    for(int i = 0;i < tabToggle.Length; i++){
			if(i == (int)selectTab){
				EnableTabWidget(widgetsGroup[i], 2);
			}else{
				DisableTabWidget(widgetsGroup[i]);
			}
		}
	}
	
	public string GetTabName() {
		return Localization.Get(TABName[(int)selectTab]);
	}
	
	
	public int showItem() {
	    return 0;
	}
}
