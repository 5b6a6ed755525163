/*
 * Cycles one UISprite through the icons of every active buff and debuff on a character, switching
 * every two seconds. Initalize stores a reference to the status array, and each tick reads
 * remainCount from its elements, so changes made elsewhere show up without another call. Slot i of
 * that array is paired with mark i of BuffDeBuffMarkString. Start launches the timer coroutine,
 * OnEnable resumes it after the object is re-enabled, and BuffIconUpdateImmediate forces a tick
 * out of turn.
 */
using UnityEngine;
using System.Collections;

namespace Battle
{
	public class BuffController : MonoBehaviour 
	{
		public class BuffDeBuffStatus
		{
			public int remainCount { get; set; }
			public int maxRemainCount { get; set; }
			public int value { get; set; }
			public bool awakeCurrentTurn { get; set; }
		}
		
		public enum BuffDeBuffMark {
			DebuffCurse = 0,
			DebuffParalysis,
			DebuffPoison,
			BuffUPAttack,
			BuffUPDefense,
			BuffUPRecovery,
			BuffUPBcRateUp,
			BuffCriticalRateUp,
			ItemBuffUPAttack,
			ItemBuffUPDefense,
			ItemBuffUPBcRateUp,
			ItemBuffNoDamage
		};

		public const string PREFAB_PATH = "Prefab/Battle/BuffController";


		/// <summary>
		/// Indexed both by BuffDeBuffMark value and by status slot. The empty entries
		/// (BuffUPBcRateUp, BuffCriticalRateUp, ItemBuffNoDamage) have no icon and are always
		/// skipped by BuffIconUpdate and SetBuffIcon.
		/// </summary>
		private static readonly string[] BuffDeBuffMarkString = {
			"Icon_Battle_Battle_DebuffCurse",
			"Icon_Battle_Battle_DebuffParalysis",
			"Icon_Battle_Battle_DebuffPoison",
			"Icon_Battle_Battle_BuffUPAttack",
			"Icon_Battle_Battle_BuffUPDeffense",
			"Icon_Battle_Battle_BuffUPRecovery",
			string.Empty,
			string.Empty,
			"Icon_Battle_Battle_BuffUPAttack",
			"Icon_Battle_Battle_BuffUPDeffense",
			"Icon_Battle_Battle_Buff04",
			string.Empty,
		};

        const float BUFF_ICON_SWITCH_TIME = 2f;

        BuffDeBuffStatus[] _buffDeBuffStatus;
        UISprite _buffIcon;
        /// <summary>
        /// Slot where the next search starts: one past the slot last shown.
        /// </summary>
        int      _buffIconIndex;

        /// <summary>
        /// Kept so the same enumerator can be stopped and resumed instead of a new loop being
        /// created.
        /// </summary>
        System.Collections.IEnumerator _buffIconTimer;
		
		void Awake()
		{
			_buffIcon = gameObject.GetComponent<UISprite>();
			_buffIcon.enabled = false;
		}
		
		void OnEnable()
		{
			// This is null before Start has run, so the first enable does not start a second
			// timer. Unity stops coroutines when the object is deactivated, and restarting the
			// stored enumerator resumes it.
			if( _buffIconTimer != null )
			{
				StartCoroutine(_buffIconTimer);
			}
		}

        void Start()
        {
            _buffIconTimer = BuffIconTimer();
            StartCoroutine(_buffIconTimer);
        }
		
		/// <summary>
		/// Must be called before the first tick in Start, since BuffIconUpdate reads this array; it
		/// also resets the rotation to slot 0.
		/// </summary>
		public void Initalize( BuffDeBuffStatus[] buffDeBuffStatus )
		{
			_buffDeBuffStatus = buffDeBuffStatus;
			_buffIconIndex = 0;
		}


        IEnumerator BuffIconTimer()
        {
            while( true )
            {
                BuffIconUpdate();
                yield return new WaitForSeconds(BUFF_ICON_SWITCH_TIME);
            }
        }

		/// <summary>
		/// Round-robin: it searches from _buffIconIndex to the end, then wraps to the slots before
		/// it. With active slots 0 and 3, successive calls show 0, 3, 0 and so on. A slot counts
		/// only when its remainCount is above 0 and it has a sprite name. If no slot qualifies, the
		/// icon is hidden and the rotation resets. The array must not be longer than
		/// BuffDeBuffMarkString.
		/// </summary>
		public void BuffIconUpdate()
		{
			bool isSetIndex = false;
			
			for(int i = _buffIconIndex; i < _buffDeBuffStatus.Length; i++)
			{
				if( 0 < _buffDeBuffStatus[i].remainCount && 0 < BuffDeBuffMarkString[i].Length )
				{
					_buffIcon.enabled = true;
					_buffIcon.spriteName = BuffDeBuffMarkString[i];
					_buffIconIndex = i + 1;
					isSetIndex = true;
					break;
				}
			}
			
			if( !isSetIndex )
			{
				for(int i = 0; i < _buffIconIndex; i++)
				{
					if( 0 < _buffDeBuffStatus[i].remainCount && 0 < BuffDeBuffMarkString[i].Length )
					{
						_buffIcon.enabled = true;
						_buffIcon.spriteName = BuffDeBuffMarkString[i];
						_buffIconIndex = i + 1;
						isSetIndex = true;
						break;
					}
				}
			}

			bool existBuffDebuff = false;
			for(int i = 0; i < _buffDeBuffStatus.Length; i++)
			{
				if( 0 < _buffDeBuffStatus[i].remainCount && 0 < BuffDeBuffMarkString[i].Length )
				{
					existBuffDebuff = true;
					break;
				}
			}

			if( !existBuffDebuff )
			{
				_buffIcon.enabled = false;
				_buffIcon.spriteName = string.Empty;
				_buffIconIndex = 0;
			}
		}

        public void BuffIconUpdateImmediate()
        {
            // Restarting the stored enumerator resumes its loop after the interrupted wait, which
            // runs BuffIconUpdate once more before the next two-second wait.
            StopCoroutine(_buffIconTimer);
            BuffIconUpdate();
            StartCoroutine(_buffIconTimer);
        }
		
		public void SetBuffIcon( BuffDeBuffMark buffDeBuffMark )
		{
			// Shows this mark at once and moves the rotation past it; a mark with no sprite name
			// leaves the icon unchanged.
			int index = (int)buffDeBuffMark;
			
			if( 0 < BuffDeBuffMarkString[index].Length )
			{
				_buffIcon.enabled = true;
				_buffIcon.spriteName = BuffDeBuffMarkString[index];
				_buffIconIndex = index + 1;
			}
		}
		
		public void ResetBuffIcon()
		{
			_buffIcon.enabled = false;
			_buffIcon.spriteName = string.Empty;
			_buffIconIndex = 0;
		}
	}
}
