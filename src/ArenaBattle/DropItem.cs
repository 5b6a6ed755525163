/*
 * Base behaviour for items dropped during an arena battle. The DropAnimation coroutine throws the
 * item on a parabola at a random angle, bounces it twice and can destroy it afterwards. While it
 * runs, the item marks itself busy and registers in the static list that CheckDropAnimation scans.
 * FocusOnVector3 and FocusOnVector3Global glide an item toward a target frame by frame. The static
 * state (item counts, the sound counter, the freeze flag and the animation list) is shared by
 * every instance and is reset only through the Clear methods. MoveDropItem and ClearDropItem hand
 * off to HeartCrystal and ButtleCrystal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using System;

namespace ArenaBattle
{
	public class DropItem : MonoBehaviour 
	{

		/// <summary>
		/// Launch angles in degrees. DropAnimation picks one band with equal chance, either 76–88
		/// or 92–104, so the item flies just left or right of straight up.
		/// </summary>
		public readonly Vector2 InitAngle1 = new Vector2 ( 76 , 88 );
		public readonly Vector2 InitAngle2 = new Vector2 ( 92 , 104 );
		/// <summary>
		/// The x and y of this vector are the range used to lower the bounce floor on each bounce,
		/// by between 0 and 20 units.
		/// </summary>
		public readonly Vector2 ReboundItemCorrection = new Vector2 ( 0, -20f );
		public const float InitialVelocity = 400f;
		/// <summary>
		/// Each bounce scales the launch speed, so 400 becomes 160.
		/// </summary>
		public const float ReboundCoefficient = 0.4f;

		/// <summary>
		/// ドロップアイテムの取得数
		/// </summary>
		public static Dictionary<int,int> items = new Dictionary<int, int>();

		/// <summary>
		/// ドロップアニメの実行チェック
		/// </summary>
		protected bool dropAnimation;

		/// <summary>
		/// ドロップしたアイテムが飛んでいくときのSE交互処理にしよう
		/// </summary>
		protected const int SoundOn = 6;

		/// <summary>
		/// ドロップアイテムをプレイヤに持ってくときの位置）
		/// </summary>
		protected const float	DropItemPlayerPosition	= 59f;
		protected static readonly Vector2 AdventCorrectionItemPos = new Vector2 ( 0f , 30f );
		/// <summary>
		/// ドロップアイテムアニメーションオブジェクトのlist
		/// </summary>
		protected static List<DropItem> dropAnimationLists = new List<DropItem>();
		/// <summary>
		/// Counts PlaySE calls across all items; ClearDropCount resets it.
		/// </summary>
		protected static int dropCount = 0;

		/// <summary>
		/// While true, DropAnimation stops advancing time, position and rotation, and keeps writing
		/// the last position.
		/// </summary>
		public static bool flag = false;

		/// <summary>
		/// These are kept as fields so the last computed position can be rewritten on frames where
		/// the motion is frozen.
		/// </summary>
		private float yPos;
		private float xPos;

		//ターゲットの位置に移動させたり、放物線を描いて移動させる処理の部分を共通化
		//ボスドロップと通常ドロップアイテムを共通化
		protected IEnumerator FocusOnVector3(Vector3 target, float moveSpeed)
		{
			// Each axis steps by the speed times that axis's share of the direction, so both axes
			// arrive together. For a target 300 right and 400 up at speed 500, the direction is
			// (0.6, 0.8), giving 300 and 400 units per second. MoveTowards never overshoots, so
			// the exact equality test ends the loop.
			while (transform.localPosition.x != target.x || target.y != transform.localPosition.y)
			{
				Vector3 direction = target - transform.localPosition;
				direction.Normalize();
				float x = Mathf.MoveTowards(transform.localPosition.x, target.x, Mathf.Abs(moveSpeed * direction.x * Time.deltaTime));
				float y = Mathf.MoveTowards(transform.localPosition.y, target.y, Mathf.Abs(moveSpeed * direction.y * Time.deltaTime));
				// Depth follows height through ArenaBattleMain.GetCharaZIndex.
				float z = ArenaBattleMain.GetCharaZIndex (y);

				transform.localPosition = new Vector3(x, y, z);

				yield return null;
			}
		}

		/// <summary>
		/// ターゲットの位置に移動させたり、放物線を描いて移動させる処理の部分を共通化
		/// ボスドロップと通常ドロップアイテムを共通化
		/// </summary>
		/// <returns>The on vector3 global.</returns>
		/// <param name="target">Target.</param>
		/// <param name="moveSpeed">Move speed.</param>
		protected IEnumerator FocusOnVector3Global(Vector3 target, float moveSpeed)
		{
			while (transform.position.x != target.x || target.y != transform.position.y)
			{
				Vector3 direction = target - transform.position;
				direction.Normalize();

				float x = Mathf.MoveTowards(transform.position.x, target.x, Mathf.Abs(moveSpeed * direction.x * Time.deltaTime));
				float y = Mathf.MoveTowards(transform.position.y, target.y, Mathf.Abs(moveSpeed * direction.y * Time.deltaTime));
				// The world-space variant keeps the current z instead of deriving it from y.
				float z = transform.position.z;
				transform.position = new Vector3(x, y, z);
				yield return null;
			}
		}

		/// <summary>
		/// ドロップアニメーション
		/// 背景を落ちるように見えるので、自分を上にあげてからvelocity方向に少し移動 
		/// 重力：a = -980f	 velocity	400	deg 76-88も
		/// (この式通り落ちると小さく見えるので少し誤差をつけている)
		/// 1バウンドさせる
		/// </summary>
		/// <returns>The animation.</returns>
		protected virtual IEnumerator DropAnimation( bool destroy = false)
		{

			// The item is flagged and registered before any motion, so CheckDropAnimation sees it
			// from the first frame.
			dropAnimation = true;
			dropAnimationLists.Add(this);		//リストに加える

			float V0 = InitialVelocity;
			int rang = UnityEngine.Random.Range(0, 2);
			float deg;
			if (rang == 0)
			{
				deg = UnityEngine.Random.Range(InitAngle1.x, InitAngle1.y);
			}
			else
			{
				deg = UnityEngine.Random.Range(InitAngle2.x, InitAngle2.y);
			}
			float rad = deg * Mathf.Deg2Rad;

			int bound = 0;		//二度飛ぶようにしている
			Vector3 beginPos = transform.localPosition;
			xPos = beginPos.x;
			yPos = beginPos.y;
			float t = 0;
			// The first floor lies 35 units below the start point.
			float boundPosY = beginPos.y - 35f;

			while (bound < 2)
			{		//經度のバウンドをさせる
				if (!flag)
				{		//飛ばし演出ONの場合のみ
					// Spin per frame grows as time in the current arc increases.
					transform.Rotate(0, 0, t * 10);
					// Projectile step: y = y0 + v0·sin(θ)·t − 588·t² and x = x0 + v0·cos(θ)·t.
					// Straight up at 400, the peak comes at t ≈ 0.34 s, about 68 units above the
					// start.
					yPos = beginPos.y + V0 * Mathf.Sin(rad) * t - 588f * t * t;
					xPos = beginPos.x + V0 * Mathf.Cos(rad) * t;
					t += Time.deltaTime;
				}
				transform.localPosition = new Vector3(xPos, yPos, ArenaBattleMain.GetCharaZIndex(yPos));
				// On crossing the floor, the arc restarts from that point at the floor height with
				// 40% of the speed (400 becomes 160, peaking about 11 units up). The floor then
				// drops by 0–20, and after the second crossing the loop ends.
				if (yPos < boundPosY)
				{
					//バウンドポジションよりアイテムのｙ座標が下回った場合
					//元の位置を記憶
					V0 = ReboundCoefficient * V0;
					beginPos = new Vector3(xPos, boundPosY, beginPos.z);
					t = 0;
					//二回めのバウンドポジションを下げる
					float temp = UnityEngine.Random.Range(ReboundItemCorrection.x, ReboundItemCorrection.y);
					boundPosY = boundPosY + temp;

					bound++;
				}
				yield return 0;
			}

			if (!flag)
			{		//飛ばし演出ONの場合のみ
				transform.localRotation = Quaternion.identity;
			}
			// Unity defers Destroy to the end of the frame, so the flag below is still cleared.
			if (destroy == true)
			{
				Destroy(gameObject);
			}

			dropAnimation = false;
		}
			
		/// <summary>
		/// Runs the drop with destroy set and waits for it to finish.
		/// </summary>
		protected virtual IEnumerator DropAnimationDestory()
		{
			yield return StartCoroutine(DropAnimation( true ) );
		}

		void Start()
		{
			UISprite sprite = this.gameObject.GetComponent<UISprite>();
			if( sprite != null )
			{
				// A UISprite on this object is replaced through Unity2dSpriteConverter; without
				// one, nothing is converted.
				Unity2dSpriteConverter.ConverterSpriteRenderer( sprite.gameObject );
			}

			// Takes the battle main object's layer so the item draws with the rest of the battle.
			this.gameObject.layer = ArenaBattleMain.instance.gameObject.layer;

		}

		/// <summary>
		/// ドロップして動いている門霊石があるかどうか
		/// </summary>
		/// <returns><c>true</c>, if drop animation was checked, <c>false</c> otherwise.</returns>
		public static bool CheckDropAnimation()
		{
			bool dropAnimationFlag = false;
			// Stops at the first item still moving. An empty list gives false.
			if(dropAnimationLists != null){
				foreach( DropItem d in dropAnimationLists )
				{
					if(d.dropAnimation == true){
						dropAnimationFlag = true;
						break;
					}
				}
			}
			return dropAnimationFlag;
		}

		public static void ClearDropAnimation()
		{
			// Swaps in a new empty list; item objects still referenced elsewhere keep running.
			dropAnimationLists = new List<DropItem>();
		}

		/// <summary>
		/// ドロップ物を手に入れて動かす
		/// </summary>
		public static void MoveDropItem( Action endAction = null )
		{
			DebugPlayMode.Log ("ドロップアイテム振り分け処理");
			HeartCrystal.MoveAllHeartToPlayer();
			ButtleCrystal.MoveAllButtleCrystalToPlayer();
		}

		/// <summary>
		/// ドロップアイテムのクリア
		/// </summary>
		public static void ClearDropItem()
		{
			HeartCrystal.ClearHeart();
			ButtleCrystal.ClearButtleCrystal();
		}

		public static int NesIconCount( int dropValue )
		{
			int dropCount = 0;		//ドロップアイテム数の取得
			return dropCount;
		}

		/// <summary>
		/// バトルで獲得した装備の取得数
		/// </summary>
		/// <returns>The battle item count.</returns>
		public static int GetBattleItemCount()
		{
			int count = 0;
			// Sums counts across all keys, so {10:2, 11:3} gives 5.
			foreach( KeyValuePair<int, int> pair in items )
			{
				count += pair.Value;
			}
			return count;
		}
			
		//ドロップアイテムの数をクリア
		public static void ClearDropCount()
		{
			dropCount = 0;
		}
			

		protected void PlaySE( SoundManager.SE_TYPE type )
		{
			//ドロップアニメ数が多いので、SEを再生しないく
			if (dropCount % SoundOn == 0)
			{
				// ドロップアイテムのカプセル排出音
				SoundManager.PlaySE(type);
			}
			// Sound plays when the count is 0, 6, 12 and so on, which is one call in six. The
			// counter goes up after the check, so the first call after ClearDropCount plays.
			dropCount++;
		}
	}
}
