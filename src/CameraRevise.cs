/*
 * Fits NGUI's UIRoot to screens taller than the 640x960 base layout. The component resizes once,
 * on the first Update where a UIRoot is present, and then calls the callback set through
 * SetReviseEnd. Revise raises manualHeight in step with the aspect ratio and leaves the width at
 * 640. GetGameScreenSize makes the same calculation without changing anything.
 */
using UnityEngine;

/// <summary>
/// カメラのリサイズ
/// </summary>
public class CameraRevise : MonoBehaviour {

	protected System.Action reviseEnd;
	/// <summary>
	/// Makes Update do its work only once. Start sets it back to false, but it also begins as
	/// false.
	/// </summary>
	private bool revised = false;	// リサイズしたか
	private UIRoot	uiRoot_;		// UIRoot

    //定数
    public enum BaseScreenSize
    {
        //基準のスクリーン横幅
        WIDTH = 640,
        HEIGHT = 960
    }


	// Use this for initialization
	void Start () {
		revised = false;
	}

	void Awake()
	{
		uiRoot_ = GetComponent<UIRoot> ();
	}

	/// <summary>
	///	リサイズ比率 
	/// </summary>
	public float ratio {
		get{
			if (!uiRoot_) return 1f;
			// For example, a screen 2160 pixels high with manualHeight 1280 gives 1.6875. It is 1
			// while no UIRoot is found.
			return (float)Screen.height / (float)uiRoot_.manualHeight;
		}
	}

	/// <summary>
	/// リサイズ終了時に呼ぶメソッド
	/// </summary>
	public void SetReviseEnd(System.Action act)
	{
		reviseEnd = act;
	}


	/// <summary>
	/// リサイズ処理
	/// </summary>
	void Update () {
		if (revised) return;	// リサイズ済みか
		if (!uiRoot_) return;
		ReviseMain();
		revised = true;			
		// The flag is set before the callback, so a callback that throws does not cause a second
		// resize.
		if (reviseEnd != null)reviseEnd();	// 終了通知
	}

	/// <summary>
	/// リサイズ処理 
	/// </summary>
	void ReviseMain()
	{
		Revise(uiRoot_);
	}

	/// <summary>
	/// リサイズ処理
	/// </summary>
	static public void Revise(UIRoot uiRoot) {
		// 1.5 is the base aspect, 960 / 640.
		float arg = 1.5f;     //iPhone5基準
		float aspect = ((float)Screen.height / (float)Screen.width);	// アスペクト比
		// Screens whose height/width is 1.5 or less are left unchanged.
		if( aspect <= 1.5 ) return;

		// For example, 1080x2160 gives aspect 2.0, so uiH = 960 * 2 / 1.5 = 1280.
		int uiH = (int)((float)BaseScreenSize.HEIGHT * aspect / arg);
		int uiW = (int)BaseScreenSize.WIDTH;
		int uiFixedHeight = uiH;
		// In that example, ratio = (2160 * 640) / (1080 * 1280) = 1. It rises above 1 only when
		// the integer cut to uiH made the height short.
		float ratio = (float)(Screen.height * uiW) / (float)(Screen.width * uiH);

		if (ratio > 1f) uiFixedHeight = (int)(uiFixedHeight * ratio);

		if (uiRoot.manualHeight != uiFixedHeight)
		{
			uiRoot.manualHeight = uiFixedHeight;
		}

		// The limits are opened up so that the UIRoot's own bounds cannot clamp the new
		// manualHeight.
		if (uiRoot.minimumHeight > 1)
		{
			uiRoot.minimumHeight = 1;
		}

		if (uiRoot.maximumHeight < int.MaxValue)
		{
			uiRoot.maximumHeight = int.MaxValue;
		}
	}

	/// <summary>
	/// ゲーム画面サイズ取得
	/// </summary>
    static public Vector2 GetGameScreenSize()
    {
		int uiH = (int)BaseScreenSize.HEIGHT;
		int uiW = (int)BaseScreenSize.WIDTH;
		Vector2 size = new Vector2 (uiW,uiH);
		float arg = 1.5f;     //iPhone5基準

        float aspect = ((float)Screen.height / (float)Screen.width);   // アスペクト比
		// Otherwise 1080x2160 returns (640, 1280), which matches Revise.
		if (aspect <= 1.5)return size;
        

        uiH = (int)((float)BaseScreenSize.HEIGHT * aspect / arg);
        uiW = (int)BaseScreenSize.WIDTH;
        size = new Vector2(uiW, uiH);
        return size;
    }
}
