/*
 * Models buff and debuff effects on dragon stats and keeps, per character, lists of the effects in
 * force. Each DragonEffect subclass turns a Status into a Status using the power of its attached
 * BuffDeBuffStatus. Some return the input with one field adjusted (CoinUp, CoinDown, BcUp,
 * Poison). The attack and defence effects instead return a fresh Status holding only their own
 * contribution, which is meant to be summed. DragonsBuffManager keeps one CharaBuffDebuffManager
 * per slot, found by comparing CharaStatus. It stores one BuffManager per kind in the leader-skill
 * and debuff lists, and GetAttackRateUp sums the attack of live leader skills.
 */
using UnityEngine;
using DinosaurLib;
using System.Collections.Generic;

namespace BuffDeBuff
{
/// <summary>
/// キャラステータスを変化させるためのバッファ
/// </summary>
public struct Status 
{
	public int HP;
	public int Atk;
	public int Def;
	public int Rec;
	public int HC;
	public int BC;
	public int Coin;

	/// <summary>
	/// Field-by-field sum of all seven stats; for example, Atk 10 plus Atk 5 gives Atk 15.
	/// </summary>
	public static Status operator+(Status x1, Status x2)
	{
		Status st = new Status();
		st.HP = x1.HP + x2.HP;
		st.Atk = x1.Atk + x2.Atk;
		st.Def = x1.Def + x2.Def;
		st.Rec = x1.Rec + x2.Rec;
		st.HC = x1.HC + x2.HC;
		st.BC = x1.BC + x2.BC;
		st.Coin = x1.Coin + x2.Coin;

		return st;
	}

	/// <summary>
	/// Unlike operator+, this adds only this value's Def, HP, Atk and Rec onto st, so st's HC, BC
	/// and Coin pass through unchanged. st is a struct copy, so the caller's variable is not
	/// modified.
	/// </summary>
	public Status Add( Status st )
	{
		st.Def += this.Def;
		st.HP += this.HP;
		st.Atk += this.Atk;
		st.Rec += this.Rec;

		return st;
	}
}

/// <summary>
/// キャラ毎にバフデバフを管理する．
/// </summary>
public class BuffDeBuffStatus 
{
	public BuffDeBuffKind kind { get; set; }
	public int remainCount { get; set; }
	/// <summary>
	/// BuffManager.remain is reset to this value whenever the effect is stored or refreshed; DefUp
	/// checks remainCount on this object itself.
	/// </summary>
	public int maxRemainCount { get; set; }
	public int power { get; set; }
	public int power2 { get; set; }
	public bool awakeCurrentTurn { get; set; }
}


/// <summary>
/// ドラゴンに対するバフ/デバフのインターフェース
/// </summary>
public abstract class DragonEffect
{
	protected BuffDeBuffStatus _buffStatus;
	/// <summary>
	/// Source of the power value read by Effect; the insert methods in DragonsBuffManager replace
	/// it when the same kind is set again.
	/// </summary>
	public BuffDeBuffStatus buffStatus
	{
		get{ return _buffStatus;}
		set{ _buffStatus = value; }
	}

	/// <summary>
	/// ドラゴンのステータスを変化させる．
	/// </summary>
	/// <returns>変化後のドラゴンのステータス</returns>
	/// <param name="st">変化を加える前の元のドラゴンステータス</param>
	public abstract Status Effect(Status st);

	protected DragonEffect() { }

}

/// <summary>
/// 環境に対する効果の親クラス
/// </summary>
public abstract class EnvEffect : DragonEffect
{
	protected EnvEffect() { }

	/// <summary>
	/// Environment effects pass the stats through unchanged unless a subclass overrides this.
	/// </summary>
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// ドロップドレイン
/// </summary>
public class Drop : EnvEffect
{
	public Drop() {}
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// コイン
/// </summary>
public class Coin : Drop
{
	public Coin() {}
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// コインアップ
/// </summary>
public class CoinUp : Coin
{
	public CoinUp() {}
	
	public override Status Effect(Status baseSt)
	{
		if( _buffStatus != null )
		{
			// For example, Coin 10 with power 5 becomes 15; without a status, the input comes back
			// unchanged.
			baseSt.Coin += _buffStatus.power;
		}
		return baseSt;
	}
}

/// <summary>
/// コインダウン
/// </summary>
public class CoinDown : Coin
{
	public CoinDown() {}
	
