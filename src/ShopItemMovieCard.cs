/*
 * Shows a free-jewel card in one of two looks chosen by Kind, then passes that kind to the
 * callback on each tap. Initalize must run before any click, or the callback is unset.
 */
using System;
using UnityEngine;

public class ShopItemMovieCard : MonoBehaviour {
	public const string PF = "Prefab/Shop/ShopItemMovieCard";
	
	public enum Kind {
		movie	= 1,
		/// <summary>
		/// Takes the value 2, one more than movie.
		/// </summary>
		offerwall,
	}

	// Local Work.
	private GameObject	_root;
	private Action		<Kind>				_callback;
	private Kind _kind;

	[SerializeField]
	private UISprite img;
	
	[SerializeField]
	private GameObject transactionIcon;
	
	[SerializeField]
	private UILabel title;
	
	[SerializeField]
	private UILabel buttonCap;

	// Public Methods.
	public void Initalize(GameObject root, Kind kind, Action<Kind> callback) {
		_root = root;
		_callback = callback;
		_kind = kind;
		// The offerwall look swaps in its own image and hides the transaction icon; the movie look
		// keeps the prefab's image.
		if (kind == Kind.offerwall) {
			this.img.spriteName = "Card_FreeJewel2";
			this.img.MakePixelPerfect();
			this.transactionIcon.SetActive(false);
			this.title.text = Localization.Get("ShopFreeJewelOfferwall");
			this.buttonCap.text = Localization.Get("ShopWatchTrailerOfferwall");
		} else {
			this.title.text = Localization.Get("ShopFreeJewel");
			this.buttonCap.text = Localization.Get("ShopWatchTrailer");
		}
	}
	
	void OnClick() {
		_callback(_kind);
	}
}
