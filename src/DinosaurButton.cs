/*
 * Shows one dinosaur as a selection button and turns a click into the action that fits its state.
 * Init copies the widget references from a template button and fills in the name and badge.
 * OnClick sends the dinosaur to the lab, the evolution temple or the habitat dialog depending on
 * its status, then plays the dinosaur's sound.
 */
using UnityEngine;
using DinosaurLib;

public class DinosaurButton : MainSelectButton {

  public Dinosaur _dinosaur;
  readonly Vector3 BATCH_IMAGE_POSITION = new Vector3(70, 21, 0);
  readonly Vector3 BATCH_TEXT_POSITION = new Vector3(93, 0, 0);

  void OnClick() {
    if(ActionManager.action)
      return;
    if( _dinosaur.cData.status == 2) {
      Lab lab = GameObjectList.lab.GetComponentInChildren<Lab>();
      lab.MSelectObject(true);
		} else if(_dinosaur.cData.status == 4) {
			EvolutionTemple evolutionTemple = GameObjectList.evolutionTemple.GetComponentInChildren<EvolutionTemple>();
			evolutionTemple.MSelectObject(true);
			evolutionTemple.MSetStatus(ObjectCollider.State.STATE_SELECTED);
    } else {
      // _root is resolved lazily as the button's grandparent when Init left it unset.
      if ( !_root ) {
        _root = transform.parent.parent.gameObject;
      }
      _root.GetComponent<HabitatSelection>().MakeDinosaurDialog(this);
    }
    // The volume is 1 when the sound-effect option is on and 0 otherwise, so the clip still plays
    // but is silent.
    GameObject.Find("SEObject").GetComponent<AudioSource>().PlayOneShot(Resources.Load("Music/dinosaur" + _dinosaur.cMaster.sound) as AudioClip, Option.GetOption(Option.OPTION_TYPE.SE_ENABLED)? 1 : 0);
  }

  public void Init(Dinosaur selection,MainSelectButton baseButton) {
		_underLabel = baseButton._underLabel;
		_badge = baseButton._badge;
		_badgeLabel = baseButton._badgeLabel;
		_icon = baseButton._icon;
		_upLabel = baseButton._upLabel;
    _root = baseButton._root;
    _dinosaur = selection;
    SettingDinosaurName(_dinosaur.cData.dinosaur_name.ToUpper());
    SetDinosaurStatus();
    AdjustmentLabel();
  }

  void SetDinosaurStatus() {
    // Status 1 shows the level, worked out from experience, in the badge label. Statuses 2 and 4
    // only swap the badge sprite. Any other status leaves the badge as it is.
    switch(_dinosaur.cData.status) {
      case 1:
          _badge.enabled = true;
          _badgeLabel.enabled = true;
          _badgeLabel.text = "" + Dinosaur.CalcDinosaurLv(_dinosaur.cData.exp);
        break;
      case 2:
          _badge.enabled = true;
          _badge.spriteName = "Icon_SIm_Main_BadgeBreed";
        break;
      case 4:
          _badge.enabled = true;
          _badge.spriteName = "Icon_SIm_Main_BadgeEvoolution";
        break;
      default:
        break;
    }
  }

  public void SettingDinosaurName(string setName) {
    _underLabel.text = setName.ToUpper();
  }

  public void UpgradeIcon(int lv) {
    // Only level 4 swaps the icon to the Sim2nd image, but every level updates the badge number.
    if(lv == 4) {
      _icon.spriteName = Dinosaur.DinosaurIconName(_dinosaur.cMaster.id, Dinosaur.DinoStatus.Sim2nd);
      _icon.MakePixelPerfect();
    }
    _badgeLabel.text = "" + lv;
  }
}
