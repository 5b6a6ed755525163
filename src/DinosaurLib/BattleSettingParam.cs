/*
 * Holds fixed battle limits and shared constants, plus three small data classes for battle areas,
 * battle members and dinosaur battle stats. Each data class pairs a SerializationInfo constructor
 * with a GetObjectData method, and both use the same key strings, so renaming a key means changing
 * both sides. DinosaurBattleData keeps its four stats only in XOR-masked backing fields. Every
 * read and write goes through properties that apply DinoConst.XOR_INT_KEY.
 */
using System;

namespace DinosaurLib {
	/// <summary>
	/// バトル時に使用する情報.
	/// </summary>
	public class BattleSettingParam {
		// バトルメンバー上限
		// ※現状対応できていないため固定でおいておきます。
		public const int BATTLE_MEMBER_LIMIT = 5;
		/// <summary>
		/// Regular members fill indexes 0 to 4 (BATTLE_MEMBER_LIMIT is 5). The helper takes index
		/// 5, so a party with a helper has 6 slots.
		/// </summary>
		public const int BATTLE_MEMBER_LIMIT_HELPER = 6;    //助っ人が加入している時の
		/// <summary>
		/// Equals BATTLE_MEMBER_LIMIT, which makes it the first slot after the regular members.
		/// Changing one of these three constants without the others breaks that layout.
		/// </summary>
		public const int BATTLE_MEMBER_HELPER_INDEX = 5;    //助っ人位置
	    
		/// <summary>
		/// No explicit values are given, so Member is 0 and Friend is 1.
		/// </summary>
		public enum MemberKind{
			Member,
			Friend,
		}
		
		// 使用出来るバトルアイテム上限
		public const int BATTLE_ITEM_SETTING_LIMIT = 5;

		// バトルエリアの敵グループデータID
		public const int ENEMY_GROUPID_RANDOM = 0;      // ランダム
		public const int ENEMY_MAX = 6;					//敵の最大数

		public const int RESURRECTION_JEWEL = 5;	 	// 復活ジュエル
		public const int ENERGY_UPDATE_TIME = 600;		// エナジーの自動回復時間（秒）
        public const int REQUEST_BB = 10;				// ベビーブースト協力回数
    }

    /// <summary>
    /// バトルエリア情報データ
    /// </summary>
    [Serializable]
    public class BattleAreaInfoData {
        public BattleAreaInfoData() {
        }
		/// <summary>
		/// Reads the same two keys that GetObjectData writes. SerializationInfo.GetValue throws
		/// when a key is absent, so a key that was not written makes this constructor fail.
		/// </summary>
		public BattleAreaInfoData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt ) {
			this.areaId = (int)info.GetValue("areaId", typeof(int));
			this.clearCnt = (int)info.GetValue("clearCnt", typeof(int));
		}

        public int areaId {
            get;
            set;
        }

        public int clearCnt {
            get;
            set;
        }

