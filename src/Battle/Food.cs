/*
 * Spawns food drops at a character's position under the drop-item area and keeps each dropped
 * piece in a static list. MoveAllFood later flies every listed piece to the top food counter,
 * where it adds its value to the totals and is destroyed. The prefab is loaded once and cached.
 * FoodAnime spawns an untracked piece that only plays its animation. GetFoodDecide rolls the
 * area's drop rate and caps the amount at the stage limit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	//アイテム(エサ)
	public class Food : DropItem
	{
		static Food prefab;

		private const string PREFAB_PATH = "Prefab/Battle/Food";

		/// <summary>
		/// Pieces dropped but not yet collected; MoveAllFood and ClearFood empty this list.
		/// </summary>
		private static List<Food> foodList = new List<Food>();

		private static int limitFood;

		private static int nowStageFood;

		/// <summary>
		/// Amount this piece adds when it is collected.
		/// </summary>
		private int value;

		public static void SetLimitFood( int value )
		{
			limitFood = value;
		}

		public static int GetLimitFood()
		{
			return limitFood;
		}

		public static void SetNowFood( int value )
		{
			nowStageFood = value;
		}

		public static int GetNowFood()
		{
			return nowStageFood;
		}


		//ドロップアイテム配置
		public static void DropFood( Character chara, int dropValue )
		{
			// Zero or negative amounts spawn nothing.
			if( dropValue <= 0 ) { return; }

			//プレハブを読み込む
			if( prefab == null )
			{
				prefab = Resources.Load<Food>( PREFAB_PATH );
			}

			//インスタンスを生成する
			Food item = Instantiate( prefab );

			//親子関係を設定する
			item.transform.parent = Manager.instance.GetDropItemArea().transform;

			//レンダーキューを設定する
			Renderer renderer = item.gameObject.GetComponent<Renderer>();
			if( renderer != null )
			{
				// 3000 is Unity's Transparent render queue.
				renderer.material.renderQueue = 3000;
			}

			//座標を設定する
			item.transform.localPosition = new Vector3( chara.transform.localPosition.x + AdventCorrectionItemPos.x,
				chara.transform.localPosition.y + AdventCorrectionItemPos.y, chara.transform.localPosition.z );

			item.transform.localScale = Vector3.one;

			//ドロップアニメーションを再生する
			item.StartCoroutine( item.DropAnimation( false ) );

			item.value = dropValue;

			foodList.Add( item );
		}


		//エサアニメ演出
		public static void FoodAnime( Character chara )
		{
			//プレハブを読み込む
			if( prefab == null )
			{
				prefab = Resources.Load<Food>( PREFAB_PATH );
			}

			//インスタンスを生成する
			Food item = Instantiate( prefab );

			//親子関係を設定する
			item.transform.parent = Manager.instance.GetDropItemArea().transform;

			//座標を設定する
			item.transform.localPosition = new Vector3( chara.transform.localPosition.x + AdventCorrectionItemPos.x,
					chara.transform.localPosition.y + AdventCorrectionItemPos.y, chara.transform.localPosition.z );

			item.transform.localScale = Vector3.one;

			//ドロップアニメーションを再生する
			item.StartCoroutine( item.DropAnimationDestory() );
		}


		public IEnumerator MoveFoodToUI()
		{
			// The flight target is 18 units right of the top food icon, reached at speed 800.
			Vector3 vec = new Vector3( Manager.instance._topFood.transform.localPosition.x + 18,
									Manager.instance._topFood.transform.localPosition.y,
									Manager.instance._topFood.transform.localPosition.z );
			yield return StartCoroutine( FocusOnVector3( vec, 800 ) );
			// The piece leaves the list before its value is added, and the food bar is then
			// refreshed from DropItem.food.
			foodList.Remove( this );
			DropItem.SetSimItem( 0, 0, value, 0, 0, 0 );
			DropUIBar.SetFood( DropItem.food );

			PlaySE( SoundManager.SE_TYPE.BATTLE_ITEM_GET );
			Manager.instance.TopEffectPlay( Manager.TopEffect.Food );
			Destroy( this.gameObject );
		}

		public static void MoveAllFood()
		{
			if( foodList.Count != 0 )
			{
				foreach( Food food in foodList )
				{
					food.StartCoroutine( food.MoveFoodToUI() );
				}
			}
			// The list is emptied right after the flights start, so pieces dropped later begin a
			// new list.
			foodList.Clear();
		}

		//エサ獲得可能数判定
		public static int GetFoodDecide()
		{
			if( areaJudgment() == false )
			{
				return 0;
			}

			Battle.BattleInfo bi = Battle.Manager.instance.GetBattleInfo();
			int foodCount = bi.masterBattleAreaInfo.foodIconPerAmount;
			// The amount is capped at the room left: 5 per icon, 8 already held and a limit of 10
			// gives 2.
			if( foodCount + GetNowFood() > GetLimitFood() )
			{
				foodCount = GetLimitFood() - GetNowFood();
			}

			return foodCount;
		}

		private static bool areaJudgment()
		{
			Battle.BattleInfo bi = Battle.Manager.instance.GetBattleInfo();
			
			// A failed roll against the area's foodDropRate means no food this time.
			return DinosaurLib.Util.JudgmentProbability( (float)bi.masterBattleAreaInfo.foodDropRate );
		}

		//リストのデータ破棄
		public static void ClearFood()
		{
			foodList.Clear();
		}
	}
}
