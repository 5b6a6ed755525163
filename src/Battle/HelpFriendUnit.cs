/*
 * Fills one support-character card from a PlayerFriendData record: nickname, player level, the
 * dragon's icon, attribute and level, the leader skill, and a favorite marker. Initalize must run
 * before any tap, because it stores the record, the root object and the FriendStatus that
 * SetFriendUnit and ButtonMessageReceiver both read. The status decides which frame elements are
 * hidden. A tap forwards the stored record to the root object by SendMessage.
 */
using UnityEngine;

namespace Battle
{
	class HelpFriendUnit : MonoBehaviour
	{

		public enum FriendStatus
		{
            Friend,
			NoFriend,
		}
		
		public UILabel friendName;
		public UILabel friendLv;
		public UILabel friendDragonLv;
		public UISprite dragonImage;
		public UISprite attribute;
		public UILabel NoSkillCap;
		public GameObject noFriendFrame;	
		
		public UILabel LeaderSKillName;
		public UILabel info;
		public UISprite friendCap;
		public UISprite _favoriteIcon;
		
		GameObject _root;		
		DinosaurLib.PlayerFriendData _playerFriendData;
		
		public const string PREFAB_PATH = "Prefab/Adventure/HelpFriendItem";		
		

		/// <summary>
		/// Set only by Initalize; SetFriendUnit reads it to choose which frame elements to hide.
		/// </summary>
		FriendStatus _friendStatus;

		/// <summary>
		/// Assigns all three fields before SetFriendUnit, which dereferences the friend data and
		/// the UI references at once.
		/// </summary>
		public void Initalize( DinosaurLib.PlayerFriendData playerFriendData, GameObject root, FriendStatus status )
		{
			_root				= root;
			_playerFriendData	= playerFriendData;
			_friendStatus		= status;
			
	        SetFriendUnit();
		}
		
		/// <summary>
		/// Sets the friend unit.
		/// </summary>
		private void SetFriendUnit()
		{
			
			//ニックネーム
            friendName.text = _playerFriendData.friendName;

            //ドラゴン画像 /属性
			Dinosaur.Generation gen = Dinosaur.CalcGenerationFromExp( _playerFriendData.dragonExp );
			
			// The first generation uses the Battle1St icon; any other generation computed from the
			// dragon's experience uses Battle2nd.
			Dinosaur.DinoStatus DinoStatus = Dinosaur.DinoStatus.Battle1St;
			if (gen != Dinosaur.Generation.GENERATION_1ST) 
			{
				DinoStatus = Dinosaur.DinoStatus.Battle2nd;
			}
			
            dragonImage.spriteName = Dinosaur.DinosaurIconName(_playerFriendData.dragonMasId, DinoStatus);
			int dragonMasID = _playerFriendData.dragonMasId;
			attribute.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(dragonMasID), Dinosaur.AttributeIconStatus.Thumbnail);

			//Lv
            friendLv.text = string.Format("{0}", CalcPlayerLv.CalcLv(_playerFriendData.friendTotalExp) );
            friendDragonLv.text  = string.Format("Lv{0}", Dinosaur.CalcDinosaurLv(_playerFriendData.dragonExp) );
			
			//リーダースキル
			DinosaurLib.BattleLeaderSkill leaderSkill = Dinosaur.GetLeaderSkill( dragonMasID ); //リーダースキル
			
			//リーダースキル
			if( leaderSkill != null )
			{
				LeaderSKillName.text = leaderSkill.name;
				info.text = leaderSkill.info;
			}
			else
			{
				// When the dragon has no leader skill, both skill labels are blanked rather than
				// left with the prefab's text.
				LeaderSKillName.text = string.Empty;
				info.text = string.Empty;
			}
	
			//フレンド時の処理
			if( FriendStatus.Friend == _friendStatus )
			{
				// Friend cards hide the no-friend frame and the no-skill caption but keep
				// friendCap.
				noFriendFrame.SetActive(false);
				NoSkillCap.gameObject.SetActive(false);
			}
			//助っ人時の処理
			else
			{
				// Helper cards keep the no-friend frame and caption and hide only friendCap.
				friendCap.gameObject.SetActive(false);
			}			
            		
			if( _playerFriendData.friendFavorite == 1 )
			{
				//お気に入りアイコン表示
				_favoriteIcon.enabled = true;

				//お気に入りアイコンの表示漏れが出た為、別で呼び出し
				Vector3 posWork = friendName.transform.localPosition;
				// Moves the name right by the icon width plus one unit, so that it clears the
				// favorite icon; for example, an icon 30 wide moves a name at x 10 to x 41.
				friendName.gameObject.transform.localPosition = new Vector3(posWork.x + _favoriteIcon.width + 1f, posWork.y, posWork.z );
			}
			else
			{
				//お気に入りアイコン非表示
				_favoriteIcon.enabled = false;
			}			
		}
		/// <summary>
		/// Buttons the message receiver.
		/// </summary>
		/// <param name="buttonName"> Button Name </param>
		private void ButtonMessageReceiver( string buttonName )
		{
			// With no root the tap does nothing. FriendSelectPage passes its own GameObject as
			// root, so its GoToOrganizeConfirm receives this card's record.
			if( _root != null )
			{
                SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
				_root.SendMessage( "GoToOrganizeConfirm", _playerFriendData );			
			}
		}
	}
}