		/// <summary>
		/// A failing AddValue is only logged. Any later keys are then left unwritten, and the
		/// caller gets no error.
		/// </summary>
		public void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt ){ 
			try {
				info.AddValue("areaId", this.areaId);
				info.AddValue("clearCnt", this.clearCnt);
			} catch(Exception e) {
                DebugPlayMode.Log("BattleAreaInfoData  error e:" + e.ToString());
			}
		}
    }

    /// <summary>
    /// バトルメンバーデータ
    /// </summary>
    [Serializable]
    public class BattleMemberData : System.Runtime.Serialization.ISerializable {
        public BattleMemberData() {
        }


		public BattleMemberData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt ) {
			// dragonId is typed DateTime, so it is read back as a DateTime under the same key that
			// GetObjectData uses.
			this.dragonId = (System.DateTime)info.GetValue("dragonId", typeof(System.DateTime));
			this.leader= (bool)info.GetValue("leader", typeof(bool));
			this.masterId = (int)info.GetValue("masterId", typeof(int));
		}

        /// <summary>
        /// マスターデータのId
        /// </summary>
        public System.DateTime dragonId {
            get;
            set;
        }

        /// <summary>
        /// リーダかどうかを判定
        /// </summary>
        public bool leader {
            get;
            set;
        }

        /// <summary>
        /// マスターデータの恐竜Id
        /// </summary>
        public int masterId {
            get;
            set;
        }


		/// <summary>
		/// The keys are looked up by name when read, so the order of these AddValue calls does not
		/// matter.
		/// </summary>
		public void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt ){ 
			try {
				info.AddValue("dragonId", this.dragonId);
				info.AddValue("leader", this.leader);
				info.AddValue("masterId", this.masterId);
			} catch(Exception e) {
                DebugPlayMode.Log("BattleMemberData  error e:" + e.ToString());
			}
		}
    }

    [Serializable]
    public class DinosaurBattleData : System.Runtime.Serialization.ISerializable {
		/// <summary>
		/// These fields hold value ^ XOR_INT_KEY, never the plain stat. Read and write them only
		/// through the properties.
		/// </summary>
		private int _strength;
		private int _attack;
		private int _def;
		private int _heal;

        public DinosaurBattleData() {
        }

		/// <summary>
		/// Assigns through the properties, so the plain values read from info are masked again as
		/// they are stored.
		/// </summary>
		public DinosaurBattleData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt ) {
			this.strength = (int)info.GetValue("strength", typeof(int));
			this.attack = (int)info.GetValue("attack", typeof(int));
			this.def = (int)info.GetValue("def", typeof(int));
			this.heal = (int)info.GetValue("heal", typeof(int));
		}

        /// <summary>
        /// 体力
        /// </summary>
        public int strength {
			// XOR with the same key twice gives back the original value. Setting 100 stores 100 ^
			// key, and the getter returns (100 ^ key) ^ key = 100. A freshly constructed instance
			// has 0 in its backing field, so it reads back XOR_INT_KEY rather than 0 until a value
			// is set.
			get { return _strength ^ DinoConst.XOR_INT_KEY; }
			set { _strength = value ^ DinoConst.XOR_INT_KEY; }
        }

        /// <summary>
        /// 攻撃力
        /// </summary>
		public int attack {
			get { return _attack ^ DinoConst.XOR_INT_KEY; }
			set { _attack = value ^ DinoConst.XOR_INT_KEY; }
        }

        /// <summary>
        /// 防御力
        /// </summary>
		public int def {
			get { return _def ^ DinoConst.XOR_INT_KEY; }
			set { _def = value ^ DinoConst.XOR_INT_KEY; }
        }

		/// <summary>
		/// 回復量
		/// </summary>
		public int heal {
			get { return _heal ^ DinoConst.XOR_INT_KEY; }
			set { _heal = value ^ DinoConst.XOR_INT_KEY; }
        }

		/// <summary>
		/// Writes the unmasked values returned by the getters. The stored form therefore carries
		/// plain stats, and the constructor masks them again when it reads them.
		/// </summary>
		public void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt ){ 
			try {
				info.AddValue("strength", this.strength);
				info.AddValue("attack", this.attack);
				info.AddValue("def", this.def);
				info.AddValue("heal", this.heal);
			} catch(Exception e) {
                DebugPlayMode.Log("DinosaurBattleData GetObjectData error e:" + e.ToString());
			}
		}
    }

	/// <summary>
	/// Each of the three MAX_ caps is 999,999,999, the largest nine-digit number.
	/// </summary>
	public class DinoConst {
		public const int XOR_INT_KEY = 792469950;
		public const long XOR_LONG_KEY = 6861834082971886014L;
		public const long MAX_JEWELS = 999999999L;
		public const long MAX_COINS = 999999999L;
		public const long MAX_FOODS = 999999999L;
	}
}
