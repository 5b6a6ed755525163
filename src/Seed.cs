/*
 * Tracks one seed's growth. A seed planted now gets a new SeineItem with the current time and
 * generating 1, which is appended to the shared seine-generating data and written back. A loaded
 * seed takes its existing item instead. Each physics step compares the elapsed time with the
 * detail's seedMakingTime and sets generating to 2 once no time remains.
 */
using UnityEngine;

using DinosaurLib;

/**
 * seineItemsで使われるMapVariousDataを生成・読込・参照する
 * seassionData.storedCommandによってサーバに投げる用のデータを生成している
 */
public class Seed : MonoBehaviour {
	public SeineItem cData;
	public int kind;
	public MasterAttributeFoodDetail cMaster;

	public const string NORMAL_SEED_IMAGE_NAME_FORMAT = "Sd{0}_{1}";

	/**
	 * 時間経過を感知して生成完了させる
	 */
	protected virtual void FixedUpdate(){
		if(cData.generating == 1) {
			if(MGetRemainingTime() <= 0) {
				FinishGenerating();
			}
		}
	}

	/**
	 * 
	 * @params index: マスターで割り振られているインデックス ?
	 */
	public void Init(int kind, MasterAttributeFoodDetail detail, SeineGeneratingFacility sgf, int index) {
		 SeineItem	seineItem	= new SeineItem();

		seineItem.generatingBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		this.kind   = kind;
		this.cMaster = detail;
		seineItem.generating = 1;
		seineItem.seineId    = detail.id;
		seineItem.index      = index;
		// マップ操作用データのリストにSeedデータを追加する
		SeineGeneratingData mvSeineGeneratings = DApiReceiverData.GetMapVariousDataSeineGeneratingData();
		// Creates the list on first use.
		if (null == mvSeineGeneratings.seineDatas) mvSeineGeneratings.seineDatas = new System.Collections.Generic.List<SeineItem>();
		mvSeineGeneratings.seineDatas.Add(seineItem);
		DApiReceiverData.UpdateMapVariousDataSeineGeneratingData(mvSeineGeneratings);
		
		cData = seineItem;
	}

	public void Init(SeineItem item) {
		cData = item;
		MasterAttributeFood food = Dinosaur.GetMasterAttributeFood(item.seineId);
		kind = food.kind;
		// The food holds only the detail chosen at planting, so a loaded seed takes that detail.
		cMaster = food.items[0];
	}
	
	public int MGetRemainingTime(){
		// Whole seconds left, truncated, e.g. seedMakingTime 300 with 120.9 s elapsed gives 180;
		// negative once overdue.
		return cMaster.seedMakingTime - (int)(DinoDateTime.GetDinosaurPstTime(false) - cData.generatingBeginDateTime).TotalSeconds;
	}

	public void FinishGenerating() {
		cData.generating = 2;
	}
}