	public override Status Effect(Status baseSt)
	{
		if( _buffStatus != null )
		{
			// Mirror of CoinUp: Coin 10 with power 5 becomes 5, and nothing here clamps the result
			// at zero.
			baseSt.Coin -= _buffStatus.power;
		}
		return baseSt;
	}
}

/// <summary>
/// HC
/// </summary>
public class HC : Drop
{
	public HC() {}
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// BC
/// </summary>
public class BC : Drop
{
	public BC() {}
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// BC回収率アップ
/// </summary>
public class BcUp : BC
{
	public BcUp() {}
	
	public override Status Effect(Status baseSt)
	{
		// Adds power to the input's BC, so BC 2 with power 3 gives 5. There is no null check here,
		// so buffStatus has to be set before this runs.
		baseSt.BC = baseSt.BC + buffStatus.power;
		return baseSt;
	}
}




/// <summary>
/// バーサーク(パラメータ系)の親クラス
/// </summary>
public abstract class ParameterEffect : DragonEffect
{
	protected ParameterEffect() { }

	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// 攻撃力(バーサーク)
/// </summary>
public abstract class Atk : ParameterEffect
{
	protected Atk() { }

	/// <summary>
	/// Ignores baseSt and returns a new Status with only Atk set to power and every other field 0,
	/// so the result is a bonus to add, not the final stat.
	/// </summary>
	public override Status Effect(Status baseSt)
	{
		Status tmpSt = new Status();
		if( _buffStatus != null )
		{
			tmpSt.Atk = _buffStatus.power;
		}		
		return tmpSt;
	}
}

/// <summary>
/// アタックアップ
/// </summary>
public class AtkUp : Atk
{
	public AtkUp() { }

	public override Status Effect(Status baseSt)
	{
		return base.Effect(baseSt);
	}
}

/// <summary>
/// 体力が少ない程数値が上がっていくバフ
/// </summary>
public class AddAtkLimitHp : AtkUp
{
	/// <summary>
	/// Defaults to 0, so the bonus applies until SetLimitHP sets 20 or more.
	/// </summary>
	int _limitHpRate;
	public AddAtkLimitHp() { }
	
	public override Status Effect(Status baseSt)
	{
		Status tmpSt = new Status();
		// Below 20 the full power is returned; at 20 or above the result is all zeros. For
		// example, with power 8, SetLimitHP(10) gives Atk 8 and SetLimitHP(25) gives Atk 0.
		if( _buffStatus != null && _limitHpRate < 20 )
		{
			tmpSt.Atk = _buffStatus.power;
		}
		return tmpSt;
	}

	public void SetLimitHP( int value )
	{
		_limitHpRate = value;
	}
}

/// <summary>
/// アタックダウン
/// </summary>
public class AtkDown : Atk
{
	public AtkDown() { }
	
	public override Status Effect(Status baseSt)
	{
		Status addSt = base.Effect(baseSt);
		// Negates the base bonus, so power 15 gives Atk -15.
		addSt.Atk = -1 * addSt.Atk;

		return addSt;
	}
}


/// <summary>
/// 防御力(バーサーク)
/// </summary>
public class Def : ParameterEffect
{
	public Def() { }
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// ディフェンスアップ
/// </summary>
public class DefUp : Def
{
	public DefUp() { }
	
	public override Status Effect(Status baseSt)
	{
		Status tmpSt = new Status();
		// Unlike the attack effects, this also requires remainCount above 0 on the status itself;
		// otherwise the returned Status is all zeros.
		if( _buffStatus != null && _buffStatus.remainCount > 0 )
		{
			tmpSt.Def = _buffStatus.power;
		}
		
		return tmpSt;
	}
}



/// <summary>
/// ヒール(バーサーク)
/// </summary>
public class Heal : ParameterEffect
{
	public Heal() { }
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// リジェネ
/// </summary> 
public class Regene : Heal
{
	public Regene() { }
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}


/// <summary>
/// ダメージ(バーサーク)
/// </summary>
public class Damage : ParameterEffect
{
	public Damage() { }
	
	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}

/// <summary>
/// ポイズン
/// </summary> 
/// <remarks>
/// ダブルス/バトルの性質上ターンの割り振りが不均等になる．
/// 割り振りの可能性
/// ターンごとに発動させる．ターンごとにステータスを減らしていく．
/// </remarks>
public class Poison : Damage
{
	public Poison() { }
	
