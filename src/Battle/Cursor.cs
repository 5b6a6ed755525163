/*
 * Shows one shared action cursor sprite with an animated finger hint at a given position. Start
 * stores the instance and hides everything, so On and Off require that Start has already run. On
 * picks the sprite by cursor type and starts SetAnimation, which waits half a second and then
 * plays a finger animation unless Off has set offFlag in the meantime.
 */
using DinosaurLib;
using UnityEngine;
using System.Collections;

namespace Battle
{
	public class Cursor : MonoBehaviour 
	{
		public static Cursor instance;

		/// <summary>
		/// バトルで使用する指のスプライト。
		/// </summary>
		public UISprite image; 
		public UISprite finger; 

		public bool active { get; private set; }
		public bool offFlag;
		private Animation fingerAnimation;

		/// <summary>
		/// Indexed by (int)TYPE: ONE uses the first entry, TWO the second and SkillOnly the third.
		/// </summary>
		public static readonly string[] SPRITE_NAME = new string[]{
			"Icon_Battle_Battle_ActionDeffend",
			"Icon_Battle_Battle_ActionSkill",
			"Icon_Battle_Battle_ActionSkill"
		};

		public enum TYPE {
			ONE,
			TWO,
			SkillOnly,
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start () {
			instance = this;
			// Off runs before fingerAnimation is fetched, which is why Off checks it for null.
			Off();

			fingerAnimation = finger.gameObject.GetComponent<Animation>();
		}

		/// <summary>
		/// カーソルが表示されている
		/// </summary>
		/// <returns><c>true</c>, if cursor was active, <c>false</c> otherwise.</returns>
		public static bool IsCursorOn (){
			return instance.active ? true : false;
		}

		/// <summary>
		/// Position: 画面上の位置
		/// </summary>
		public static void On ( Vector3 position ,TYPE type ) {
			// The sprite name goes through SetImageLanguage, and MakePixelPerfect then resizes the
			// image to that sprite.
			instance.image.spriteName = Util.SetImageLanguage( SPRITE_NAME[(int)type ] );
			instance.image.MakePixelPerfect();
			instance.image.enabled = true;
			instance.image.transform.localPosition = position;
			instance.active = true;
			instance.offFlag = false;
			instance.StartCoroutine(instance.SetAnimation(type));
		}

		/// <summary>
		/// Raises the off event.
		/// </summary>
		public static void Off () {
			instance.image.enabled = false;
			instance.active = false;
			instance.finger.enabled = false;
			// offFlag lets a pending SetAnimation stop after its wait.
			instance.offFlag = true;

			if (instance.fingerAnimation != null)
			{
				instance.fingerAnimation.Stop();
			}
		}

		public IEnumerator SetAnimation(TYPE type)
		{
			instance.fingerAnimation.Stop();


			yield return new WaitForSeconds( 0.5f );

			// An Off during the half-second wait cancels the finger; On resets offFlag to false.
			if ( offFlag == true )
				yield break;

			instance.finger.enabled = true;
			switch(type)
			{
			case TYPE.ONE:
				instance.fingerAnimation.wrapMode = WrapMode.Loop;
				instance.fingerAnimation.Play();
				break;
			case TYPE.TWO:
				// Queues ten up-and-down pairs, twenty clips in all, each waiting for the previous
				// clip to complete.
				for(var i = 0 ; i < 10 ; i++)
				{
					instance.fingerAnimation.wrapMode = WrapMode.Once;
					instance.fingerAnimation.PlayQueued("BattleFingerUP",QueueMode.CompleteOthers);
					instance.fingerAnimation.PlayQueued("BattleFingerUnder",QueueMode.CompleteOthers);
				}
				break;
			case TYPE.SkillOnly:
			// SkillOnly and any other value loop only the upward clip.
			default:
				instance.fingerAnimation.wrapMode = WrapMode.Loop;
				instance.fingerAnimation.Play("BattleFingerUP");
				break;
			}
			yield break;
		}
	}
}
