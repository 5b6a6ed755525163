/*
 * Plain property bags for a friend entry and for a random-visit result. Each entry covers the
 * friend's profile, gift timestamps, guild fields and one dinosaur's name, experience and stats.
 * DApiReceiverData keeps a list of PlayerFriendData objects. No logic runs here: every property is
 * an auto-property with a default value until it is assigned.
 */
using System;

namespace DinosaurLib {
    /// <summary>
    /// プレイヤーフレンドデータ
    /// </summary>
    [Serializable]
    public class PlayerFriendData {
        public PlayerFriendData() {

        }
        public int id {
            get;
            set;
        }
        public int friendId {
            get;
            set;
        }
        /// <summary>
        /// A string, while friendId just above is an int.
        /// </summary>
        public string friendPlayerId {
            get;
            set;
        }
        public int friendTotalExp {
            get;
            set;
        }
        public string friendName {
            get;
            set;
        }
        public DateTime friendBeginDateTime {
            get;
            set;
        }
        /// <summary>
        /// Defaults to DateTime.MinValue until assigned.
        /// </summary>
        public DateTime giftLastSendDateTime {
            get;
            set;
        }
        public int status {
            get;
            set;
        }
        public int giftSendKind {
            get;
            set;
        }
        public int giftSendMasterId {
            get;
            set;
        }
        public int dragonMasId {
            get;
            set;
        }
        public string dragonName {
            get;
              set;
        }
        public int dragonExp {
            get;
            set;
        }
        /// <summary>
        /// These dinosaur stats are stored as plain ints, unlike DinosaurBattleData, which masks
        /// its stats with XOR_INT_KEY.
        /// </summary>
        public int dragonAttack {
            get;
            set;
        }
        public int dragonDef {
            get;
            set;
        }
        public int dragonHeal {
            get;
            set;
        }
        public int dragonStrength {
            get;
            set;
        }
        public int friendFavorite {
            get;
            set;
        }
        public DateTime friendLastLogin {
            get;
            set;
        }
        public DateTime petitionPlayerDateTime {
            get;
            set;
        }
        public DateTime battleBringDateTime {
            get;
            set;
        }
        public int guildId {
            get;
            set;
        }
        public int guildStatus {
            get;
            set;
        }

    }


    /// <summary>
    /// ランダム訪問で返却されるデータ
    /// </summary>
    [Serializable]
    public class RandomVisitData {
        /// <summary>
        /// Holds only a uid and a string id for the player chosen by a random visit.
        /// </summary>
        public RandomVisitData() {
        }
        /// <summary>
        /// UID
        /// </summary>
        public int uid {
            get;
            set;
        }
        /// <summary>
        /// GameCenter ID
        /// </summary>
        public string gameCenterId {
            get;
            set;
        }

    }
}