	public override Status Effect(Status baseSt)
	{
		// Takes power percent of the current HP, truncated toward zero: HP 250 with power 10 loses
		// 25, and HP 99 with power 10 loses 9 (9.9 truncated). Dividing by 100f keeps the
		// arithmetic in floating point, so power 5 gives 0.05 rather than 0.
		float damage = baseSt.HP;
		damage *= _buffStatus.power / 100f;
		baseSt.HP -= (int)damage;
		// Clamps at 0 so that a power above 100 cannot leave negative HP.
		if (baseSt.HP < 0)
			baseSt.HP = 0;
		return baseSt;
	}
}

/// <summary>
/// カース
/// </summary>
public class Curse : ParameterEffect
{
	public Curse() { }

	public override Status Effect(Status baseSt)
	{
		return baseSt;
	}
}




/// <summary>
/// 誰にどのバフ/デバフがかかっているかを管理するためのクラス
/// </summary>
public class BuffManager
{
	/// <summary>
	/// Effect applied for this entry; it stays null for kinds the insert methods have no class for.
	/// </summary>
	public DragonEffect dragonEffect { get; set; }
	
	/// <summary>
	/// バフ/デバフの持続ターン数
	/// </summary>
	public int remain{get; set;}
	
	/// <summary>
	/// バフ/デバフのを判別する．(同時にかけられることはない)
	/// </summary>
	/// <example>
	/// バフ/デバフがこのターンから始まらない場合は下記の判定処理を行うとき発動しないようにする．
	/// BuffDeBuffKind kindには
	/// Parameter
	///   攻撃力UP
	///   防御力UP
	///   Regene
	/// Resource
	///   BC
	///   HC
	///   冒険者コイン
	/// 石・宝
	///   自石使用
	/// SpecialAttack
	///   毒
	///   カース状態
	///   麻痺
	///   Buffの場合は発動時にこの値が0以上ならまだ発動させないなど，外部から値を一時的にセットし，ターン毎に値を判定してダメージ処理，ステータス変更処理を行う．
	/// </example>
	public BuffDeBuffKind kind{get; set;}

	/// <summary>
	/// それぞれ該当のバフ/デバフを減少させる．
	/// </summary>
	public void RemainDecrement()
	{
		// Floors at zero, so decrementing when remain is already 0 leaves 0.
		remain--;
		if (remain < 0)
			remain = 0;
	}
}

/// <summary>
/// ダブルス用に6匹のバフデバフを管理する
/// </summary>
public class CharaBuffDebuffManager
{
	private CharaBuffDebuffManager()
	{
		// All seven lists start empty, and dragonStatus stays null until SetCharaBuffManager links
		// a character.
		activeSkills = new List<BuffManager>();
		leaderSkills = new List<BuffManager>();
		friendSkills = new List<BuffManager>();
		battleSkills = new List<BuffManager>();
		debuffStatus = new List<BuffManager>();
		attackAttribute = new List<BuffManager>();
		defenceAttribute = new List<BuffManager>();
		dragonStatus = null;
	}
	
	public List<BuffManager> activeSkills { get;set; }
	public List<BuffManager> leaderSkills { get;set; }
	public List<BuffManager> friendSkills { get;set; }
	public List<BuffManager> battleSkills { get;set; }
	public List<BuffManager> debuffStatus { get;set; }
	public List<BuffManager> attackAttribute { get;set; }
	public List<BuffManager> defenceAttribute { get;set; }
	public Battle.Character.CharaStatus dragonStatus{ get; set; }
}



/// <summary>
/// ドラゴン全体に対するバフデバフ管理
/// </summary>
public class DragonsBuffManager
{
	private CharaBuffDebuffManager[] _dragonManagers;

	private DragonsBuffManager()
	{
		// Six slots, one per dragon in doubles; any index passed to SetCharaBuffManager or
		// GetAttackRateUp must be 0 to 5.
		_dragonManagers = new CharaBuffDebuffManager[6];
	}

	/// <summary>
	/// キャラクターステータスとIndexの紐付けを行う．
	/// </summary>
	/// <param name="dragonStatus">ドラゴンステータスオブジェクト</param>
	/// <param name="index">バフデバフ管理自体の配列のグループインデックス</param>
	public void SetCharaBuffManager(int index, Battle.Character.CharaStatus dragonStatus)
	{
		// indexとドラゴンステータスの紐付けステータスを登録する．
		// この機能によって他のドラゴンを参照出来なくても自身の管理ステータスを参照できる．
		_dragonManagers[index].dragonStatus = dragonStatus;
	}

