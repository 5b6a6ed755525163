/*
 * Keeps one persistent controller object that sets up the Android binding. The first Awake claims
 * the static instance, keeps its object across scene loads and passes pkgName to
 * AndroidBinding.Init. Any later copy destroys its own object. Start then attaches the main thread
 * to JNI, but only on Android.
 */
using UnityEngine;

public class AndroidNativeController : MonoBehaviour
{
	/// <summary>
	/// Stays null until the first Awake runs, so SharedInstance returns null before then.
	/// </summary>
	private static AndroidNativeController instance = null;
	/// <summary>
	/// Counts every Awake, duplicates included; it is used only in the log text.
	/// </summary>
	static int _instanceNo = 0;
	private int ptr_getVersion;
	private int ptr_getNickname;
	private int ptr_getUserId;
	/// <summary>
	/// Set in the inspector and read in Awake, so it must be filled in before the object wakes.
	/// </summary>
	public string pkgName;

	// pulic -----------------------
	/// <summary>
	/// インスタンスを取得
	/// </summary>
	public static AndroidNativeController SharedInstance()
	{
		return instance;
	}
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		DebugPlayMode.Log("AndroidNativeController.Awake:begin");
		_instanceNo++;
					
		// Instance has already been created
		if(AndroidNativeController.instance)
		{
			// Destroy Object
			GameObject.Destroy(gameObject);
			AndroidBinding.PlugInLog("AndroidNativeController.Awake: Destroying duplicate singleton instance. instanceNo=" + _instanceNo);
		}
		else
		{
			// Create Instance
			AndroidNativeController.instance = this;
			// Because the singleton survives scene loads, a copy placed in a later scene hits the
			// duplicate branch and is destroyed.
			GameObject.DontDestroyOnLoad(gameObject);
			AndroidBinding.Init(pkgName);
			AndroidBinding.PlugInLog("AndroidNativeController.Awake: Generating singleton. instanceNo=" + _instanceNo + " pkgName:" + pkgName);
		}
	}
	/// <summary>
	/// Start
	/// </summary>
	private void Start()
	{
		AndroidBinding.PlugInLog("AndroidNativeController.Start:begin");

		// For simulator
		if (!AndroidBinding.IsEnabled()) {
			return;
		}
		// Skipped off Android by the return above, since JNI exists only there.
		UnityEngine.AndroidJNI.AttachCurrentThread();
	}
}
