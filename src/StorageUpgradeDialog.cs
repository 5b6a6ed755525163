/*
 * Shows the before and after state of a storage upgrade and confirms it with food. All values come
 * from cMaster.masterStorageStatus: index upgradeLevel - 1 is the current level and index
 * upgradeLevel is the next one, so upgradeLevel must be at least 1 and below the list length.
 * Initalize fills the two bars, the image, the texts and the stars. The before bar's width is
 * proportional to the current rate, and the after bar covers only the gain and starts where the
 * before bar's fill ends. The image position and size tables are indexed by cMaster.id - 1; only
 * the first two entries are nonzero.
 */
using UnityEngine;

/// <summary>
/// 倉庫アップグレードダイアログ.
/// </summary>
public class StorageUpgradeDialog : Dialog
{
	/// <summary>値の種類.</summary>
	public enum ValueType
	{
		/// <summary>
		/// The numeric values are explicit, so converting between this enum and an integer yields
		/// 0, 1 and 2.
		/// </summary>
		Coin = 0,
		Jewel = 1,
		food = 2
	}

	/// <summary>アップグレード前のProgressBar.</summary>
	public UISlicedSprite beforeBar;
	/// <summary>アップグレード後のProgressBar.</summary>
	public UISlicedSprite afterBar;

	/// <summary>倉庫画像.</summary>
	public UISprite storageImage;

	/// <summary>タイトル.</summary>
	public UILabel title;

	/// <summary>アップグレード前の増加率.</summary>
	public UILabel beforeRate;
	/// <summary>アップグレード後の増加率.</summary>
	public UILabel afterRate;
	/// <summary>アップグレード前のレベル.</summary>
	public UILabel beforeLevel;
	/// <summary>アップグレード後のレベル.</summary>
	public UILabel afterLevel;

	/// <summary>コスト.</summary>
	public UILabel cost;

	/// <summary>倉庫画像のアトラス.</summary>
	public UIAtlas[] storageAtlas;