	/// <summary>
	/// リーダスキルのセット
	/// </summary>
	/// <param name="dragonStatus">影響を受けるドラゴンのステータス</param>
	/// <param name="buffStatus">リーダスキルのステータス</param>
	public void SetLeaderSkill(Battle.Character.CharaStatus dragonStatus, BuffDeBuffStatus buffStatus)
	{
		// Finds the first slot whose dragonStatus equals the given one by ==; if none matches, the
		// leader skill is not stored anywhere.
		foreach (CharaBuffDebuffManager cbdm in _dragonManagers)
		{
			if (cbdm.dragonStatus == dragonStatus)
			{
				LeaderSkillInsertUpdate(cbdm, buffStatus);
				break;
			}
		}
	}

	private void LeaderSkillInsertUpdate(CharaBuffDebuffManager charaBuffDebuffManager, BuffDeBuffStatus buffStatus)
	{
		BuffManager bm = null;
		// One entry per kind: a matching entry is refreshed in place, with its remain reset to
		// maxRemainCount rather than added to and its effect pointed at the new status.
		foreach (BuffManager tbm in charaBuffDebuffManager.leaderSkills)
		{
			if (tbm.kind == buffStatus.kind)
			{
				bm = tbm;
				if (tbm.dragonEffect != null)
					tbm.dragonEffect.buffStatus = buffStatus;
				tbm.remain = buffStatus.maxRemainCount;
				break;
			}
		}

		if (bm == null)
		{
			bm = new BuffManager();
			// Only BuffUPAttack and BuffUPBcRateUp create an effect here. For any other kind,
			// dragonEffect stays null.
			switch (buffStatus.kind)
			{
				case BuffDeBuffKind.BuffUPAttack:
					bm.dragonEffect = new AtkUp();
					break;
				case BuffDeBuffKind.BuffUPBcRateUp:
					bm.dragonEffect = new BcUp();
					break;
			}
			if (bm.dragonEffect != null)
				bm.dragonEffect.buffStatus = buffStatus;
			bm.kind = buffStatus.kind;
			bm.remain = buffStatus.maxRemainCount;

			charaBuffDebuffManager.leaderSkills.Add(bm);
		}
	}

	/// <summary>
	/// デバフのセット
	/// </summary>
	/// <param name="dragonStatus">影響を受けるドラゴンのステータス</param>
	/// <param name="buffStatus">デバフのステータス</param>
	public void SetDebuffStatus(Battle.Character.CharaStatus dragonStatus, BuffDeBuffStatus buffStatus)
	{
		foreach (CharaBuffDebuffManager cbdm in _dragonManagers)
		{
			if (cbdm.dragonStatus == dragonStatus)
			{
				DebuffStatusInsertUpdate(cbdm, buffStatus);
				break;
			}
		}
	}

	private void DebuffStatusInsertUpdate(CharaBuffDebuffManager charaBuffDebuffManager, BuffDeBuffStatus buffStatus)
	{
		BuffManager bm = null;
		// Same refresh-or-insert rule as the leader skills, applied to the debuff list.
		foreach (BuffManager tbm in charaBuffDebuffManager.debuffStatus)
		{
			if (tbm.kind == buffStatus.kind)
			{
				bm = tbm;
				if (tbm.dragonEffect != null)
					tbm.dragonEffect.buffStatus = buffStatus;
				tbm.remain = buffStatus.maxRemainCount;
				break;
			}
		}

		if (bm == null)
		{
			bm = new BuffManager();
			// Only DebuffPoison and DebuffCurse create an effect here. For any other kind,
			// dragonEffect stays null.
			switch (buffStatus.kind)
			{
				case BuffDeBuffKind.DebuffPoison:
					bm.dragonEffect = new Poison();
					break;
				case BuffDeBuffKind.DebuffCurse:
					bm.dragonEffect = new Curse();
					break;
			}
			if (bm.dragonEffect != null)
				bm.dragonEffect.buffStatus = buffStatus;
			bm.kind = buffStatus.kind;
			bm.remain = buffStatus.maxRemainCount;

			charaBuffDebuffManager.debuffStatus.Add(bm);
		}
	}

