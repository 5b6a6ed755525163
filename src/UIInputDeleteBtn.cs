/*
 * Shows the delete button only while the linked input holds text, checked at Start and whenever
 * the input handler calls UpdateActiveDeleteBtn.
 */
using UnityEngine;

public class UIInputDeleteBtn : MonoBehaviour {
	
	[SerializeField]
	private UIInput _input; 
	[SerializeField]
	private GameObject	_deleteBtn;
	
	private void Start()
	{
		UpdateActiveDeleteBtn();
	}
	

	/// <summary>
	/// UIInputのInput イベントハンドラーで登録する
	/// </summary>
	public void UpdateActiveDeleteBtn()
	{
		// Toggling only when the state differs avoids calling SetActive on every input event.
		if (0 < _input.value.Length) {
			if (!_deleteBtn.activeSelf) {
				_deleteBtn.SetActive(true);
			}
		} else {
			if (_deleteBtn.activeSelf) {
				_deleteBtn.SetActive(false);
			}
		}
	}
}
