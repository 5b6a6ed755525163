/*
 * Tracks what a battle has dropped and animates each dropped item falling. The static counters and
 * collections hold the battle's running totals: SetSimItem updates them, and SetEgg, SetTreasure,
 * SetStone and SetBattleItem pass their argument into it by position. Each instance runs
 * DropAnimation, which registers the item in the shared dropAnimationLists so that
 * CheckDropAnimation can report whether anything is still falling. ClearDropAnimation must create
 * that list before any item falls, or the Add throws. ClearDropItem resets the totals and then
 * each drop type's own state, and PlaySE throttles sounds through the shared dropCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

namespace Battle
{
	public class DropItem : MonoBehaviour
	{
		/// <summary>
		/// Launch angle ranges in degrees, with x as the minimum and y as the maximum.
		/// DropAnimation picks one range at random, so items lean to either side of straight up
		/// (90) and never take angles strictly between 88 and 92.
		/// </summary>
		public readonly Vector2 InitAngle1 = new Vector2(76, 88);
		public readonly Vector2 InitAngle2 = new Vector2(92, 104);	
		public const float InitialVelocity = 400;						// ドロップアイテムの初速	
		/// <summary>
		/// x and y are the bounds given to Random.Range after each bounce, so the next bounce floor
		/// drops by between 0 and 20 units.
		/// </summary>
		public readonly Vector2 ReboundItemCorrection = new Vector2(0f,-20f);// バウンド時の位置補正
		/// <summary>
		/// Each bounce multiplies the launch speed by this value: 400 becomes 160 after the first
		/// bounce and 64 after the second. Egg also reuses this value as a wait of 0.4 seconds.
		/// </summary>
		public const float ReboundCoefficient = 0.4f;
		protected bool dropAnimation = false;						// 落下中フラグ
		/// <summary>
		/// Shared by every instance and null until ClearDropAnimation runs. DropAnimation only adds
		/// to it, so entries stay until the next ClearDropAnimation.
		/// </summary>
		protected static List<DropItem> dropAnimationLists;		// 落下中リスト

		private float yPos;											// ドロップアイテムｙ軸
		private float xPos;											// ドロップアイテムX軸

		/// <summary>
		/// Battle-wide totals written by SetSimItem and reset by ClearDropItem. stones and items
		/// map an id to how many times that id was dropped.
		/// </summary>
		public static int food = 0;
		public static int coin = 0;
		public static List<int> eggs = new List<int>();
		public static List<int> treasures = new List<int>();
		public static Dictionary<int,int> stones = new Dictionary<int,int>();
		public static Dictionary<int, int> items = new Dictionary<int, int>();
		
		protected readonly static Vector2 AdventCorrectionItemPos = new Vector2(0f, 30);
		
		/// <summary>
		/// PlaySE plays a sound only when dropCount is a multiple of this value.
		/// </summary>
		protected const int SoundOn = 6;
		protected const float DropItemPlayerPosition = 59.0f;
		protected static int dropCount = 0;
        
        /// <summary>
        /// While true, DropAnimation stops advancing time and position, so items hold still while
        /// the loop keeps waiting. It also leaves the rotation as it is when the fall ends.
        /// </summary>
        public static bool flag = false;	
		void Start()
		{
			// If the object has a UISprite, that object is passed to Unity2dSpriteConverter. The
			// object is then moved onto the Manager's layer.
			UISprite sprite = this.gameObject.GetComponent<UISprite>();
			if(sprite != null)
			{Unity2dSpriteConverter.ConverterSpriteRenderer(sprite.gameObject);}
			
			this.gameObject.layer = Manager.instance.gameObject.layer;
		}

		public static void ClearDropAnimation()
		{
			dropAnimationLists = new List<DropItem>();
		}

		// 落下アニメーション中かチェック
		public static bool CheckDropAnimation()
		{
			bool ret = false;

			// Returns true as soon as one registered item is mid-fall. Before ClearDropAnimation
			// has run, it returns false.
			if(dropAnimationLists != null)
			{
				foreach(DropItem d in dropAnimationLists)
				{
					if(d.dropAnimation)
					{
						ret = true;
						break;
					}
				}
			}

			return ret;
		}
		
		/// <summary>
		/// Zero means nothing for eggNo, treasureNo and stoneNo, and itemNo must be above zero to
		/// count. food and coin are added even when they are zero or negative. A repeated item or
		/// stone id raises that id's count, while a repeated egg or treasure id is appended again.
		/// For example, SetSimItem(0, 5) called twice leaves items[5] equal to 2.
		/// </summary>
		public static void SetSimItem(int eggNo = 0,int itemNo = 0,int getFood = 0,int getCoin = 0,int treasureNo = 0,int stoneNo = 0)
		{
			if(eggNo != 0)
			{
				eggs.Add (eggNo);
			}
			food += getFood;
			coin += getCoin;
			if(itemNo > 0)
			{
				if(items.ContainsKey(itemNo)==false)
				{
					items.Add(itemNo,1);
				}else{
					items[itemNo] += 1;
				}
			}
            if(stoneNo != 0)
            {
                if(stones.ContainsKey(stoneNo)==false)
                {
                    stones.Add (stoneNo,1);
                }else{
                    stones[stoneNo] += 1;
                }
            }
			if(treasureNo != 0)
			{
				treasures.Add (treasureNo);
			}
		}

		public static void SetEgg(int no)
		{
			SetSimItem(no);
		}
		
		/// <summary>
		/// The arguments are positional, so the number lands in treasureNo.
		/// </summary>
		public static void SetTreasure(int no)
		{
			SetSimItem(0,0,0,0,no);
		}
		
		public static void SetStone(int no)
		{
			SetSimItem(0,0,0,0,0,no);
		}
		
		public static void SetBattleItem(int itemNo)
		{
			SetSimItem(0,itemNo);
		}
		
		/// <summary>
		/// Vector3 target 小数点以下切り捨て　ターゲット座標
		/// float moveSpeed　小数点第二位まで（ズレると遅い場合にCPU使わない）　移動速度
		/// </summary>
		protected IEnumerator FocusOnVector3(Vector3 target,float moveSpeed)
        {
            Vector3 distance = Vector3.zero;

            // Each frame, both axes step toward the target by moveSpeed times their part of the
            // unit direction, so x and y arrive together. The z value is derived from the new y
            // through Manager.GetCharaZIndex. MoveTowards clamps at the target, so the loop ends
            // once x and y equal it exactly.
            do
            {
                distance = target - this.transform.localPosition;
                distance.Normalize();
                float xPos =  Mathf.MoveTowards(this.transform.localPosition.x, target.x,Mathf.Abs(moveSpeed * distance.x * Time.deltaTime));
                float yPos =  Mathf.MoveTowards(this.transform.localPosition.y, target.y,Mathf.Abs(moveSpeed * distance.y * Time.deltaTime));			
                float zPos = Manager.GetCharaZIndex( yPos );
                yield return this.transform.localPosition = new Vector3(xPos,yPos,zPos);
            }while( target.x != this.transform.localPosition.x || target.y != this.transform.localPosition.y );
		}

		// 落下アニメーション
		virtual protected IEnumerator DropAnimation(bool destroy = false)
		{
			// Marks the item as falling and registers it, so CheckDropAnimation sees it until the
			// loop below ends.
			dropAnimation = true;
			dropAnimationLists.Add(this);
			
			float V0 = InitialVelocity;
			Vector3 beginPos = transform.localPosition;		
			xPos = beginPos.x;
			yPos = beginPos.y;
			
			// The integer form of Random.Range excludes its upper bound, so rang is 0 or 1 and
			// each angle range has equal odds.
			int rang = Random.Range(0,2);
			float deg;
			if(rang == 0)
			{
				deg = Random.Range(InitAngle1.x,InitAngle1.y);
			}else{
				deg = Random.Range(InitAngle2.x,InitAngle2.y);
			}
			
			float rad = deg * Mathf.Deg2Rad;

			int bound = 0;
			float t = 0.0f;
			// The first floor sits 35 units below the start point, and each bounce lowers it
			// further.
			float boundPosY = beginPos.y - 35;

			while( bound < 2 )		// ２回バウンドしたら、落下終了
			{
				if(!flag)
				{
					transform.Rotate (0f, 0f, t * 10.0f);
					// This is a projectile path from the current launch point. y rises with V0·sin
					// and falls with the 588·t² term, while x drifts with V0·cos. For example,
					// with V0 400 and deg 90, x does not move and y peaks about 68 units up at t ≈
					// 0.34 s. The spin grows with t within each arc.
					yPos = beginPos.y + V0 * Mathf.Sin(rad) * t - 588 * t * t;
					xPos = beginPos.x + V0 * Mathf.Cos(rad) * t;
					t += Time.deltaTime;
				}			
				transform.localPosition = new Vector3(xPos,yPos,Manager.GetCharaZIndex( yPos ));
				// Crossing the floor counts as a bounce. The speed shrinks, the launch point moves
				// to the crossing x at floor height, time restarts and the floor lowers. The loop
				// ends after the second crossing.
				if(yPos < boundPosY)		// 最初のバウンド値でバウンド
				{
					V0 = ReboundCoefficient * V0;
					beginPos = new Vector3(xPos,boundPosY,beginPos.z);
					t = 0.0f;
					float workBoundPosY = Random.Range(ReboundItemCorrection.x,ReboundItemCorrection.y);
					boundPosY += workBoundPosY;
					++bound;
				}				
				// Yielding 0 waits one frame.
				yield return 0;
			}
			if(!flag)
			{
				transform.localRotation = Quaternion.identity;
			}
			// DropAnimationDestory passes true here. Unity carries out Destroy at the end of the
			// frame, so the flag below is still cleared.
			if(destroy)
			{
				Destroy (gameObject);
			}
			dropAnimation = false;
		}
		
		virtual protected IEnumerator DropAnimationDestory()
		{
			yield return StartCoroutine( DropAnimation(true) );
		}
		
		public static void ClearDropItem()
		{
			// Resets this class's totals first, then calls each drop type's own clear routine.
			coin              = 0;
			food              = 0;
			eggs.Clear();
			treasures.Clear();							
			stones.Clear();            
            items.Clear();
			
			HeartCrystal.ClearHeart();
			ButtleCrystal.ClearButtleCrystal();
			BattleItem.ClearBattleItem();
			Coin.ClearCoin();
			Food.ClearFood();
			Egg.ClearEgg();
			Treasure.ClearTreasure();
			Stone.ClearStone();
		}
		
		// 指定数ドロップ
		public static int NesIconCount(int dropValue)
		{
			int showCount       = 0;
			
			BattleInfo batInfo = Manager.instance.GetBattleInfo();
			
			// Maps an actual drop amount to an icon count. The first battleRealAmount threshold
			// greater than dropValue selects the matching battleShowAmount entry. For example,
			// thresholds {10, 50} with show counts {1, 3} give 1 for 5 and 3 for 20.
			for(int i = 0; i < batInfo.battleSettingInfo.battleRealAmount.Length; ++i)
			{
				if(batInfo.battleSettingInfo.battleRealAmount[i] > dropValue)
				{
					showCount =  batInfo.battleSettingInfo.battleShowAmount[i];
					break;
				}				
			}
			
			// No threshold matched, or the matched show count was 0, so the last show count is
			// used: 60 in the example above gives 3.
			if(showCount == 0)
			{
				showCount =  batInfo.battleSettingInfo.battleShowAmount[batInfo.battleSettingInfo.battleRealAmount.Length - 1];
			}
			
			return showCount;
		}
		
		public static int GetBattleItemCount(){
            // Adds up the per-id counts, so two drops of the same item count as two.
            int count = 0;
            foreach (KeyValuePair<int, int> pair in items ) {
                count += pair.Value;
            }
			
			
			return count;
		}
		
		public static void ClearDropCount(){
			dropCount = 0;
		}
		
		protected void PlaySE(SoundManager.SE_TYPE type){
			// dropCount is shared by all drops and is reset only by ClearDropCount, so the 1st,
			// 7th and 13th calls play a sound.
			if(dropCount % SoundOn == 0)
			{				SoundManager.PlaySE(type, false, 1f,false);}
			dropCount ++;
		}	
	}
}
