/*
 * Keeps a static handle to the most recently awakened bar, so the static setters can write drop
 * totals into its labels.
 */
using UnityEngine;

namespace Battle
{
	public class DropUIBar : MonoBehaviour
    {
		/// <summary>
		/// Set in Awake. The static setters dereference it, so a bar must have awakened before any
		/// of them is called.
		/// </summary>
		static DropUIBar instance;
		
		public UILabel coin;
		public UILabel food;
		public UILabel egg;
		public UILabel treasure;
		
		/// <summary>
		/// For example, 3 is shown as ×3.
		/// </summary>
		private const string VL_FORMAT = "×{0}";

		public static DropUIBar GetInstance()
		{
			return instance;
		}
		
		void Awake()
		{
			instance = this;
		}

		void Start () 
		{
        }
		
		public static void SetFood( int num)
		{
			instance.food.text = string.Format(VL_FORMAT,num);
		}
		
		public static void SetCoin( int num)
		{
			instance.coin.text = string.Format(VL_FORMAT,num);
		}

		public static void SetEgg( int num)
		{
			instance.egg.text = string.Format(VL_FORMAT,num);
		}

		public static void SetTreasure( int num)
		{
			instance.treasure.text = string.Format(VL_FORMAT,num);
		}

		public static void SetStone( int num)
		{
		}
    }		
}
