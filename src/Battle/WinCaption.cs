/*
 * Shows the YOU WIN, YOU LOSE or CONGRATULATION caption. Create loads the prefab for a kind,
 * places it as a sibling of the given transform, and finds its sprite and tweener. Play or EPlay
 * then sets the matching sprite and restarts the tween. When the tween finishes, a callback hides
 * the sprite unless SetImageMode(false) was called, and sets the flag that EPlay waits on.
 */
using System.Collections;

namespace Battle{

	///勝敗の記載
	public class WinCaption : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// The order indexes both StatusData and PREFAB_PATHS, so entries must line up with these
		/// values.
		/// </summary>
		public enum KIND{
			WIN,
			LOSE,
			CONGRATULATION,
		}

		static private string[] StatusData = {
											"Icon_Battle_Battle_WordYOUWIN", "Icon_Battle_Battle_WordYOULOSE",
											"Icon_Battle_Battle_WordCONGRATULATION"
		};

		//Use when Resources.Load.
		public static readonly string[] PREFAB_PATHS =  {
											"Prefab/Battle/WinLose/Win", 
											"Prefab/Battle/WinLose/Lose", 
											"Prefab/Battle/WinLose/Congratulation"
		};

		UISprite img;
		UITweener tw;

		bool finishDragonMoveFlag;

		private bool imgOff = true;

		/// <summary>
		/// 勝敗画像作成
		/// </summary>
		/// <param name="kind">Kind.</param>
		/// <param name="transform">Transform.</param>
		/// <param name="pos">Position.</param>
		static public WinCaption Create(WinCaption.KIND kind,UnityEngine.Transform transform, UnityEngine.Vector3 pos)
		{			
			UnityEngine.GameObject obj = UnityEngine.Object.Instantiate (UnityEngine.Resources.Load(PREFAB_PATHS[(int)kind])) as UnityEngine.GameObject;
			// The caption goes under the given transform's parent, not under the transform itself.
			obj.transform.parent = transform.parent;
			obj.transform.localPosition = pos;
			obj.transform.localRotation = UnityEngine.Quaternion.identity;
			obj.transform.localScale = new UnityEngine.Vector3(1,1,1);

			var win = obj.GetComponent<WinCaption>();
			win.init ();
			return win;
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void init()
		{			
			// Looks on this object first and falls back to its children, and does the same for the
			// tweener below.
			img = gameObject.GetComponent<UISprite>() ;
			if (img == null) {
				img = gameObject.GetComponentInChildren<UISprite>();
			}			
			tw = GetComponent<UITweener> ();
			if (tw == null) {
				tw = gameObject.GetComponentInChildren<UITweener>();
			}
		}

		/// <summary>
		/// 勝敗画像再生
		/// </summary>
		/// <param name="kind">Kind.</param>
		public void Play( WinCaption.KIND kind ){
			img.spriteName = StatusData[(int)kind];
			img.enabled = true;
			tw.enabled = true;
			tw.ResetToBeginning();
			tw.PlayForward();
			// EventDelegate.Set replaces earlier finish handlers, so repeated plays do not stack
			// callbacks.
			EventDelegate.Set(tw.onFinished,onFinishDragonMove);
		}

		/// <summary>
		/// 勝敗画像再生(コルーチン)
		/// </summary>
		/// <param name="kind">Kind.</param>
		public IEnumerator EPlay( WinCaption.KIND kind ){
			img.spriteName = StatusData[(int)kind];
			img.MakePixelPerfect();
			img.enabled = true;
			tw.enabled = true;
			tw.ResetToBeginning();
			tw.PlayForward();
			// The flag is reset before the callback is registered; the loop below then ends at
			// most about 0.1 s after the tween finishes.
			finishDragonMoveFlag = false;
			EventDelegate.Set(tw.onFinished,onFinishDragonMove);

			while(!finishDragonMoveFlag){
				yield return new UnityEngine.WaitForSeconds (0.1f);
			}
		}
			
		/// <summary>
		/// Passing false keeps the caption visible after its tween ends.
		/// </summary>
		public void SetImageMode(bool f)
		{
			imgOff = f;
		}

		void onFinishDragonMove(){
			if(imgOff){
					img.enabled = false;
			}
			finishDragonMoveFlag = true;
		}		
	}
}
