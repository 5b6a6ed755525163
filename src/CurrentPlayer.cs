/*
 * Holds, in static fields shared by every caller, whose data is being viewed: the player, a friend
 * or a random player. The playerData property reads and writes the matching slot in
 * DApiReceiverData according to that kind.
 */
using UnityEngine;

public class CurrentPlayer : MonoBehaviour {

	public enum PlayerKind {
		PLAYER,
		FRIEND,
		RANDOM_PLAYER
	}

	/// <summary>
	/// Starts as PLAYER, so playerData reads the player's own slot until the kind is changed.
	/// </summary>
	private static PlayerKind	_playerKind = PlayerKind.PLAYER;
	private static int	_friendID;
	private static string _friendGameCenterID;
	private static int	_currentEraID;

	public	static	PlayerKind	playerKind {
		get {
			return _playerKind;
		}
		set {
			_playerKind = value;
		}
	}

	public	static	int	friendID {
		get {
			return _friendID;
		}
		set {
			_friendID = value;
		}
	}

	public	static	string	friendGameCenterID {
		get {
			return _friendGameCenterID;
		}
		set {
			_friendGameCenterID = value;
		}
	}

	public	static	int	currentEraID {
		get {
			return _currentEraID;
		}
		set {
			_currentEraID = value;
		}
	}

	/// <summary>
	/// The getter returns the friend slot for both FRIEND and RANDOM_PLAYER; the setter's switch
	/// maps the same way.
	/// </summary>
	public	static	DinosaurLib.PlayerData playerData {
		get {
			if (playerKind == PlayerKind.PLAYER) {
				return DinosaurLib.DApiReceiverData.playerData;
			} else {
				return DinosaurLib.DApiReceiverData.friendPlayerData;
			}
		}
		set {
			switch(playerKind){
			case PlayerKind.PLAYER:
				DinosaurLib.DApiReceiverData.playerData = value;
				break;
			case PlayerKind.FRIEND:
			case PlayerKind.RANDOM_PLAYER:
				DinosaurLib.DApiReceiverData.friendPlayerData = value;
				break;
			}
		}
	}

	public static DinosaurLib.PlayerData GetPlayerData() {
		return DinosaurLib.DApiReceiverData.playerData;
	}

	public static DinosaurLib.PlayerData GetFriendPlayerData() {
		return DinosaurLib.DApiReceiverData.friendPlayerData;
	}

	public static bool IsPlayer() {
		return playerKind == PlayerKind.PLAYER;
	}

	public static bool IsFriend() {
		return playerKind == PlayerKind.FRIEND;
	}

	public static bool IsRandomPlayer() {
		return playerKind == PlayerKind.RANDOM_PLAYER;
	}

	/// <summary>
	/// Replaces the friend slot with a new PlayerData whatever playerKind is.
	/// </summary>
	public static void InitFriendPlayerData() {
		DinosaurLib.DApiReceiverData.friendPlayerData = new DinosaurLib.PlayerData();
	}


}
