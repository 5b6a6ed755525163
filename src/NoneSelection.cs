/*
 * Builds the sub-menu shown when nothing on the map is selected, and routes its button taps. Start
 * creates buttons that depend on whose map is shown (the player's own, a friend's, or anyone
 * else's), then remembers a jewel pack master for the jewel pack dialog. Taps arrive as
 * object-name strings in ButtonMessageReceiver, which is stopped by an open dialog and by
 * CheckTutorial before it calls into MainGUI. The static pair SetShopBadge and GetNewBadgeNumber
 * counts shop items that are unlocked but not yet viewed and shows that count on the shop button
 * kept in a static field.
 */
using DinosaurLib;
using System;
using System.Collections;
using UnityEngine;


// ボタンが表示されていないとき（草原）で選択したときのダイアログ
public class NoneSelection : MainSelection
{
  //--------------------------------
  protected const string buttonPrefabPath = "Prefab/MainPage/Button/NoneSelectionButton";

  static bool shownTJPlacement = false;

  /// <summary>
  /// Set in Start to the jewel pack master with grade 1 and passed to the jewel pack dialog; it
  /// stays null if no master has that grade.
  /// </summary>
  MasterJewelPack platPack = null;
  /// <summary>
  /// The coroutine hides this object when the pack runs out; if it is null the coroutine just ends.
  /// </summary>
  GameObject jewelPackButtonObject = null;

  //========================================================================
  // NoneSelection

  //------------------------
  // Start
  //
  void Start()
  {
    // Buttons are built first; they don't read platPack, which is filled in only after this call.
    this.MakeButton();

    //------------------------------
    // プラチナパック　初期化
    //
    foreach ( MasterJewelPack master in DApiReceiverData.masterJewelPacks)
    {
      // The loop has no break, so if several masters have grade 1 the last one in list order is
      // kept.
      if( master.grade == 1)
      {
          platPack = master;
      }
    }
  }

  //------------------------
  // create Button
  //
  private void MakeButton()
  {
    // Every button below is a new instance of this one prefab and differs only in image, object
    // name, position and label; the object name is the string ButtonMessageReceiver switches on,
    // so both must match.
    GameObject prefab   = Resources.Load( buttonPrefabPath ) as GameObject;
    GameObject  temp;

    // Three layouts: the player's own map gets the shop button, a friend's map gets a home button,
    // and any other map gets a home button plus a friend request button.
    if ( CurrentPlayer.IsPlayer() )
    {
      // 陳列室
      temp = GameObject.Instantiate( prefab ) as GameObject;
      MainSelectButton    button = temp.GetComponent<MainSelectButton>();
      SetButtonImage( temp, _prefab, "Icon_Sim_Main_ObjectShop", false, false );
      temp.name = "shop";
      this.SetButtonPostion( temp, _buttonNo );
      this.SetButtonName( temp, Localization.Get( "MainPageShopButton" ) );

      // ショップボタンの参照を保持
      _shopButtonPrefabTemp = temp;

      // NEW数バッジ(デフォルトでは表示しない)
      button._badge.enabled   = false;
      // The badge starts hidden, and SetShopBadge right after turns it on only when the count is
      // above zero.
      button._badgeLabel.enabled  = false;

      // NEW数バッジの表示を更新
      SetShopBadge();
    }
    else if ( CurrentPlayer.IsFriend() )
    {
      // もどる
      temp = GameObject.Instantiate( prefab ) as GameObject;
      MainSelectButton    button = temp.GetComponent<MainSelectButton>();
      SetButtonImage( temp, _prefab, "Icon_Sim_Main_ObjectHome", false, false );
      temp.name = "gohome";
      this.SetButtonPostion( temp, _buttonNo );
      this.SetButtonName( temp, Localization.Get( "MainPageGoHomeButton" ) );
    }
    else
    {
      // もどる
      temp = GameObject.Instantiate( prefab ) as GameObject;
      MainSelectButton button = temp.GetComponent<MainSelectButton>();
      SetButtonImage( temp, _prefab, "Icon_Sim_Main_ObjectHome", false, false );
      temp.name = "gohome";
      this.SetButtonPostion( temp, _buttonNo );
      this.SetButtonName( temp, Localization.Get( "MainPageGoHomeButton" ) );

      // 友達になる
      temp = GameObject.Instantiate( prefab ) as GameObject;
      // temp is reused for the second button; the first instance stays in the scene, already named
      // and placed.
      button = temp.GetComponent<MainSelectButton>();
      SetButtonImage( temp, _prefab, "Icon_Sim_Main_ObjectBeAFriend", false, false );
      temp.name = "beafriends";
      this.SetButtonPostion( temp, _buttonNo );
      this.SetButtonName( temp, Localization.Get( "MainBeAFriends" ) );
    }
  }

