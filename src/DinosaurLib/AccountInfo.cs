using System.Collections.Generic;
using UnityEngine;

namespace DinosaurLib
{
	/// <summary>
	/// One net entry that is being generated. It is saved through ISerializable under fixed key
	/// names.
	/// </summary>
	[System.Serializable]
	public class SeineItem : System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// 投網CustomID
		/// </summary>
		public int seineId { get; set; }
		/// <summary>
		/// 生成物のカテゴリ
		/// </summary>
		public int generating { get; set; }
		/// <summary>
		/// 生成物の生成情報
		/// </summary>
		public int index { get; set; }
		/// <summary>
		/// Start time of the current generation for this net entry.
		/// </summary>
		public System.DateTime generatingBeginDateTime { get; set; }

		public SeineItem()
		{

		}

		/// <summary>
		/// The key strings and types must match those in GetObjectData exactly. Renaming one makes
		/// older saves fail to load.
		/// </summary>
		public SeineItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
		{
			seineId = (int)info.GetValue("seineId", typeof(int));
			generating = (int)info.GetValue("generating", typeof(int));
			index = (int)info.GetValue("index", typeof(int));
			// DateTime is restored with the Kind it was saved with, so the saved value's local or
			// UTC basis is preserved.
			generatingBeginDateTime = (System.DateTime)info.GetValue("generatingBeginDateTime", typeof(System.DateTime));
		}

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
		{
			// A failure is logged and swallowed, so later keys may be missing from the saved data.
			// The deserializing constructor will then throw when it reads them.
			try
			{
				info.AddValue("seineId", seineId);
				info.AddValue("generating", generating);
				info.AddValue("index", index);
				info.AddValue("generatingBeginDateTime", generatingBeginDateTime);
			}
			catch (System.Exception e)
			{
				DebugPlayMode.Log("generatingBeginDateTime GetObjectData error e:" + e.ToString());
			}
		}
	}

	/// <summary>
	/// Net generation state for a map object. The base class's serialized fields are saved together
	/// with the list of net entries.
	/// </summary>
	[System.Serializable]
	public class SeineGeneratingData : MapObjectData, System.Runtime.Serialization.ISerializable
	{
		public List<SeineItem> seineDatas { get; set; }

		public SeineGeneratingData()
		{

		}

		public SeineGeneratingData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
			: base(info, ctxt)
		{
			// The array is read back under the same key and type that GetObjectData writes, so the
			// key string and element type must stay in step with it.
			SeineItem[] items = (SeineItem[])info.GetValue("seineDatas", typeof(SeineItem[]));
			// A missing or null array leaves seineDatas null, not empty, which mirrors the null
			// written on save. Callers must null-check before iterating.
			seineDatas = null;
			if (items != null)
			{
				seineDatas = new List<SeineItem>(items);
			}
		}

		/// <summary>
		/// This hides MapObjectData.GetObjectData with "new". The runtime serializer calls it
		/// through ISerializable. The base fields are written first so the base deserializing
		/// constructor can find its own keys.
		/// </summary>
		new public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);

			// An exception here is only logged. Whatever was added before the failure stays in
			// info, so the saved data can be missing this key.
			try
			{
				if (seineDatas != null)
				{
					info.AddValue("seineDatas", seineDatas.ToArray());
				}
				else
				{
					// Null is written explicitly so the key always exists and the constructor's
					// GetValue call has something to read.
					info.AddValue("seineDatas", null);
				}
			}
			catch (System.Exception e)
			{
				DebugPlayMode.Log("SeineGeneratingData GetObjectData error e:" + e.ToString());
			}
		}
	}

	[System.Serializable]
	public class MapVariousData
	{
		public MapVariousData()
		{
		}

		/// <summary>
		/// 投網リストの情報を取得する
		/// </summary>
		public SeineGeneratingData seineGeneratingData { get; set; }
	}

	/// <summary>
	/// Records which two parent dragons first produced a result dragon.
	/// </summary>
	[System.Serializable]
	public class FirstBreeding
	{
		/// <summary>
		/// 親のIDA
		/// </summary>
		public int baseDraAId { get; set; }
		/// <summary>
		/// 親のIDB
		/// </summary>
		public int baseDraBId { get; set; }
		/// <summary>
		/// 結果のドラゴンID
		/// </summary>
		public int resultDraId { get; set; }

		public FirstBreeding()
		{

		}

		/// <summary>
		/// Reads the same three keys that GetObjectData writes. FirstEvolution reuses this through
		/// its base call.
		/// </summary>
		public FirstBreeding(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
		{
			baseDraAId = (int)info.GetValue("baseDraAId", typeof(int));
			baseDraBId = (int)info.GetValue("baseDraBId", typeof(int));
			resultDraId = (int)info.GetValue("resultDraId", typeof(int));
		}

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
		{
			try
			{
				info.AddValue("baseDraAId", baseDraAId);
				info.AddValue("baseDraBId", baseDraBId);
				info.AddValue("resultDraId", resultDraId);
			}
			catch (System.Exception e)
			{
				DebugPlayMode.Log("FirstBreeding  e:" + e.ToString());
			}
		}
	}

	[System.Serializable]
	public class FirstEvolution : FirstBreeding, System.Runtime.Serialization.ISerializable
	{
		public FirstEvolution()
		{

		}

		/// <summary>
		/// FirstEvolution adds no fields, so the parent's three keys are all it restores.
		/// </summary>
		public FirstEvolution(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
			: base(info, ctxt)
		{
		}

		/// <summary>
		/// Hides the parent method with "new" and only forwards to it. This keeps evolution records
		/// in the same key layout as breeding records.
		/// </summary>
		new public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
		}
	}

	/// <summary>
	/// アイテム
	/// </summary>
	[System.Serializable]
	public class ItemData
	{
		/// <summary>
		/// 設定
		/// </summary>
		public SettingItem[] setting;

		/// <summary>
		/// 所有
		/// </summary>
		public HavingItem[] having;
	}

	/// <summary>
	/// 設定
	/// </summary>
	public class SettingItem
	{
		public int id;

		public int value;
	}

	/// <summary>
	/// 所有
	/// </summary>
	public class HavingItem
	{
		public int id;

		public int value;
	}

	[System.Serializable]
	/// <summary>
	/// Authentication Functionのレスポンスデータ
	/// </summary>
	public class AuthenticationResult {
		public AuthenticationResult()
		{
		}

				/// <summary>
		/// ユーザーID
		/// </summary>
		public int uid { get; set; }

		/// <summary>
		/// ユーザー名
		/// </summary>
		public string nickName { get; set; }

		/// <summary>
		/// 認証処理ステータス
		/// </summary>
		public int status { get; set; }

		/// <summary>
		/// トークン
		/// </summary>
		public string token { get; set; }

		/// <summary>
		/// 引き継ぎID
		/// </summary>
		public string continueId { get; set; }

		/// <summary>
		/// パスワード
		/// </summary>
		public string pass { get; set; }

		/// <summary>
		/// Announcements delivered along with the login reply. This may be null or empty when there
		/// are none.
		/// </summary>
		public AnnounceInfo[] announceInfos {get;set;}

	}

	/// <summary>
	/// 運営からのお知らせ情報
	/// </summary>
	public class AnnounceInfo
	{
		public AnnounceInfo()
		{
		}

		public int announce{ get; set; }
		public int kind{ get; set; }
		public string announcement{ get; set; }

	}

	/// <summary>
	/// iapでゲットするアイテムリクエスト
	/// </summary>
	[System.Serializable]
	public class ReceiptInfo
	{
		public ReceiptInfo()
		{
		}
		/// <summary>
		/// ユーザーID
		/// </summary>
		public int masterId { get; set; }

		/// <summary>
		/// 購入したもの
		/// </summary>
		public string productId { get; set; }

		public string receipt { get; set; }

		/// <summary>
		/// 署名
		/// </summary>
		public string signature { get; set; }

		/// <summary>
		/// 取引ID
		/// </summary>
		public string transactionIdentifier { get; set; }
	}

	/// <summary>
	/// 「「ドラゴン撤去」版リクエーリコール」レスポンスデータ
	/// </summary>
	[System.Serializable]
	public class RewardViewNeedDragon
	{
		public RewardViewNeedDragon()
		{
		}
		/// <summary>
		/// 「ドラゴン撤去」版リクエストのアイテム
		/// </summary>
		public RewardNeedDragon[] needDragon { get; set; }
	}

	/// <summary>
	/// スターターパックステータスレスポンスデータ
	/// </summary>
	[System.Serializable]
	public class StarterPackStatus
	{
		public StarterPackStatus()
		{
			// Gives explicit defaults so a reply that omits these fields reads as not purchased
			// and not yet activated. remainTime is left at 0.
			hasPurchased = false;
			activatedPstTimeFromEndTutorial = 0;
		}

		/// <summary>
		/// whether the starter pack has been purchased
		/// </summary>
		public bool hasPurchased { get; set; }

		/// <summary>
		/// pst time at 0 o'clock of the day from end tutorial is passed
		/// </summary>
		public long activatedPstTimeFromEndTutorial { get; set; }

		/// <summary>
		/// remaining time
		/// </summary>
		public int remainTime { get; set; }
	}

	/// <summary>
	/// 「ドラゴン撤去」版リクエーリコールのアイテム
	/// </summary>
	public class RewardNeedDragon
	{
		public RewardNeedDragon()
		{
		}

		/// <summary>
		/// ドラゴンID
		/// </summary>
		public int dragonId { get; set; }
		/// <summary>
		/// 状態
		/// </summary>
		public int state { get; set; }
	}

	/// <summary>
	/// 卵孵化成功率UP処理結果
	/// </summary>
	[System.Serializable]
	public class BreedHintBoost
	{
		public BreedHintBoost()
		{
		}
		/// <summary>
		/// 成功率UP分
		/// </summary>
		public int boostUp { get; set; }
		/// <summary>
		/// ドラゴン互助情報成功率UP取得日時
		/// </summary>
		public System.DateTime boostBeginDateTime { get; set; }
	}

	/// <summary>
	/// 孵化チケットUP処理結果
	/// </summary>
	[System.Serializable]
	public class BreedRateUpTicketBoost
	{
		public BreedRateUpTicketBoost()
		{
		}
		/// <summary>
		/// 孵化チケットUP分
		/// </summary>
		public int boostRate { get; set; }
		/// <summary>
		/// 孵化チケットUP取得日時
		/// </summary>
		public System.DateTime boostBeginDateTime { get; set; }
		/// <summary>
		/// 残り時間
		/// </summary>
		public int remainingTime { get; set; }
	}

	/// <summary>
	/// 終了したリーグの勝ち負け情報
	/// </summary>
	[System.Serializable]
	public class LeagueRanking
	{
		public LeagueRanking()
		{
		}
		/// <summary>
		/// 1対1のリーグマッチID
		/// </summary>
		public int leagueMatchId { get; set; }

		/// <summary>
		/// 勝ち負け情報
		/// </summary>
		public LeagueUserRanking[] userRankings { get; set; }
	}

	/// <summary>
	/// 終了したリーグの勝ち負け情報
	/// </summary>
	public class LeagueUserRanking
	{
		public LeagueUserRanking()
		{
		}
		/// <summary>
		/// ユーザーID
		/// </summary>
		public int uid { get; set; }
		/// <summary>
		/// 順位
		/// </summary>
		public int ranking { get; set; }
	}

	/// <summary>
	/// 終了したクランマッチの勝ち負け情報
	/// </summary>
	[System.Serializable]
	public class ClanMasterRanking
	{
		public ClanMasterRanking()
		{
		}
		/// <summary>
		/// クランリーグマッチID
		/// </summary>
		public int leagueMatchId { get; set; }

		/// <summary>
		/// 勝ち負け情報
		/// </summary>
		public ClanDetailRanking[] detailRankings { get; set; }
	}

	/// <summary>
	/// 終了したリーグの勝ち負け情報
	/// </summary>
	public class ClanDetailRanking
	{
		public ClanDetailRanking()
		{
		}
		/// <summary>
		/// ギルドID
		/// </summary>
		public int guildId { get; set; }
		/// <summary>
		/// 順位
		/// </summary>
		public int ranking { get; set; }
	}

	[System.Serializable]
	public class MapItemData
	{
		public MapItemData()
		{
		}

		public int masterId { get; set; }

		public int viewCnt { get; set; }
	}

	
	[System.Serializable]
	public class DailyBonusData
	{
		public DailyBonusData()
		{
		}

		/// <summary>
		/// ログインボーナス情報のユニークなIDを保持する
		/// </summary>
		public int bonusId { get; set; }
		/// <summary>
		/// この数だけ進んだら、そのログインボーナスを取得する
		/// </summary>
		public int count { get; set; }
		/// <summary>
		/// 報酬受取日時
		/// </summary>
		public System.DateTime receiveDateTime { get; set; }
	}

	[System.Serializable]
	public class StoneData
	{
		public StoneData()
		{
		}

		public int kind { get; set; }
		public StoneDetailData[] stoneDetail { get; set; }
	}

	/// <summary>
	/// One level of a stone kind. Only count is masked in memory.
	/// </summary>
	[System.Serializable]
	public class StoneDetailData
	{
		/// <summary>
		/// Holds count XOR 792469950, not the count itself. Anything that reads or copies this
		/// field directly, such as a field-based serializer, sees the masked value.
		/// </summary>
		private int _count; 

		public StoneDetailData()
		{
		}

		public int lv { get; set; }
		public int mStoneID { get; set; }
		/// <summary>
		/// The real count is never stored as is: the setter XORs it with a fixed mask and the
		/// getter XORs it back, so reading returns what was written. Because the backing field
		/// starts at 0, a new instance reads as 792469950, not 0, until count is assigned.
		/// </summary>
		public int count {
			get 
			{return _count ^ 792469950;			} 
			set 
			{_count = value ^ 792469950;	}
			
		}
	}

	/// <summary>
	/// Guild-related save state. Only recieveTreasureId is masked in memory.
	/// </summary>
	[System.Serializable]
	public class GuildData
	{
		/// <summary>
		/// Holds the treasure ID XOR 792469950. Read and write it only through recieveTreasureId.
		/// </summary>
		private int _recieveTreasureId;

		public GuildData()
		{
		}

		public int oldId { get; set; }
		/// <summary>
		/// おきにいりのレアギルドのギルドメンテナンスのids
		/// </summary>
		public int oldTreasureId { get; set; }

		/// <summary>
		/// おきにいりのレアギルドのギルドメンテナンスのトレジャーポイントの値
		/// </summary>
		public int oldTreasurePoint { get; set; }

		/// <summary>
		/// サーバーから受け取ったはなれ煙のバドジ　ユーザーは出すかまだを記録する
		/// </summary>
		public int viewTreasureBalloonId { get; set; }

		public int viewTreasureEventId { get; set; }

		/// <summary>
		/// 前回ユーザーはIDを指定し、お気に入りギルドに保存した時間
		/// </summary>
		public System.DateTime oldIdUpdateTime { get; set; }

		/// <summary>
		/// nextBtnよりギルドメンテナンスの新情報がユーザードーラブクリックする場合があり、どちらでもユーザーは完読したかを記録する
		/// </summary>
		public System.DateTime messageViewTime { get; set; }

		/// <summary>
		/// ギルドからのお宝イベント　すでに受け取ったギルドメンテナンス情報今夜回
		/// </summary>
		public int recieveTreasureId {
			// Uses the same mask as StoneDetailData.count. An unassigned instance reads 792469950
			// rather than 0, so check for that before treating the value as a real ID.
			get 
			{return _recieveTreasureId ^ 792469950;			} 
			set 
			{_recieveTreasureId = value ^ 792469950;	}
		}
	}

	/// <summary>
	/// 属性ストーン変換履歴
	/// </summary>
	[System.Serializable]
	public class StoneChangeItemHistory
	{
		public StoneChangeItemHistory()
		{
		}

		/// <summary>
		/// 変換で何を作ったか　0：すいようがう　1：その他のアイテム
		/// </summary>
		public int itemKind { get; set; }
		/// <summary>
		/// 生成物のアイテムID 
		/// </summary>
		public int itemId { get; set; }
		/// <summary>
		/// 消費したストーン発動数 
		/// </summary>
		public string consumptionStone { get; set; }
		/// <summary>
		/// 操作をしました時間 
		/// </summary>
		public System.DateTime actDateTime { get; set; }
	}

	/// <summary>
	/// 属性ストーン変換履歴
	/// </summary>
	[System.Serializable]
	public class StoneChangeHistory
	{
		public StoneChangeHistory()
		{
		}

		/// <summary>
		/// 投下しているストーン
		/// </summary>
		public int srcStoneId { get; set; }
		/// <summary>
		/// 投下しているストーンの数
		/// </summary>
		public int srcCount { get; set; }
		/// <summary>
		/// 生成されているストーン 
		/// </summary>
		public int toStoneId { get; set; }
		/// <summary>
		/// 操作をしました時間 
		/// </summary>
		public System.DateTime actDateTime { get; set; }
	}

	/// <summary>
	/// ギルドのお宝　獲得履歴
	/// </summary>
	[System.Serializable]
	public class GuildTreasureItemHistory
	{
		public GuildTreasureItemHistory()
		{
		}
		
		/// <summary>
		/// ご希望のレアゲットしたギルドメンテナンスのIDです 
		/// </summary>
		public int guildId { get; set; }
		/// <summary>
		/// 今のギルドレベル
		/// </summary>
		public int level { get; set; }
		/// <summary>
		/// 何のイベントをゲットしたか　0：だんし　1：その他のアイテム
		/// </summary>
		public int kind { get; set; }
		/// <summary>
		/// 　アイテムのmaster_id　　
		/// </summary>
		public int masterID { get; set; }
		/// <summary>
		/// 数量
		/// </summary>
		public int value { get; set; }
		/// <summary>
		/// ギルドマッチのmaster_id
		/// </summary>
		public int guildMatchID { get; set; }
		/// <summary>
		/// リーグマッチ(クランマッチ)のmaster_id
		/// </summary>
		public int leagueMatchID { get; set; }
		/// <summary>
		/// 何のレアギルドのギルドメンテナンスをゲットしたかを記録する
		/// </summary>
		public int treasureID { get; set; }
		/// <summary>
		/// 操作をしました時間 
		/// </summary>
		public System.DateTime actDateTime { get; set; }
		
	}
}
