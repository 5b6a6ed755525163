/*
 * Spawns heart pickups at a character's position, tracks them in one shared static list, and later
 * flies each heart to a random living player or rival, who is credited on arrival. Drop adds a
 * heart and starts its drop animation. MoveAllHeartToPlayer or MoveAllHeartToRival then gives
 * every listed heart a target and empties the list. Each flight coroutine ends by crediting the
 * target, playing a sound, destroying the heart and notifying ArenaBattleMain; if no target is
 * alive, the hearts are destroyed instead.
 */
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using UnityEngine;

namespace ArenaBattle
{

	public class HeartCrystal : DropItem
	{
		/// <summary>
		/// Set and read through SetDropRate and GetDropRate; JudgmentDrop takes its own rate
		/// argument rather than reading this field.
		/// </summary>
		private static float dropRate = 0f;
		private static HeartCrystal prefab = null;
		private const string PREFAB_PATH = "Prefab/Arena/heart";
		private const float Z_INDEX = -5f;

		public static void SetDropRate (float drop)
		{
			dropRate = drop;
		}

		public static float GetDropRate ()
		{
			return dropRate;
		}
		
		public static void Drop (Battle.Character chara)
		{
			// The prefab is loaded once and cached in a static field, so later drops reuse it.
			if (prefab == null) {
				prefab = Resources.Load<HeartCrystal> (PREFAB_PATH);
			}

			HeartCrystal drop_item = GameObject.Instantiate (prefab);
			drop_item.transform.parent = ArenaBattleMain.instance.GetDropItemArea ().transform;

			Renderer rend = drop_item.gameObject.GetComponent<Renderer>();
			if (rend != null) {
				rend.material.renderQueue = 3000;
			}

			// X and y follow the character plus the inherited item offset, while z is fixed at -5
			// whatever the character's depth.
			Vector3 pos = new Vector3 (chara.transform.localPosition.x + AdventCorrectionItemPos.x, chara.transform.localPosition.y + AdventCorrectionItemPos.y, Z_INDEX);
			drop_item.transform.localPosition = pos;
			drop_item.transform.localScale = Vector3.one;

			heartList.Add (drop_item);
			drop_item.StartCoroutine (drop_item.DropAnimation (false));
		}

		public IEnumerator MoveHeartToPlayer (Player target)
		{
			if (target && target.dead == false) {
				// Flight time is picked per heart from 500 to 1199, because the integer
				// Random.Range excludes its upper bound; the heart aims 59 units above the target.
				int movesec = Random.Range (500, 1200);
				Vector3 targetpos = new Vector3 (target.transform.localPosition.x, target.transform.localPosition.y + 59.0f, target.transform.localPosition.z);

				yield return StartCoroutine (FocusOnVector3 (targetpos, movesec));
                
				target.GetHeartCrystal ();

                                heartList.Remove(this);

				PlaySE (SoundManager.SE_TYPE.BATTLE_ITEM_GET);

				GameObject.Destroy (gameObject);

				ArenaBattleMain.instance.OnDropItem (target);
			}
		}

		public IEnumerator MoveHeartToRival (Rival target)
		{
			int movesec = Random.Range (500, 1200);
			Vector3 targetpos = new Vector3 (target.transform.localPosition.x, target.transform.localPosition.y + 59.0f, target.transform.localPosition.z);

			yield return StartCoroutine (FocusOnVector3 (targetpos, movesec));
                
			target.GetHeartCrystal ();

			heartList.Remove (this);

			PlaySE (SoundManager.SE_TYPE.BATTLE_ITEM_GET);

			GameObject.Destroy (gameObject);

			ArenaBattleMain.instance.OnDropItem (target);
		}

		public static void MoveAllHeartToPlayer ()
		{
			if (heartList.Count != 0) {
				Player[] playerList = ChoisePlayer ();

				if (playerList.Length == 0) {
					foreach (HeartCrystal drop in heartList) {
						GameObject.Destroy (drop.gameObject);
					}

					heartList.Clear ();
				} else {
					// Each heart draws its target separately, so with two players and three hearts
					// one player may receive all three.
					foreach (HeartCrystal drop in heartList) {
						if (drop == null) {
							return;
						}
						int choise = Random.Range (0, playerList.Length);

						if (playerList [choise]) {
							drop.StartCoroutine (drop.MoveHeartToPlayer (playerList [choise]));
						}
					}
			    }
			}
            
			// The flight coroutines reach their Remove calls only after their first yield, so by
			// then this Clear has already emptied the list and there is nothing left to remove.
			heartList.Clear ();
		}

		public static void MoveAllHeartToRival ()
		{
			if (heartList.Count != 0) {
				Rival[] rivelList = ChoiseRival ();

				if (rivelList.Length == 0) {
					foreach (HeartCrystal drop in heartList) {
						GameObject.Destroy (drop.gameObject);
					}
					
					heartList.Clear ();
				} else {
					foreach (HeartCrystal drop in heartList) {
						int choise = Random.Range (0, rivelList.Length);
						drop.StartCoroutine (drop.MoveHeartToRival (rivelList [choise]));
					}
				}
			}
			
			heartList.Clear ();
		}

		protected static Player[] ChoisePlayer ()
		{
			return Player.AlivePlayerList ();
		}

		protected static Rival[] ChoiseRival ()
		{
			return Rival.AliveRivalList ();
		}

		public static bool JudgmentDrop (float dropRate)
		{
			BattleUtil.LeaderSkillDebugLogKind4 (dropRate);

			return DinosaurLib.Util.JudgmentProbability (dropRate);
		}

		private static List<HeartCrystal> heartList = new List<HeartCrystal> ();

		public static void ClearHeart ()
		{
			heartList.Clear ();
		}

	}
}
