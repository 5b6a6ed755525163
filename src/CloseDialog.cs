/*
 * Asks _root to run CloseDialog on click unless an action is in progress.
 */
using UnityEngine;

public class CloseDialog : ButtonBase {
	
	private void OnClick() {
		if (ActionManager.action) {
			return;
		}
		
		_root.SendMessage("CloseDialog");
	}
}
