/*
 * Shows the player's owned creatures as a scrolling grid of thumbnails, either as a summary or as
 * a picker for a team slot. On enable it hides the scroll panel, fills a reusable pool of
 * thumbnails in the order kept by a ManageSummaryController, and two frames later lays out the
 * grid and shows the panel again. In CharaSelect mode, SetClickIndex and SetRemoveFlag must be
 * called before the object is enabled, because OnEnable reads them to mark blocked creatures and
 * to show the remove button. Thumbnail clicks come back through charaClick and button names
 * through ButtonMessageReceiver, and both hand their results to manageGui.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class ManageSummary : MonoBehaviour
{
	public enum Mode
	{
		Summary,
		CharaSelect
	}

	/// <summary>
	/// Read by OnEnable, SetSummaryChara and charaClick; until SetMode is called it holds the enum
	/// default, Summary.
	/// </summary>
	Mode _mode;

	public ManageGUI manageGui;
	public GameObject removeObj;

	UIGrid _listGrid;
	bool _removeFlag;
	/// <summary>
	/// Battle-slot index being replaced in CharaSelect mode; CheckSameDragon skips this slot when
	/// it looks for duplicates.
	/// </summary>
	int _clickIndex;
	ManageSummaryController _sortList;
	/// <summary>
	/// Pool of thumbnails sized to the largest owned-creature count seen so far; entries past the
	/// shown count are deactivated, not destroyed.
	/// </summary>
	CharaTeamEditThumbnail[] _charaTeamEditThumbnail;

	const string GRID_PATH = "Scroll/ScrollView/Grid";

    [SerializeField]
    GameObject scrollView = null;

	void Awake()
	{
		// UIのやつ
		GameObject grid = null;
		grid = gameObject.transform.Find( GRID_PATH ).gameObject;
		_listGrid = grid.GetComponent< UIGrid >();

		// The controller sorts during construction, so owned-creature data must already be loaded
		// when Awake runs.
		_sortList = new ManageSummaryController( ManageSummaryController.SortCategory.Element );
	}

	public void SetMode( Mode mode )
	{
		_mode = mode;
	}

	public string GetSortName()
	{
		return( _sortList.GetSortName() );
	}

	public void SetRemoveFlag( bool removeFlag )
	{
		_removeFlag = removeFlag;
	}

	public void SetClickIndex( int index )
	{
		_clickIndex = index;
	}

	void Start ()
	{

	}

	void OnEnable()
	{
        // The panel is hidden here. MakeCharaTeamEditThumbnail shows it again when it creates new
        // thumbnails, and scrollReset shows it in every case.
        ViewShow(false);
		// The remove button appears only when picking for a slot and the caller has allowed
		// removal.
		if( _mode == Mode.CharaSelect && _removeFlag == true )
		{
			removeObj.SetActive( true );
		}
		else
		{
			removeObj.SetActive( false );
		}

		manageGui.SwitchSortAverage( false, _sortList.GetSortName() );

		MakeCharaTeamEditThumbnail();
		SetSummaryChara();
		StartCoroutine( scrollReset() );
	}

	public void UpdateSummary()
	{
		// Re-sorts with the current category so changed creature data is picked up; when the
		// object is inactive, the grid refresh waits for the next OnEnable.
		_sortList.SetSortList( _sortList.GetSortedCategory() );

		if( gameObject.activeSelf == true )
		{
			OnEnable();
		}
	}

	/// <summary>
	/// Waits two frames after the thumbnails are toggled, then lays out the grid, moves the scroll
	/// view (the grid's parent) back to its start and shows the panel.
	/// </summary>
	IEnumerator scrollReset()
	{
		yield return null;
		yield return null;
		_listGrid.GetComponent<UIGrid>().Reposition ();
		_listGrid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition ();
        ViewShow(true);
	}

	/// <summary>
	/// Thumbnails are made one per creature owned; later calls reuse them and add only the
	/// entries needed when the creature count rises.
	/// </summary>
	void MakeCharaTeamEditThumbnail()
	{
		// Returns early when the pool already covers every owned creature; if the count shrinks,
		// the extra thumbnails are kept and SetSummaryChara hides them.
		if( _charaTeamEditThumbnail != null && _charaTeamEditThumbnail.Length >= DApiReceiverData.dinosaurDatas.Count )
		{
			return;
		}
		int madeCount = ( _charaTeamEditThumbnail != null ) ? _charaTeamEditThumbnail.Length : 0;

		// Array.Resize creates the array when it is null and keeps existing entries, so only
		// indexes from madeCount upward need new objects; for example, 10 made and 13 owned
		// creates indexes 10 to 12, named chara11 to chara13.
		System.Array.Resize( ref _charaTeamEditThumbnail, DApiReceiverData.dinosaurDatas.Count );
		for( int index = madeCount; index < DApiReceiverData.dinosaurDatas.Count; index++ )
		{
			DinosaurData data = DApiReceiverData.dinosaurDatas[index];
			GameObject obj = Instantiate(Resources.Load("Prefab/Icon/CharaTeamEditThumbnail")) as GameObject;
			obj.name = string.Format( "chara{0}", index + 1 );
			obj.transform.parent = _listGrid.transform;
			obj.transform.localPosition = new Vector3(0, 0, 0);
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = new Vector3(1, 1, 1);
			_charaTeamEditThumbnail[index] = obj.gameObject.GetComponent<CharaTeamEditThumbnail>();
			// The data passed here is replaced when SetSummaryChara writes each thumbnail in
			// sorted order.
			obj.gameObject.GetComponent<CharaTeamEditThumbnail>().Initalize( this.gameObject, data, _sortList.GetSortedCategory() );
		}

        ViewShow(true);
	}

	/// <summary>
	/// Writes the sorted creatures into pool slots from 0 upward, so grid order follows the sort.
	/// In CharaSelect mode it leaves out creatures already on the team and gives each shown
	/// creature a SelectType that can block choosing it.
	/// </summary>
	void SetSummaryChara()
	{
		List<DinosaurData> sortedDinoData = _sortList.GetSortedList();
		int count = 0;

		for( int index = 0; index < sortedDinoData.Count; index++ )
		{
			DinosaurData dinoData = sortedDinoData[index];

			if (Dinosaur.CheckTeam( dinoData.no ) && _mode == Mode.CharaSelect )
			{
				continue;
			}

			// When a creature matches more than one check, SAME takes precedence over EVOLUTION,
			// and EVOLUTION over BREED.
			CharaTeamEditThumbnail.SelectType selectType = CharaTeamEditThumbnail.SelectType.NONE;
			if (_mode == Mode.CharaSelect)
			{
				if( CheckSameDragon( _clickIndex, dinoData ) )
				{
					selectType = CharaTeamEditThumbnail.SelectType.SAME;
				}
				else if( CheckEvolutionDragon( dinoData ) )
				{
					selectType = CharaTeamEditThumbnail.SelectType.EVOLUTION;
				}
				else if( CheckBreedDragon( dinoData ) )
				{
					selectType = CharaTeamEditThumbnail.SelectType.BREED;
				}
			}

			// count stays inside the pool while the sorted list has no more entries than
			// dinosaurDatas had at the last MakeCharaTeamEditThumbnail.
			CharaTeamEditThumbnail thumbnail = _charaTeamEditThumbnail[count];
			thumbnail.gameObject.SetActive( true );
			thumbnail.ChangeThumbnail( dinoData, _sortList.GetSortedCategory(), selectType );
			count++;
		}
		// Slots past the last shown creature are hidden; for example, with 12 pooled and 4 team
		// members skipped in CharaSelect, slots 8 to 11 are hidden.
		for( int index = count; index < _charaTeamEditThumbnail.Length; index++ )
		{
			CharaTeamEditThumbnail thumbnail = _charaTeamEditThumbnail[index];
			thumbnail.gameObject.SetActive( false );
		}

		StartCoroutine( scrollReset() );
	}

	/// <summary>
	/// True when any of the five battle slots other than index holds the same master creature; a
	/// slot whose dragonId year is 2000 counts as empty.
	/// </summary>
	bool CheckSameDragon( int index, DinosaurData dinoData )
	{
		bool result = false;
		for( int i = 0; i < 5; i++ )
		{
			if( i == index )
			{
				continue;
			}

			if( DApiReceiverData.playerData.battleMemberData[i].dragonId.Year == 2000 )
			{
				continue;
			}

			if( DApiReceiverData.playerData.battleMemberData[i].masterId == dinoData.dinosaurMasId )
			{
				result = true;
				break;
			}
		}
		return( result );
	}

	/// <summary>
	/// Only the first evolution-temple entry is checked: while its evolution value is not 1, its
	/// two base creatures are reported here so they get marked EVOLUTION.
	/// </summary>
	bool CheckEvolutionDragon( DinosaurData dinoData )
	{
		bool result = false;
		if( DApiReceiverData.evolutionTempleDataLists != null && 1 <= DApiReceiverData.evolutionTempleDataLists.Count )
		{
			EvolutionTempleData evoData = DApiReceiverData.evolutionTempleDataLists[0];
			if( evoData.evolution != 1 )
			{
				if( dinoData.no == evoData.baseADinosaurId || dinoData.no == evoData.baseBDinosaurId )
				{
					result = true;
				}
			}
		}
		return( result );
	}


	bool CheckBreedDragon( DinosaurData dinoData )
	{
		bool result = false;
		if( dinoData.status == 2 )	// 育成中ダイナソー
		{
			result =  true;
		}

		return( result );
	}

	void DelItemObject()
	{
		for( int i = 0; i < _listGrid.transform.childCount; i++ )
		{
			GameObject child = _listGrid.transform.GetChild(i).gameObject;
			if (child.name.Contains("chara"))
			{
				Destroy(child);
			}
		}
	}

	/// <summary>
	/// In Summary mode this opens the detail view. In CharaSelect mode it passes an unmarked
	/// creature to manageGui, or shows a dialog explaining why a marked one cannot be chosen. The
	/// select sound plays in every case.
	/// </summary>
	public void charaClick( CharaTeamEditThumbnail charaTeamEditThumbnailData )
	{
		if( _mode == Mode.Summary )
		{
			StartCoroutine( SetCharaDetail( charaTeamEditThumbnailData ) );
		}
		else
		{
			if (charaTeamEditThumbnailData._selectType == CharaTeamEditThumbnail.SelectType.NONE)
			{
				manageGui.CharaChange( charaTeamEditThumbnailData._dinosaurData );
			}
			else
			{
				string setText;
				if( charaTeamEditThumbnailData._selectType == CharaTeamEditThumbnail.SelectType.SAME )
				{
					setText = Localization.Get( "ManageNotDragon" );
				}
				else if( charaTeamEditThumbnailData._selectType == CharaTeamEditThumbnail.SelectType.EVOLUTION )
				{
					setText = Localization.Get( "ManageEvolutionDragon" );
				}
				else
				{
					setText = Localization.Get( "ManageBreedingDragon" );
				}
				manageGui.SetOKDinalog( setText );
			}
		}
		SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false );
	}

	/// <summary>
	/// Button names other than the two below are ignored.
	/// </summary>
	public void ButtonMessageReceiver( string buttonName )
	{
		switch( buttonName )
		{
		case "0remove":
			Remove ();
			break;
		case "ChangeOrder":
			ChangeOrder();
			break;
		}
	}

	public void Remove()
	{
		manageGui.CharaRemove();
	}

	bool busyChangeOrder = false;
	/// <summary>
	/// Advances the sort one step through the enum and wraps after GetOrder (Ref goes to GetOrder,
	/// and GetOrder goes back to Element), then refills the grid and the sort label.
	/// </summary>
	void ChangeOrder()
	{
		if( busyChangeOrder == true) {
			return;
		}

		busyChangeOrder = true;

		ManageSummaryController.SortCategory sortCategory = _sortList.GetSortedCategory();
		ManageSummaryController.SortCategory next;
		if( sortCategory == ManageSummaryController.SortCategory.GetOrder )
		{
			next = ManageSummaryController.SortCategory.Element;
		}
		else
		{
			next = sortCategory + 1;
		}
		_sortList.SetSortList( next );
		SetSummaryChara();
		manageGui.SwitchSortAverage( false, _sortList.GetSortName() );

		StartCoroutine( scrollReset() );

		busyChangeOrder = false;
	}

    /// <summary>
    /// Toggling the scroll view's UIPanel shows or hides the whole list without deactivating the
    /// thumbnails.
    /// </summary>
    void ViewShow(bool b)
    {
        UIPanel panel = scrollView.GetComponent<UIPanel>();
        panel.enabled = b;
    }

    GameObject _rootObject;
	/// <summary>
	/// Shows the loading overlay and waits for it, then creates the detail panel as a sibling of
	/// manageGui, hands it manageGui and the creature, and deactivates manageGui.
	/// </summary>
	IEnumerator SetCharaDetail( CharaTeamEditThumbnail charaTeamEditThumbnailData )
	{
		yield return StartCoroutine( NowLoading.EnableNowLoading( true, 0.0f ) );

        GameObject statusPanel = Instantiate(Resources.Load("Prefab/Manage/CharaDetail")) as GameObject;
        statusPanel.transform.parent = manageGui.gameObject.transform.parent.gameObject.transform;
        statusPanel.transform.localPosition = new Vector3(0, 0, 0);
        statusPanel.transform.localRotation = Quaternion.identity;
        statusPanel.transform.localScale = new Vector3(1, 1, 1);
        statusPanel.gameObject.GetComponent<CharaDetail>().Initalize(manageGui.gameObject, charaTeamEditThumbnailData._dinosaurData);
        manageGui.gameObject.SetActive(false);
	}
}
