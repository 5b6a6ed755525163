/*
 * Spawns coin drops in battle, keeps them in a shared static list and flies them to the top coin
 * display. The drop methods load the prefab once, place each coin at the character's position plus
 * an offset, start its drop animation and add it to the list. MoveAllCoin later starts every
 * listed coin's move, and on arrival each coin passes its value to DropItem and the bar. A static
 * limit and current count cap what an area roll may drop. Rolls use either the area rate plus a
 * bonus or a per-enemy rate from Manager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DinosaurLib;

namespace Battle{

	public class Coin : DropItem {

		/// <summary>
		/// Loaded from PREFAB_PATH on the first spawn and reused after that.
		/// </summary>
		private static Coin prefab;
		/// <summary>
		/// Holds coins that have dropped but not yet moved to the UI; MoveAllCoin drains the list
		/// and ClearCoin empties it.
		/// </summary>
		private static List<Coin> coinList = new List<Coin>();

		/// <summary>
		/// Amount this coin adds when it reaches the coin display.
		/// </summary>
		private int value = 0;
		private const string PREFAB_PATH = "Prefab/Battle/Coin";
		/// <summary>
		/// The limit and the current count are static and set from outside; GetCoinDecide(int) uses
		/// both to cap a drop.
		/// </summary>
		private static int limitCoin = 0;
		private static int nowStageCoin = 0;

		private const float Z_INDEX = -0.5f;

		/// <summary>
		/// 上限値を入れてください
		/// </summary>
		/// <param name="value">Value.</param>
		public static void SetLimitCoin( int value )
		{
			limitCoin = value;
		}

		public static int GetLimitCoin()
		{
			return limitCoin;
		}

		/// <summary>
		/// ゲーム開始時リポジトリから持ってきた値を入れてください
		/// </summary>
		public static void SetNowCoin( int value )
		{
			nowStageCoin = value;
		}

		public static int GetNowCoin()
		{
			return nowStageCoin;
		}

		/// <summary>
		/// コインを擬似ドロップさせる
		/// </summary>
		public static void DropCoin( Character chara , int dropValue)
		{
			// Zero or negative amounts drop nothing, including a negative result from the cap in
			// GetCoinDecide.
			if ( dropValue <= 0 ) {
				return;
			}
			if( prefab == null ) {
				prefab = Resources.Load<Coin>( PREFAB_PATH );
			}
			Coin dropCoin = Instantiate<Coin>(prefab);
			dropCoin.transform.parent = Manager.instance.GetDropItemArea().transform;
			// Uses the character's position plus the item offset, with a z value that Manager
			// computes from that y.
			Vector3 pos = new Vector3( chara.transform.localPosition.x + AdventCorrectionItemPos.x, chara.transform.localPosition.y + AdventCorrectionItemPos.y , Manager.GetCharaZIndex( chara.transform.localPosition.y + AdventCorrectionItemPos.y ) );
			if( dropCoin.gameObject.GetComponent<Renderer>() != null ){
				// 3000 is Unity's transparent render queue.
				dropCoin.gameObject.GetComponent<Renderer>().material.renderQueue = 3000;
			}
			dropCoin.transform.localPosition = pos;
			dropCoin.transform.localScale = Vector3.one;

			dropCoin.StartCoroutine( dropCoin.DropAnimation(false) );
			// A single coin carries the whole amount, unlike DropCoinEnemy.
			dropCoin.value = dropValue;

			coinList.Add( dropCoin );
		}

		/// <summary>
		/// コインを敵の数だけ擬似ドロップさせる
		/// </summary>
		public static void DropCoinEnemy( Character chara , int dropValue )
		{
			if ( dropValue <= 0 ) {
				return;
			}
			if ( prefab == null ) {
				prefab = Resources.Load<Coin>( PREFAB_PATH );
			}
			// Creates dropValue coins worth one each, so the total credited is dropValue.
			for( var i = 0 ; i < dropValue ; i++ )
			{
				Coin dropCoin = Instantiate<Coin>( prefab );

				dropCoin.transform.parent = Manager.instance.GetDropItemArea().transform;
				Vector3 pos = new Vector3( chara.transform.localPosition.x + AdventCorrectionItemPos.x, chara.transform.localPosition.y + AdventCorrectionItemPos.y , Manager.GetCharaZIndex( chara.transform.localPosition.y + AdventCorrectionItemPos.y ) );

				dropCoin.transform.localPosition = pos;
				dropCoin.transform.localScale = Vector3.one;

				dropCoin.StartCoroutine( dropCoin.DropAnimation(false) );
				dropCoin.value = 1;

				coinList.Add( dropCoin );
			}
		}

		/// <summary>
		/// コインを消すだけのアニメーション
		/// </summary>
		/// <param name="chara">Chara.</param>
		public static void CoinAnime( Character chara )
		{
			// Spawns a coin at the character's position that only plays its vanishing animation;
			// it isn't added to the list and carries no value.
			if( prefab == null ) {
				prefab = Resources.Load<Coin>( PREFAB_PATH );
			}
			Coin dropCoin = Instantiate<Coin>(prefab);
			dropCoin.transform.parent = Manager.instance.GetDropItemArea().transform;
			dropCoin.transform.localPosition = chara.transform.localPosition;
			dropCoin.transform.localScale = Vector3.one;
			dropCoin.StartCoroutine( dropCoin.DropAnimationDestory() );
		}

		public IEnumerator MoveCoinToUI()
		{
			var vec = new Vector3( Manager.instance._topCoin.transform.localPosition.x + 18f , Manager.instance._topCoin.transform.localPosition.y , Manager.instance._topCoin.transform.localPosition.z );

			// Waits for the flight to finish before removing itself from the list, so the removal
			// never happens during MoveAllCoin's foreach.
			yield return StartCoroutine( FocusOnVector3( vec , 800f ) );

			coinList.Remove( this );
			// Passes this coin's value as the fourth argument, then shows DropItem.coin on the
			// bar.
			DropItem.SetSimItem(0,0,0,value,0,0);
			DropUIBar.SetCoin( DropItem.coin );
			PlaySE( SoundManager.SE_TYPE.BATTLE_ITEM_GET );
			Manager.instance.TopEffectPlay( Manager.TopEffect.Coin );

			Destroy( gameObject );
		}

		/// <summary>
		/// 残っているコインをすべて上に動かす。
		/// </summary>
		public static void MoveAllCoin(){
			if ( coinList.Count != 0 ) {
				foreach (var coin in coinList) {
					coin.StartCoroutine(coin.MoveCoinToUI());
				}
			}
			// The list is cleared after every move has started, so each coin's later Remove finds
			// nothing.
			coinList.Clear();
		}

		/// <summary>
		/// バトルエリアに設定されたコイン出現数を返す。
		/// </summary>
		/// <returns>The coin decide.</returns>
		public static int GetCoinDecide( int upRate )
		{
			// Returns 0 when the roll fails; otherwise the area's amount per coin, capped: with
			// limit 100, current 95 and amount 10, it returns 5.
			if ( !areaJudgment( upRate ) ) {
				return 0;
			}

			BattleInfo battleInfo = Manager.instance.GetBattleInfo();

			var coinValue = battleInfo.masterBattleAreaInfo.coinIconPerAmount;

			//上限を超える分は切り捨てる。
			if( GetNowCoin() + coinValue > GetLimitCoin() )
				coinValue = GetLimitCoin() - GetNowCoin();

			return coinValue;
		}

		/// <summary>
		/// 返ってきた敵の数だけコインを落とす。
		/// </summary>
		/// <returns>The coin decide.</returns>
		public static int GetCoinDecide( Character enemy )
		{
			
			if( !areaJudgment( enemy ) )
			{
				return 0;
			}

			// After a successful per-enemy roll, Manager supplies the amount for that enemy.
			int coinValue = Manager.instance.getCoinDropEnemy( enemy );

			return coinValue;

		}

		/// <summary>
		/// 領域抽選を行い、領域発動したフラグを返す。
		/// </summary>
		private static bool areaJudgment( int upRate ) {
			BattleInfo battleInfo = Manager.instance.GetBattleInfo();

			// Adds the bonus to the area drop rate; for example, rate 20 with upRate 10 rolls at
			// 30.
			var probabillity = ( float )battleInfo.masterBattleAreaInfo.coinDropRate + upRate;

			BattleUtil.LeaderSkillDebugLogKind7( probabillity );
			return Util.JudgmentProbability( probabillity );
		}

		/// <summary>
		/// 敵キャラをキルして、領域抽選を行い、領域発動したフラグを返す。
		/// </summary>
		/// <returns><c>true</c>, if judgment was areaed, <c>false</c> otherwise.</returns>
		/// <param name="enemy">Enemy.</param>
		private static bool areaJudgment( Character enemy ) {
			return Util.JudgmentProbability( ( float )Manager.instance.getCoinDropRateEnemy( enemy ) );
		}


		private static bool areaJudgmentStageDetail() {
			BattleInfo battleInfo = Manager.instance.GetBattleInfo();
			return Util.JudgmentProbability( ( float )battleInfo.masterBattleAreaInfo.coinDropRate );
		}

		//コインの情報をクリアする
		public static void ClearCoin(){
			coinList.Clear();
		}
	}
}
