/*
 * Animates the coin, jewel and food counters toward the player's current totals. Start copies the
 * totals into the saved fields and the static _animationValue array and draws the labels at once.
 * Each frame, when allowed, Update runs SetValue. Each Set method first reacts to a new total by
 * reporting goals and measurement data once and recomputing the remaining distance. It then moves
 * the shown value one step toward the total without overshooting, formats it through OutValue and
 * narrows the label with SetTextSize.
 */
using UnityEngine;
using DinosaurLib;
   
/// <summary>
/// 残り数値処理
/// </summary>
public class MainValue : MonoBehaviour {
  [SerializeField]
  int SPEED = 5;

  /// <summary>
  /// Totals last seen in the player data; comparing against them makes goal checks fire once per
  /// change rather than on every animated frame.
  /// </summary>
  private long _coinsValue;
  private long _jewelsValue;
  private long _foodsValue;

  private const int VALUE_FLAME = 144;
  private const int DELAY_LIMIT = 10;

  private float _speed2 = 2f;
  private float _speed3 = 3f;

  /// <summary>
  /// Distance from the shown value to the total at the moment a change was seen. Each frame steps
  /// by distance times frame time divided by the speed, so a change takes about 2 seconds, or 3
  /// when the distance is 100000 or more.
  /// </summary>
  private long _fixedDiffCoins;
  private long _fixedDiffJewels;
  private long _fixedDiffFoods;
  private float _coinsSpeed;
  private float _jewelsSpeed;
  private float _foodsSpeed;

  /// <summary>
  /// Distances below this use _speed2 and the rest use _speed3; negative distances always fall
  /// below it.
  /// </summary>
  private const long _speedPoint = 100000;

  [SerializeField] private UILabel _coin;
  [SerializeField] private UILabel _jewel;
  [SerializeField] private UILabel _food;

  private const int M_UNIT_VALUE = 1000000;    
  /// <summary>
  /// Static, so the shown values are shared by every MainValue instance; slot 0 is coins, 1 is
  /// jewels and 2 is foods.
  /// </summary>
  static long[] _animationValue = new long[3]; // 数値アニメーション用

  private void Start() {
      _coinsValue = CurrentPlayer.playerData.statusInfo.coins;
      _jewelsValue = CurrentPlayer.playerData.statusInfo.jewels;
      _foodsValue = CurrentPlayer.playerData.statusInfo.foods;
      
      _fixedDiffCoins = 0;
      _fixedDiffJewels = 0;
      _fixedDiffFoods = 0;

      _animationValue[0] = CurrentPlayer.playerData.statusInfo.coins;
      _animationValue[1] = CurrentPlayer.playerData.statusInfo.jewels;
      _animationValue[2] = CurrentPlayer.playerData.statusInfo.foods;

      OutValue(_coin, _animationValue[0]);
      OutValue(_jewel, _animationValue[1]);
      OutValue(_food, _animationValue[2]);

      SetTextSize(_coin);
      SetTextSize(_jewel);
      SetTextSize(_food);
  }

  private void Update() {
      // 自プレイヤーの状態変化を監視して、GUIを更新する
      if (MainGUI.GetMainGUI() == null)
          return;
      if (CurrentPlayer.IsPlayer() == true) {
          // Counters animate only while no dialog is open, or while the main GUI's grandparent
          // object is inactive.
          if (!MainGUI.OpenDialog || !MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.activeSelf )
          {
              SetValue();
          }
		}
  }

