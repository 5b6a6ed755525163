/*
 * Defines the shape of a received gift: its kind, attribute, counts, granted rewards and send
 * time. It also defines two small classes that pair an id with a count, for granted stones and
 * attribute foods. DApiReceiverData keeps received gifts in a list of these.
 */
using System;

namespace DinosaurLib {
    /// <summary>
    /// ギフトデータ
    /// </summary>
    [Serializable]
    public class GiftReceiveData {
        /// <summary>kind: what the gift is (1 a friend's free gift ... 7 a top-player prize)</summary>
        public enum EnumKind {
            Kind_FriendGive = 1,
            Kind_Prize = 2,
            Kind_Event_Prize = 3,
            Kind_InviteFriendReward = 4,
            Kind_InviteFriendReward2 = 5,
            Kind_Guild_Prize = 6,
            Kind_Coop_Bonus = 7,
        }
        /// <summary>attribute of a friend's gift</summary>
        public enum EnumAttribute {
            Attribute_Gold = 1,
        }
        /// <summary>
        /// No values are set here, so each int property starts at 0 and each array starts as null.
        /// </summary>
        public GiftReceiveData() {
        }
        public int giftId {
            get;
            set;
        }
        public string friendName {
            get;
            set;
        }
        public int status {
            get;
            set;
        }
        /// <summary>
        /// Kept as a plain int holding EnumKind values. A value outside 1 to 7, including the
        /// default 0, has no named member.
        /// </summary>
        public int kind {
            get;
            set;
        }
        /// <summary>
        /// Only value 1 has a name in EnumAttribute.
        /// </summary>
        public int attribute {
            get;
            set;
        }
        public int count {
            get;
            set;
        }
        public int aValue {
            get;
            set;
        }
        public int bValue {
            get;
            set;
        }
        public int cValue {
            get;
            set;
        }
        public int dValue {
            get;
            set;
        }
        public int acqExp {
            get;
            set;
        }
        public int acqCoin {
            get;
            set;
        }
        public int acqFood {
            get;
            set;
        }
        public int acqJewel {
            get;
            set;
        }
        public int acqEgg {
            get;
            set;
        }
        /// <summary>
        /// Each entry pairs a stone id with a count.
        /// </summary>
        public GiftStoneData[] acqStones {
            get;
            set;
        }
        /// <summary>
        /// Each entry pairs an attribute food id with a count.
        /// </summary>
        public GiftAttributeFoodData[] acqAttributeFoods {
            get;
            set;
        }
        public DateTime giftSendTime {
            get;
            set;
        }
    }

    /// <summary>
    /// ギフトストーン
    /// </summary>
    [Serializable]
    public class GiftStoneData {
        public GiftStoneData() {
        }
        public int stoneId {
            get;
            set;
        }
        public int count {
            get;
            set;
        }
    }

    /// <summary>
    /// ギフト属性フード
    /// </summary>
    [Serializable]
    public class GiftAttributeFoodData {
        public GiftAttributeFoodData() {
        }
        public int attributeFoodId {
            get;
            set;
        }
        public int count {
            get;
            set;
        }

    }

}