  //------------------------
  // ジュエルパックボタンコルーチン
  // パックの残り時間をチェック、パックの時間切れならボタンを消して終わる
  //
  IEnumerator JewelPackButtonCoroutine()
  {
    //------------------------
    // ジュエルパックの時間が切れるか、白金パックが古くなったらコルーチン抜けてボタンを消す
    while (true)
    {
        // プラチナパック残り時間確認
        if (JewelPackUtil.CheckForPlatinumPackAvailability() == true && LimitedTimeManager.GetJewelPackRemainingTimeLeft(DApiReceiverData.masterJewelPacks[0]) != 0)
        {
            // The check runs again each frame, and the loop waits one frame while the pack is
            // available and its remaining time is not zero.
            yield return null;
        }
        else
        {
            // 購入ボタン消す
            if (jewelPackButtonObject != null)
                jewelPackButtonObject.SetActive(false);
            // Once either check fails, the button is hidden (when there is one) and the coroutine
            // ends.
            yield break;
        }
    }
  }

  //------------------------
  
  private void OnEnable()
  {
  }
  
  //------------------------
  // Button Receiver
  //
  void ButtonMessageReceiver( string buttonName)
  {
    //ダイアログが開いていたら無反応
    if ( Dialog.BusyDialog() ) return;

    // Each case matches an object name set when a button is created; a name with no case is
    // ignored.
    switch ( buttonName )
    {
      // 陳列室
      case "shop":
        // Shop and option taps go through CheckTutorial first and do nothing while the current
        // tutorial step forbids them.
        if(!this.CheckTutorial(Button_Kind.SHOP))
          return;

        MainGUI.GetMainGUI().GoShopPage( CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE.NO );
        break;

      // 設定
      case "option":
        if(!this.CheckTutorial(Button_Kind.OPTION))
          return;

        MainGUI.GetMainGUI().SetOptionDialog();
        break;

      // もどる
      case "gohome":
        // GoHome runs as a coroutine on MainGUI rather than on this component, so its lifetime is
        // tied to MainGUI.
        MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().GoHome());
        break;

      // 友達になる
      case "beafriends":
        // The busy flag is raised before the friend request opens, so the BusyDialog check at the
        // top ignores further taps until the flag is cleared.
        Dialog.SetBusy( true );
        MainGUI.GetMainGUI().SetFriendApplication();
        break;

      case "jewelPack":
        // Uses the same tutorial rule as the shop button and passes platPack, which may be null if
        // Start found no grade 1 master.
        if(!CheckTutorial(MainSelection.Button_Kind.SHOP))
          return;

        MainGUI.GetMainGUI().SetJewelPackDialog(platPack, null );
        break;
    }
  }
  
  //------------------------
  // チュートリアル中の制限チェック
  //
  private bool CheckTutorial(MainSelection.Button_Kind   kind)
  {
    // Outside a tutorial every button is allowed; during one only SHOP can pass, and only at
    // certain events and step counts.
    if(TutorialController.InTutorialNow())
    {
      int   tutoirlaEvent = TutorialController.GetCurrentTutorialEvent();

      switch(kind)
      {
        // Option and friend buttons are always blocked during a tutorial.
        case MainSelection.Button_Kind.OPTION:
          return false;

        case MainSelection.Button_Kind.FRIEND:
          return false;

        case MainSelection.Button_Kind.SHOP:
          // Each allowed event uses TutorialController.tutorialCount as a step gate: on success it
          // hides the tutorial arrow and advances the count, so a second tap at the same event is
          // refused. Example: at event 8 with count 3, the first tap returns true and sets the
          // count to 4, and the next tap sees 4 and returns false.
          switch(tutoirlaEvent)
          {
            case 4: // おうちルーレットで手持ちが少ないとき、ショップをタップさせる
              if(TutorialController.tutorialCount == 0)
              {
                TutorialController.tutorialCount++;
                MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
                return true;
              }
              else
                return false;

            // Events 1 and 24 share one branch that needs count 0, like event 4; only the order of
            // hiding the arrow and incrementing differs.
            case 1: // おうちルーレット前、該当卵が持てないとき
            case 24: // 手持ちが少ないとき
              if(TutorialController.tutorialCount == 0)
              {
                MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
                TutorialController.tutorialCount++;
                return true;
              }
              else
                return false;

            case 8: // 陳列室開かせる
              if(TutorialController.tutorialCount == 3)
              {
                MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
                TutorialController.tutorialCount++;
                return true;
              }
              else
                return false;

            // Any other event blocks the shop.
            default:
              return false;
          }
          break;
      }

      // Reached for any kind other than OPTION, FRIEND and SHOP, which is also blocked during a
      // tutorial.
      return false;
    }
    return true;
  }

  //------------------------------------------------------------
  // メインページ陳列室NEWバッジ数をセット
  //
  static GameObject _shopButtonPrefabTemp = null;
  /// <summary>
  /// Static so the badge can be refreshed without an instance; it does nothing until MakeButton has
  /// stored the shop button in _shopButtonPrefabTemp, and nothing if that object has no
  /// MainSelectButton.
  /// </summary>
  public static void SetShopBadge()
  {
    if(_shopButtonPrefabTemp != null)
    {
      MainSelectButton button = _shopButtonPrefabTemp.GetComponent<MainSelectButton>();

      if(button == null )
        return;

      // The total is recounted from the player data on every call.
      int   count   = GetNewBadgeNumber();
      if(count > 0)
      {
        // 0より大きかったら表示
        button._badge.enabled         = true;
        button._badgeLabel.enabled    = true;
        button._badgeLabel.text       = count.ToString();
      }
      else
      {
        // 0以下だったら非表示
        button._badge.enabled         = false;
        button._badgeLabel.enabled    = false;
      }
    }
  }

  //------------------------------------------------------------
  // NEWチェックのマスターを検索して数をカウント
  //
  private static int GetNewBadgeNumber()
  {
    // プレイヤーの現在のレベルと現在の解放地域IDを取得
    int       playerLv    = CalcPlayerLv.CalcLv( DApiReceiverData.playerData.totalExp );
    int       unlockAId   = DApiReceiverData.playerData.clearAreaId;   // プレイヤーの次に開拓できる地下ID

    // Every category below uses the same gates: an item counts only when playerLv reaches its
    // level and unlockAId reaches its releaseArea.
    int     count   = 0;

    // 恐竜の卵
    foreach (PlayerViewItem pvItem in DApiReceiverData.playerData.playerViewManege.eggs)
    {
      // For each view record, the masters are searched for the matching id, skipping masters not
      // for sale. The record counts as NEW when both gates pass and referCount is below 1, and
      // break makes one record add at most 1.
      foreach (MasterDinosaur masterItem in DApiReceiverData.dinosaurMasters)
      {
        if (masterItem.sellFlag == 0)
        {
          continue;
        }

        if (pvItem.masterId != masterItem.id)
        {
          continue;
        }

        if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && pvItem.referCount < 1)
        {
          // NEW!
          count++;
          break;
        }
      }
    }

    // 恐竜のいる場所
    foreach (PlayerViewItem pvItem in DApiReceiverData.playerData.playerViewManege.habitats)
    {
      // Habitat records use the same matching rule as eggs.
      foreach (MasterHabitat masterItem in DApiReceiverData.masterHabitatLists)
      {
        if (masterItem.sellFlag == 0)
        {
          continue;
        }

        if (pvItem.masterId != masterItem.id)
        {
          continue;
        }

        if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && pvItem.referCount < 1)
        {
          // NEW!
          count++;
          break;
        }
      }
    }

    // 装飾
    foreach (PlayerViewItem pvItem in DApiReceiverData.playerData.playerViewManege.decorations)
    {
      foreach (MasterDecoration masterItem in DApiReceiverData.masterDecorationLists)
      {
        if (masterItem.sellFlag == 0)
        {
          continue;
        }

        // Decorations also need a prefabPath; a master whose prefabPath is empty never counts.
        if (masterItem.prefabPath == string.Empty)
        {
          continue;
        }

        if (pvItem.masterId != masterItem.id)
        {
          continue;
        }

        if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && pvItem.referCount < 1)
        {
          count++;
          break;
        }
      }
    }

    // 地下
    foreach (PlayerViewItem pvItem in DApiReceiverData.playerData.playerViewManege.expansion)
    {
      // Expansion records are matched against masterExpands.expandConditions with the same rule.
      foreach (ExpandCondition masterItem in DApiReceiverData.masterExpands.expandConditions)
      {
        if (masterItem.sellFlag == 0)
        {
          continue;
        }

        if (pvItem.masterId != masterItem.id)
        {
          continue;
        }

        if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && pvItem.referCount < 1)
        {
          // NEW!
          count++;
          break;
        }
      }
    }

    // 特別な地下
    foreach (PlayerViewItem pvItem in DApiReceiverData.playerData.playerViewManege.expansionSpecial)
    {
      // Special expansion records are matched against their own condition list in the same way.
      foreach (ExpandCondition masterItem in DApiReceiverData.masterExpandSpecials.expandConditions)
      {
        if (masterItem.sellFlag == 0)
        {
          continue;
        }
        if (pvItem.masterId != masterItem.id)
        {
          continue;
        }

        if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && pvItem.referCount < 1)
        {
          count++;
          break;
        }
      }
    }

    // 食材
    foreach (MasterFoodHouse masterItem in DApiReceiverData.masterFoodHouseLists)
    {
      if (masterItem.sellFlag == 0)
      {
        continue;
      }

      // From here the facility categories work per master instead of per record. The owned count
      // is read from a fixed slot of the factory array chosen by master id, and the master counts
      // while that slot is below 1. Ids with no slot keep the default 1 and never count. Example:
      // id 3 reads factory[4]; if it is 0 and both gates pass, count goes up by 1.
      int       factoryItemCount  = 1;

      // 同じ施設のリストのIndex値
      if (masterItem.id.Equals(1))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[2];
      }
      else if (masterItem.id.Equals(2))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[3];
      }
      else if (masterItem.id.Equals(3))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[4];
      }
      else if (masterItem.id.Equals(4))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[10];
      }
      else if (masterItem.id.Equals(5))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[13];
      }

      if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && factoryItemCount < 1)
      {
        count++;
        // 一個あったらその次のやつを見に行く
      }
    }

    // コイン箱
    foreach (MasterCoinPot masterItem in DApiReceiverData.masterCoinPotLists)
    {
      if (masterItem.sellFlag == 0)
      {
        continue;
      }

      // Coin pots map two ids to slots in the same way; any other id keeps 1 and never counts.
      int       factoryItemCount  = 1;

      // 同じ施設のリストのIndex値
      if (masterItem.id.Equals(1))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[5];
      }
      else if (masterItem.id.Equals(2))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[6];
      }

      if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && factoryItemCount < 1)
      {
        // NEW!
        count++;
        // 一個あったらその次のやつを見に行く
      }
    }

    // 宝箱
    foreach (MasterJewelMine masterItem in DApiReceiverData.masterJewelMineLists)
    {
      if (masterItem.sellFlag == 0)
      {
        continue;
      }

      int       factoryItemCount  = 1;

      // 同じ施設のリストのIndex値
      if (masterItem.id.Equals(1))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[7];
      }
      else if (masterItem.id.Equals(2))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[8];
      }
      else
      {
        // Unlike the other facility loops, jewel mines with an id other than 1 or 2 are skipped
        // outright.
        continue;
      }

      // Later rules override earlier ones: NEW when nothing is owned, then LV_LOCK if the level is
      // too low, then AREA_LOCK if unlockAId is negative. Example: slot 0, playerLv below level
      // and unlockAId 2 ends as LV_LOCK and is skipped.
      ShopItem.State    state   = ShopItem.State.NORMAL;
      if (factoryItemCount < 1)
      {
        state   = ShopItem.State.NEW;
      }
      if (playerLv < masterItem.level)
      {
        state   = ShopItem.State.LV_LOCK;
      }
      if (unlockAId < 0)
      {
        state   = ShopItem.State.AREA_LOCK;
      }

      // Locked jewel mines are skipped; the others go on to the count check below.
      switch (state)
      {
        case ShopItem.State.LV_LOCK:
        case ShopItem.State.AREA_LOCK:
          continue;
        default:
          break;
      }

      // This check repeats the level gate and adds the releaseArea gate, so getting past the state
      // switch is not enough by itself.
      if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && factoryItemCount < 1)
      {
        // NEW!
        count++;
        // 一個あったらその次のやつを見に行く
      }
    }

    // 育成室
    foreach (MasterBreedingCave masterItem in DApiReceiverData.masterBreedingCaves)
    {
      // 販売フラグ判定
      if (masterItem.sellFlag == 0)
      {
        continue;
      }

      // 同じ施設のリストのIndex値
      int       factoryItemCount  = 1;
      // Breeding caves have a slot only for id 1 (factory[0]).
      if (masterItem.id.Equals(1))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[0];
      }

      if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && factoryItemCount < 1)
      {
        // NEW!
        count++;
        // 一個あったらその次のやつを見に行く
      }
    }

    // 恐竜進化の神殿
    foreach (MasterEvolutionTemple masterItem in DApiReceiverData.masterEvolutionTemples)
    {
      // 販売フラグ判定
      if (masterItem.sellFlag == 0)
      {
        continue;
      }

      // 同じ施設のリストのIndex値
      int       factoryItemCount  = 1;
      // Evolution temples have a slot only for id 1 (factory[9]).
      if (masterItem.id.Equals(1))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[9];
      }

      if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && factoryItemCount < 1)
      {
        // NEW!
        count++;
        // 一個あったらその次のやつを見に行く
      }
    }

    // 魔法の神殿
    foreach (PlayerViewItem pvItem in DApiReceiverData.playerData.playerViewManege.shrines)
    {
      // Magic temples are per-record like eggs, matched against the shrines view list.
      foreach (MasterMagicTemple masterItem in DApiReceiverData.masterMagicTemples)
      {
        // 販売フラグ判定
        if (masterItem.sellFlag == 0)
        {
          continue;
        }

        if (pvItem.masterId != masterItem.id)
        {
          continue;
        }

        if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && pvItem.referCount < 1)
        {
          count++;
          break;
        }
      }
    }

    // 王子の屋敷
    foreach (MasterMelranorMansion masterItem in DApiReceiverData.masterMelranorMansions)
    {
      // 販売フラグ判定
      if (masterItem.sellFlag == 0)
      {
        continue;
      }

      // 同じ施設のリストのIndex値
      int       factoryItemCount  = 1;
      // Mansions have a slot only for id 1 (factory[11]).
      if (masterItem.id.Equals(1))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[11];
      }

      if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && factoryItemCount < 1)
      {
        // NEW!
        count++;
        // 一個あったらその次のやつを見に行く
      }
    }

    // 精霊の力場
    foreach (MasterSeinegeneration masterItem in DApiReceiverData.masterSeinegenerations)
    {
      // 販売フラグ判定
      if (masterItem.sellFlag == 0)
      {
        continue;
      }

      // 同じ施設のリストのIndex値
      int       factoryItemCount  = 1;
      // Only id 1 has a slot here (factory[12]).
      if (masterItem.id.Equals(1))
      {
        factoryItemCount    = DApiReceiverData.playerData.playerViewManege.factory[12];
      }

      if (playerLv >= masterItem.level && unlockAId >= masterItem.releaseArea && factoryItemCount < 1)
      {
        // NEW!
        count++;
        // 一個あったらその次のやつを見に行く
      }
    }

    // The plain sum across all categories with no cap; 0 leaves the badge hidden in SetShopBadge.
    return count;
  }
}