  private void SetCoins()
  {
      long diff = CurrentPlayer.playerData.statusInfo.coins - _animationValue[0];
      // A zero distance means the animation is done; the label is redrawn only when its text
      // differs from the raw number.
      if (diff == 0 ) {
          if (_animationValue[0].ToString() != _coin.text) {
              OutValue(_coin, _animationValue[0]);
          }
          return;
      }

      // The change is taken against the last seen total, so going from 500 to 800 gives 300. Goal
      // checks get the new stock, then either the amount collected or, for a drop, the new total
      // and the amount used. Only gains go to measurement data.
      if (_coinsValue != CurrentPlayer.playerData.statusInfo.coins) {
          int change = (int)(CurrentPlayer.playerData.statusInfo.coins - _coinsValue);
          GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_STOCK,1, (int)CurrentPlayer.playerData.statusInfo.coins, false);
          if (0 < change) {
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_COLLECT, 1, change, false);
          } else {
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.LESS_THAN_OR_EQUAL, 1, (int)CurrentPlayer.playerData.statusInfo.coins, false);
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_USE_VALUE, 1, -(change), false);
          }
          if (0 < change) {
              EffectMeasureManager.AddTotalValueData(DinosaurLib.EnumMasterDataParam.SELL_FLAG_ON, change, 1);
          }
          // The distance is measured from the shown value, so a change that arrives mid-animation
          // restarts from wherever the counter is.
          _fixedDiffCoins = CurrentPlayer.playerData.statusInfo.coins - _animationValue[0];
          _coinsValue = CurrentPlayer.playerData.statusInfo.coins;
          if (_fixedDiffCoins < _speedPoint) {
              _coinsSpeed = _speed2;
          } else {
              _coinsSpeed = _speed3;
          }
      }
      float step;
      // Frame time is capped at 0.1 s so a long frame cannot jump far. A distance of 1000 at 0.016
      // s and speed 2 gives a step of 8.
      if (Time.deltaTime < 0.1f) {
          step = _fixedDiffCoins * Time.deltaTime;
      } else {
          step = _fixedDiffCoins * 0.1f;
      }

      step /= _coinsSpeed;
      // Steps of one or less still move one unit toward the total so small distances finish.
      // Larger steps are truncated toward zero by the cast.
      if (1 < Mathf.Abs(step)) {
          _animationValue[0] += (long)step;
      } else if (step < 0) {
          _animationValue[0]--;
      } else if (0 < step) {
          _animationValue[0]++;
      }
      // Clamps any overshoot back to the total, in the direction of the recorded distance.
      if (_fixedDiffCoins < 0 && _animationValue[0] < CurrentPlayer.playerData.statusInfo.coins) {
          _animationValue[0] = CurrentPlayer.playerData.statusInfo.coins;
      } else if (0 < _fixedDiffCoins && CurrentPlayer.playerData.statusInfo.coins < _animationValue[0]) {
          _animationValue[0] = CurrentPlayer.playerData.statusInfo.coins;
      }
      OutValue(_coin, _animationValue[0]);
      SetTextSize(_coin);
  }

  /// <summary>
  /// Same flow as SetCoins for jewels, using slot 1, goal target 2 and its own measurement key.
  /// </summary>
  private void SetJewels()
  {
      long diff = CurrentPlayer.playerData.statusInfo.jewels - _animationValue[1];
      if (diff == 0) {
          if (_animationValue[1].ToString() != _jewel.text) {
              OutValue(_jewel, _animationValue[1]);
          }
          return;
      }

      if (_jewelsValue != CurrentPlayer.playerData.statusInfo.jewels) {
          int change = (int)(CurrentPlayer.playerData.statusInfo.jewels - _jewelsValue);
          GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_STOCK, 2, (int)CurrentPlayer.playerData.statusInfo.jewels, false);
          if (0 < change) {
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_COLLECT, 2, change, false);
          } else {
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.LESS_THAN_OR_EQUAL, 2, (int)CurrentPlayer.playerData.statusInfo.jewels, false);
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_USE_VALUE, 2, -(change), false);
          }
          if (0 < change) {
              EffectMeasureManager.AddTotalValueData(DinosaurLib.EnumMasterDataParam.DINO_KIND_MEAT, change, 1);
          }
          _fixedDiffJewels = CurrentPlayer.playerData.statusInfo.jewels - _animationValue[1];
          _jewelsValue = CurrentPlayer.playerData.statusInfo.jewels;
          if (_fixedDiffJewels < _speedPoint) {
              _jewelsSpeed = _speed2;
          } else {
              _jewelsSpeed = _speed3;
          }
      }
      float step;
      if (Time.deltaTime < 0.1f) {
          step = _fixedDiffJewels * Time.deltaTime;
      } else {
          step = _fixedDiffJewels * 0.1f;
      }

      step /= _jewelsSpeed;
      if (1 < Mathf.Abs(step)) {
          _animationValue[1] += (long)step;
      } else if (step < 0) {
          _animationValue[1]--;
      } else if (0 < step) {
          _animationValue[1]++;
      }
      if (_fixedDiffJewels < 0 && _animationValue[1] < CurrentPlayer.playerData.statusInfo.jewels) {
          _animationValue[1] = CurrentPlayer.playerData.statusInfo.jewels;
      } else if (0 < _fixedDiffJewels && CurrentPlayer.playerData.statusInfo.jewels < _animationValue[1]) {
          _animationValue[1] = CurrentPlayer.playerData.statusInfo.jewels;
      }

      OutValue(_jewel, _animationValue[1]);
      SetTextSize(_jewel);
  }

  /// <summary>
  /// Same flow as SetCoins for foods, using slot 2, goal target 3 and its own measurement key.
  /// </summary>
  private void SetFoods()
  {
      long diff = CurrentPlayer.playerData.statusInfo.foods - _animationValue[2];
      if (diff == 0) {
          if (_animationValue[2].ToString() != _food.text) {
              OutValue(_food, _animationValue[2]);
          }
          return;
      }

      if (_foodsValue != CurrentPlayer.playerData.statusInfo.foods) {
          int change = (int)(CurrentPlayer.playerData.statusInfo.foods - _foodsValue);
          GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_STOCK, 3, (int)CurrentPlayer.playerData.statusInfo.foods, false);
          if (0 < change) {
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_COLLECT, 3, change, false);
          } else {
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.LESS_THAN_OR_EQUAL, 3, (int)CurrentPlayer.playerData.statusInfo.foods, false);
              GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_USE_VALUE, 3, -(change), false);
          }
          if (0 < change) {
              EffectMeasureManager.AddTotalValueData(DinosaurLib.EnumMasterDataParam.DINO_KIND_HERBIVOROUS, change, 1);
          }
          _fixedDiffFoods = CurrentPlayer.playerData.statusInfo.foods - _animationValue[2];
          _foodsValue = CurrentPlayer.playerData.statusInfo.foods;
          if (_fixedDiffFoods < _speedPoint) {
              _foodsSpeed = _speed2;
          } else {
              _foodsSpeed = _speed3;
          }
      }
      float step;
      if (Time.deltaTime < 0.1f) {
          step = _fixedDiffFoods * Time.deltaTime;
      } else {
          step = _fixedDiffFoods * 0.1f;
      }

      step /= _foodsSpeed;
      if (1 < Mathf.Abs(step)) {
          _animationValue[2] += (long)step;
      } else if (step < 0) {
          _animationValue[2]--;
      } else if (0 < step) {
          _animationValue[2]++;
      }
      if (_fixedDiffFoods < 0 && _animationValue[2] < CurrentPlayer.playerData.statusInfo.foods) {
          _animationValue[2] = CurrentPlayer.playerData.statusInfo.foods;
      } else if (0 < _fixedDiffFoods && CurrentPlayer.playerData.statusInfo.foods < _animationValue[2]) {
          _animationValue[2] = CurrentPlayer.playerData.statusInfo.foods;
      }

      OutValue(_food, _animationValue[2]);
      SetTextSize(_food);
  }

  public void SetValue() {

      SetCoins();

      SetJewels();

      SetFoods();

  }

  /// <summary>
  /// Shrinks only the x scale so the drawn width fits 144 units; a width of 180 gives a factor of
  /// 1.25. The scale is not enlarged again when the text gets shorter.
  /// </summary>
  void SetTextSize(UILabel text) {
      // 文字列のサイズを計算して、大きくなりすぎている場合は調整する。
      if (text.relativeSize.x * text.transform.localScale.x > VALUE_FLAME ) {
          float correct = (text.relativeSize.x * text.transform.localScale.x) / VALUE_FLAME;
          text.transform.localScale = new Vector3(text.transform.localScale.x / correct, text.transform.localScale.y, text.transform.localScale.z);
      }
  }

  /// <summary>
  /// 数値とラベルをもち、100万を "M" 表示にする
  /// </summary>
  /// <param name="label"></param>
  /// <param name="value"></param>
  void OutValue(UILabel label, long value) {

      string unit = string.Empty;

      // From one million up, values are shown in millions with fewer decimals as they grow. So
      // 1,234,567 shows as 1.235 M, 12,345,678 as 12.35 M, 123,456,789 as 123.5 M, and
      // 1,234,567,890 as 1,235 M.
      if (M_UNIT_VALUE <= value) {
          unit = "M"; // "M" で表現する

          double work = value / (double)M_UNIT_VALUE;

          string fixedDigit = string.Empty + string.Format("{0:0.###} {1}", work, unit);

          if (1000000000 <= value) {
              fixedDigit = string.Empty + string.Format("{0:#,0} {1}", work, unit);
          } else if (100000000 <= value) {
              fixedDigit = string.Empty + string.Format("{0:0.#} {1}", work, unit);
          } else if (10000000 <= value) {
              fixedDigit = string.Empty + string.Format("{0:0.##} {1}", work, unit);
          }

          label.text = fixedDigit;
      } else {
          // Below one million the value keeps group separators, so 999999 shows as 999,999, and
          // the unit stays empty.
          label.text = string.Empty + string.Format("{0:#,0}{1}", (value), unit);
      }
  }
}
