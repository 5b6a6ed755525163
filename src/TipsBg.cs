/*
 * Hides a splash texture and a tips background on Awake and lets callers switch each; the splash
 * setter also fixes its width to 640.
 */
using UnityEngine;

public class TipsBg : MonoBehaviour {

	[SerializeField]
	private UITexture iPhoneXSplash;
	[SerializeField]
	private UISprite bg_tips;

	void Awake(){
		iPhoneXSplash.gameObject.SetActive(false);
        bg_tips.gameObject.SetActive(false);
    }

	public void SetIPhoneXSplash(bool f){
		iPhoneXSplash.gameObject.SetActive(f);
		iPhoneXSplash.width = 640;
	}
	public void SetBgtips(bool f){
		bg_tips.gameObject.SetActive(f);
	}
}
