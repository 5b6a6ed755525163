namespace ArenaBattle
{
	/// <summary>
	/// アリーナキャラクター情報
	/// </summary>
	public class ArenaCharacter
	{
		/// <summary>
		/// ユーザーID
		/// </summary>
		public int uid{ get; set; }
		/// <summary>
		/// （レベル計算用）
		/// </summary>
		public int exp{ get; set; }
		/// <summary>
		/// ユーザー名
		/// </summary>
		public string name{ get; set; }
		/// <summary>
		/// 勝利数
		/// </summary>
		public int win{ get; set; }
		/// <summary>
		/// 敗戦数
		/// </summary>
		public int lose{ get; set; }
		/// <summary>
		/// 全体順位
		/// </summary>
		public int globalRanking{ get; set; }
		/// <summary>
		/// ドラゴンごとのバトルステータス
		/// </summary>
		public Battle.Player[] dragonStatus { get; set; }
	}
}