	/// <summary>
	/// 変動後のステータスの攻撃力を取得する．
	/// </summary>
	/// <param name="index">ドラゴン1～6番目．初期化時/リーダ交代時に取得する．</param>
	/// <param name="dragonStatus"></param>
	/// <returns></returns>
	public int GetAttackRateUp( int index, Battle.Character.CharaStatus dragonStatus )
	{
		// Only this slot's leader-skill list is read; the other lists do not affect the result.
		CharaBuffDebuffManager m = _dragonManagers[index];
		int value = 0;
		
		// Each field is assigned one by one because a struct local must be fully assigned before
		// it can be passed to Effect.
		Status status;
		status.Atk = 0;
		status.BC = 0;
		status.Coin = 0;
		status.Def = 0;
		status.HC = 0;
		status.HP = 0;
		status.Rec = 0;
		
		// 誰が覚えているか、誰に覚えさせられたか。
		// 特に深く考えず入力された情報を演算して出力するだけ。
		// ドラゴンの列をスワップすると値を取り直す必要がある。
		foreach( BuffManager bdm in m.leaderSkills )
		{
			// Only entries with turns left whose effect is exactly AtkUp count; the type test is
			// exact, so subclasses such as AddAtkLimitHp are skipped.
			if( bdm.remain > 0 && bdm.dragonEffect != null && bdm.dragonEffect.GetType() == typeof(AtkUp) )
			{
				// AtkUp returns a Status whose Atk is its power, so two live AtkUp entries with
				// power 10 and 5 give 15.
				value += bdm.dragonEffect.Effect( status ).Atk;
			}
		}
		
		return value;
	}
}

/// <summary>
/// 設計のサンプル
/// </summary>
public class CharacterSample
{
	// カテゴリーイメージ
	// ・アクティブスキル : 自分にかかっている効果
	// ・リーダスキル : 自分にかかっている効果(フィールドに影響を与えるタイプ)
	// ・フレンドスキル : リーダーになった場合に影響を与える種類。他のドラゴンにかかる場合も。
	// ・バトルスキル : ドラゴン自己の効果
	// ・デバフ : 相手に付加をかける効果

	// スキルカテゴリ
	// ・HCドロップかBCドロップか選択できる。
	// ・ドロップ時の攻撃力アップ。
	// ・ドロップ時のダメージ軽減。
	// ・ドラゴン構成による攻撃力アップ。(ストーンの一定位置に置いてあるだけとか)
	// ・バーサクした段階から徐々にステータスアップ。(気絶したらとかいう設計があるな)
	// ・防御姿勢入ったときに攻撃、防御、回復アップ。
	// ・ドラゴンの数だけ自分の攻撃力アップ。
	// ・HPが自分の選択したローテーションまでに0になっていないとダメージ。
	// ・石が中央上にあるまでHP最大回復（ドラゴン回転を2回消費するスキルか）。
	// ・防御姿勢に入っているとき、BCだけのドロップで敵に攻撃、＋ステータスUP。
	// ・同じドラゴンをフィールドに設置していると回復(複数フィールドいる下記攻撃を実装して行けばよいきが・・)。
	// ・バトル開始時、バトル終了まで ターンごとに回復(なんか1ターンにドラゴン列内にいるキャラ分回復。回復率は自分のHPの定率)
	// ・バトル開始時、バトル終了まで ターンごとにHP(なんか1ターンにドラゴン列内にいるキャラ分ダメージ。ダメージ率は自分のHPの定率)
	// ・毒撒布
	// ・攻撃力ダウンは使わない。もちろんスキルで増減を繰り返すの無しで。
	// ・ブレスゲージUP、最大ブレスアップ。リーダ交代時、運いい時。

	// この設計でのポイント
	// 攻撃力、防御力というパラメータに対して複数の効果が存在する前提の設計であるということ

	private List<DragonEffect> activeSkills;
	private List<DragonEffect> leaderSkills;
	private List<DragonEffect> friendSkills;
	private List<DragonEffect> battleSkills;
	

	/// <summary>
	/// Gives each of the four skill categories an empty list of effects.
	/// </summary>
	private void Init()
	{
		activeSkills = new List<DragonEffect>();
		leaderSkills = new List<DragonEffect>();
		friendSkills = new List<DragonEffect>();
		battleSkills = new List<DragonEffect>();
	}
}

}
