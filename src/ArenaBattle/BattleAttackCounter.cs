/*
 * Destroys this object when the UITweener on the same object finishes.
 */
using UnityEngine;

namespace ArenaBattle
{
	public class BattleAttackCounter : MonoBehaviour
	{
		#region CONSTANT_VALUE

		#endregion

		#region CLASS_FIELD
	
		#endregion	
	
		#region CLASS_METHOD
		/// <summary>
		/// A UITweener must be on this object; EventDelegate.Set replaces any handlers already on
		/// onFinished.
		/// </summary>
		void Start()
		{
			UITweener DrowUpTween = GetComponent<UITweener>();
			EventDelegate.Set(DrowUpTween.onFinished, onFinishDragonMove);
		}
	
		private void onFinishDragonMove()
		{
			Destroy(gameObject);
		}
		#endregion	


	}
}