	/// <summary>アップグレード後MAXプログレスバーの内側の単位ベクトル.</summary>
	private static readonly Vector3 INNER_PROGRESSBAR_LOCALPOSITION = new Vector3(4f, -3f, 0f);
	/// <summary>倉庫の画像位置.</summary>
	private static readonly Vector3[] STORAGE_IMAGE_POSITION
		= new Vector3[]
		{
			new Vector3(15f, 34f, 0f),
			new Vector3(27f, 37f, 0f),
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 0f)
		};
	/// <summary>倉庫画像大きさ.</summary>
	private static readonly float[] STORAGE_IMAGE_SIZE
		= new float[]
		{
			0.39f,
			0.41f,
			0f,
			0f,
			0f,
			0f,
			0f,
			0f
		};

	/// <summary>アップグレード時のスター.</summary>
	public UISprite star;

	/// <summary>倉庫.</summary>
	private Storage storage;

	/// <summary>プログレスバー幅.</summary>
	private const int PROGRESSBAR_WIDTH = 180;
	/// <summary>スケールツール使用時の余白.</summary>
	private const int BEFOREBAR_RIGHT_PADDING = 14;

	/// <summary>アップグレードの文章は「Upgrade to Level[N]?」.</summary>
	private const string UPGRADE_TITLE_FORMAT = "Upgrade to Level {0}?";
	/// <summary>レベルの文章は「Level[N]」.</summary>
	private const string LEVEL_FORMAT = "Level {0}";
	/// <summary>増加率は%のみ.</summary>
	private const string RATE_FORMAT = "{0}%";

    private ValueType _updateType;

	/// <summary>初期化する.</summary>
	/// <param name="storage">倉庫.</param>
	public void Initalize(Storage storage)
	{
		// Anchors the dialog to the main page camera before anything is filled in.
		SetAnchorCamera ((Page_Kind.MAIN));

		// Must be stored first, since every Set method reads this.storage.
		this.storage = storage;
		SetBeforeBar();
		SetAfterBar();
		SetStorageImage();
		SetWord();

		// The stars show the level after the upgrade.
		MakeStorageLevelStar(
			this.storage.cMaster,
			this.storage.cData.upgradeLevel + 1,
			star,
			false);
	}

	/// <summary>アップグレード前のプログレスバー値.</summary>
	/// <param name="before">増加率.</param>
	/// <returns>プログレスバーのサイズ.</returns>
	private int GetBeforeBarSize(int before)
	{
		// Multiplying before dividing keeps precision, e.g. a rate of 33 gives 180 × 33 / 100 = 59
		// (truncated), and with padding 73. A rate of 50 gives 90 + 14 = 104.
		return PROGRESSBAR_WIDTH * before / 100 + BEFOREBAR_RIGHT_PADDING;
	}

	/// <summary>ボタンメッセージ.</summary>
	/// <param name="buttonName">ボタン名.</param>
	private void ButtonMessageReceiver(string buttonName)
	{
        if (BusyDialog())
            return;
		// The cost of the next level is compared with the player's food. The storage is upgraded
		// before the dialog closes.
		int cost = this.storage.cMaster.masterStorageStatus[this.storage.cData.upgradeLevel].cost;
        if (DinosaurLib.DApiReceiverData.playerData.statusInfo.foods >= cost)
		{
			this.storage.Upgrade();

			this.CloseDialog(true, true);
		}
		else
		{
			// On shortage this dialog stays open and is passed to the shortage dialog.
			MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.food, cost, this.gameObject);
		}
	}

	/// <summary>アップグレード後のプログレスバー値.</summary>
	/// <param name="before">アップグレード元.</param>
	/// <param name="after">アップグレード先.</param>
	/// <returns>プログレスバーのサイズ.</returns>
	private int GetAfterBarSize(int before, int after)
	{
		// Only the gain is drawn, e.g. 50 → 80 gives 180 × 30 / 100 = 54.
		return PROGRESSBAR_WIDTH * (after - before) / 100;
	}

	/// <summary>アップグレード前ProgressBarセット.</summary>
	private void SetBeforeBar()
	{
		int before = this.storage.cMaster.masterStorageStatus[this.storage.cData.upgradeLevel - 1].boostRate;
		int beforeSize = GetBeforeBarSize(before);

		// The bar's width is set through the x scale; the y scale is kept.
		this.beforeBar.transform.localScale
			= new Vector3(beforeSize, this.beforeBar.transform.localScale.y, 0f);
	}

	/// <summary>アップグレード後ProgressBarセット.</summary>
	private void SetAfterBar()
	{
		int before = this.storage.cMaster.masterStorageStatus[this.storage.cData.upgradeLevel - 1].boostRate;
		int after = this.storage.cMaster.masterStorageStatus[this.storage.cData.upgradeLevel].boostRate;
		int afterSize = GetAfterBarSize(before, after);

		this.afterBar.transform.localScale
			= new Vector3(afterSize, this.afterBar.transform.localScale.y, 0f);

		// The segment starts at the fill end of the before bar, e.g. 104 − 14 = 90, plus (4, −3,
		// 0), giving (94, −3, 0).
		this.afterBar.transform.localPosition
			= new Vector3(GetBeforeBarSize(before) - BEFOREBAR_RIGHT_PADDING, 0f, 0f) + INNER_PROGRESSBAR_LOCALPOSITION;
	}

	/// <summary>倉庫画像セット.</summary>
	private void SetStorageImage()
	{
        // Both the atlas and the sprite are chosen for the storage type and the next level.
        this.storageImage.atlas = this.storageAtlas[storage.cMaster.id - 1];
		this.storageImage.spriteName = Storage.GetStorageSpriteName(this.storage.cMaster, this.storage.cData.upgradeLevel + 1);
		// The sprite is sized to its pixels first; the parent's scale below then shrinks it, e.g.
		// to 0.39 for id 1.
		this.storageImage.MakePixelPerfect();

		this.storageImage.transform.parent.localPosition = STORAGE_IMAGE_POSITION[storage.cMaster.id - 1];
		this.storageImage.transform.parent.localScale = Vector3.one * STORAGE_IMAGE_SIZE[storage.cMaster.id - 1];
	}

	/// <summary>文章セット.</summary>
	private void SetWord()
	{
		this.title.text = string.Format(UPGRADE_TITLE_FORMAT, this.storage.cData.upgradeLevel + 1);
		this.beforeRate.text = string.Format(RATE_FORMAT, this.storage.cMaster.masterStorageStatus[this.storage.cData.upgradeLevel - 1].boostRate);
		this.beforeLevel.text = string.Format(LEVEL_FORMAT, this.storage.cData.upgradeLevel);
		this.afterRate.text = string.Format(RATE_FORMAT, this.storage.cMaster.masterStorageStatus[this.storage.cData.upgradeLevel].boostRate);
		this.afterLevel.text = string.Format(LEVEL_FORMAT, this.storage.cData.upgradeLevel + 1);
		// "#,0" adds group separators under the current culture, e.g. 12500 becomes "12,500".
		this.cost.text = string.Format("{0:#,0}", this.storage.cMaster.masterStorageStatus[this.storage.cData.upgradeLevel].cost);
	}
}
