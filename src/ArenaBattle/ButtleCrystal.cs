/*
 * Spawns crystals dropped by characters in arena battle, then pulls all pending crystals to a
 * living player or rival. Drop loads the prefab once into a static cache, places a copy in the
 * battle's drop item area near the character, and adds it to a static pending list.
 * MoveAllButtleCrystalToPlayer or MoveAllButtleCrystalToRival sends each pending crystal toward a
 * randomly chosen living target, or destroys them all when nobody is alive, then empties the list.
 * On arrival a crystal credits the target, plays a sound, destroys itself and notifies
 * ArenaBattleMain. The drop rate lives in a static field, set and read through accessors, and
 * JudgmentDrop tests a rate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ArenaBattle
{
	public class ButtleCrystal : DropItem
	{
		#region CONSTANT_VALUE
		private const string PREFAB_PATH = "Prefab/Arena/ButtleCrystal";
		/// <summary>Zの座標</summary>
		private const float Z_INDEX      = -5f;
		#endregion

		#region CLASS_FIELD
		/// <summary>クリスタルのプレハブ</summary>
		private static ButtleCrystal prefab;
		/// <summary>ドロップ率</summary>
		private static float dropRate;
		/// <summary>ドロップアイテム生成用リスト</summary>
		static List<ButtleCrystal> buttleList = new List<ButtleCrystal>();
		#endregion

		#region CLASS_METHOD
		/// <summary>
		/// ドロップ率を設定する
		/// </summary>
		/// <param name="drop">ドロップ率</param>
		public static void SetDropRate(float drop)
		{
			dropRate = drop;
		}
		
		/// <summary>
		/// ドロップ率を取得する
		/// </summary>
		/// <return>ドロップ率</return>
		public static float GetDropRate()
		{
			return dropRate;
		}
		
		/// <summary>
		/// ドロップする
		/// </summary>
		/// <param name="chara">ドロップ元のキャラ</param>
		public static void Drop(Battle.Character chara)
		{
			// The prefab is cached in a static field, so Resources.Load runs only for the first
			// drop.
			if(prefab == null)
			{
				prefab = Resources.Load<ButtleCrystal>(PREFAB_PATH);
			}
			ButtleCrystal item   = Instantiate(prefab) as ButtleCrystal;
			item.transform.parent = chara.transform.parent;
			item.transform.parent = ArenaBattleMain.instance.GetDropItemArea().transform;

			// x and y are the character's local position plus the shared AdventCorrectionItemPos
			// offset; z is always Z_INDEX.
			Vector3 pos = new Vector3(chara.transform.localPosition.x + DropItem.AdventCorrectionItemPos.x, chara.transform.localPosition.y + DropItem.AdventCorrectionItemPos.y, Z_INDEX);
			item.transform.localPosition = pos;
			
			Vector3 localPos = pos;
			Renderer renderer = item.gameObject.GetComponent<Renderer>();
			if(renderer != null)
			{
				// Reading renderer.material gives this crystal its own material instance, so
				// setting the render queue does not change the shared material.
				renderer.material.renderQueue = 3000;
			}
			item.transform.localPosition = localPos;

			item.transform.localScale    = Vector3.one;
			// The animation coroutine is started on the new item so that it runs on that item.
			item.StartCoroutine(item.DropAnimation(false));
			buttleList.Add(item);
		}

		/// <summary>
		/// プレイヤーに吸収されるまでの挙動
		/// </summary>
		/// <param name="target">吸い寄せられるプレイヤー</param>
		public IEnumerator MoveButtleCrystalToPlayer(Player target)
		{
			// The integer form of Random.Range excludes the upper bound, so sec lies between 500
			// and 1199 and differs from crystal to crystal.
			int sec = Random.Range(500,1200);
			// Aims 59 units above the target's local position.
			Vector3 vec = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y + 59f, target.transform.localPosition.z); 
			yield return StartCoroutine(FocusOnVector3(vec, sec));

			target.GetButtleCrystal();
			// Remove does nothing when a MoveAll method has already cleared the list.
			buttleList.Remove(this);
			PlaySE(SoundManager.SE_TYPE.BATTLE_ITEM_GET);
			
			Destroy(gameObject);
			ArenaBattleMain.instance.OnDropItem(target);
		}

		/// <summary>
		/// 敵に吸収されるまでの挙動
		/// </summary>
		/// <param name="target">吸い寄せられる敵</param>
		public IEnumerator MoveButtleCrystalToRival(Rival target)
		{
			int sec = Random.Range(500,1200);
			Vector3 vec = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y + 59f, target.transform.localPosition.z); 
			yield return StartCoroutine(FocusOnVector3(vec, sec));
			
			target.GetButtleCrystal();
			buttleList.Remove(this);
			PlaySE(SoundManager.SE_TYPE.BATTLE_ITEM_GET);
			
			Destroy(gameObject);
			ArenaBattleMain.instance.OnDropItem(target);
		}
		
		/// <summary>
		/// プレイヤーキャラにクリスタルを吸い寄せる
		/// </summary>
		public static void MoveAllButtleCrystalToPlayer()
		{
			if(buttleList.Count == 0)
			{
				return;
			}
			// 生存キャラがいない場合は消して終了
			Player[] check = ChoisePlayer();
			// When no target is alive, every pending crystal object is destroyed and the list is
			// emptied.
			if(check.Length == 0)
			{
				foreach(ButtleCrystal ar in buttleList)
				{
					Destroy(ar.gameObject);
				}
				buttleList.Clear();
				return;
			}
			
			foreach(ButtleCrystal ar in buttleList)
			{
				// Each crystal draws its own target, so several crystals can fly to the same
				// character.
				int random = Random.Range(0,check.Length);
				if(ar == null){return;}
				ar.StartCoroutine(ar.MoveButtleCrystalToPlayer(check[random]));
			}
			// The list is cleared right after the coroutines start; each crystal's coroutine keeps
			// running on its own object.
			buttleList.Clear();
		}

		/// <summary>
		/// 敵キャラにクリスタルを吸い寄せる
		/// </summary>
		public static void MoveAllButtleCrystalToRival()
		{
			if(buttleList.Count == 0)
			{
				return;
			}

			// 生存キャラがいない場合は消して終了
			Rival[] check = ChoiseRival();
			if(check.Length == 0)
			{
				foreach(ButtleCrystal ar in buttleList)
				{
					Destroy(ar.gameObject);
				}
				buttleList.Clear();
				return;
			}
			
			foreach(ButtleCrystal ar in buttleList)
			{
				int random = Random.Range(0,check.Length);
				ar.StartCoroutine(ar.MoveButtleCrystalToRival(check[random]));
			}
			buttleList.Clear();
		}

		/// <summary>
		/// Playerキャラの生存しているキャラクターを抽出する
		/// </summary>
		/// <return>Playerの生存キャラリスト</return>
		protected static Player[] ChoisePlayer()
		{
			return Player.AlivePlayerList();
		}
		
		/// <summary>
		/// 敵キャラの生存しているキャラクターを抽出する
		/// </summary>
		/// <return>敵の生存キャラリスト</return>
		protected static Rival[] ChoiseRival()
		{
			return Rival.AliveRivalList();
		}

		/// <summary>
		/// ドロップ判定
		/// </summary>
		/// <param name="dropRate">ドロップ率</param>
		public static bool JudgmentDrop(float dropRate)
		{
			// Logs the rate, then returns the result of DinosaurLib's probability test for it.
			BattleUtil.LeaderSkillDebugLogKind3(dropRate);
			return DinosaurLib.Util.JudgmentProbability(dropRate);
		}
		
		/// <summary>
		/// クリスタルのリストを消去する
		/// </summary>
		public static void ClearButtleCrystal()
		{
			// Only forgets the pending crystals; their objects are not destroyed.
			buttleList.Clear();
		}
		#endregion
	}
}
