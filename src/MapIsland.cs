/*
 * Shows a localized island info sprite at its pixel size when the master data hold fewer than six
 * expand conditions, and hides it otherwise.
 */
using UnityEngine;
using DinosaurLib;

public class MapIsland : MonoBehaviour {
  [SerializeField]
  private GameObject expand6Island;
  [SerializeField]
  private GameObject expand6fog;

  [SerializeField]
  private UISprite isLandInfo;

	// Use this for initialization
	void Awake () {
      int len = DApiReceiverData.masterExpands.expandConditions.Length;
      if (len < 6) {
          string path = Util.SetImageLanguage("Map_SiteforANewIsland");
          isLandInfo.spriteName = path;
          isLandInfo.MakePixelPerfect();
      } else {
          isLandInfo.gameObject.SetActive(false);
      }
	}
	
	// Update is called once per frame
	void Update () {

	}
}
