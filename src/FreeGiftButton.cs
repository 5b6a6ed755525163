using UnityEngine;

public class FreeGiftButton : ButtonBase 
{
	void Start () 
	{
	}

	///<summary>
	///初期化.
	///</summary>
	public void Initalize( bool push )
	{
		this.ColorRegister();
		SetButton( push );
	}

	///<summary>
	///ボタンを設定する.
	///</summary>
	///<param name="push">If set to <c>true</c> pushボタンにする.</param>
	public void SetButton( bool push )
	{
		// A disabled collider stops all taps, and the greyed colour shows that it is off.
		this.GetComponent<Collider>().enabled = push;
		this.ChangeColor( !push );
	}
}
