/*
 * Debug helper: a fixed on-screen button logs what TipsGUI.UpperVersion returns for the two
 * inspector strings.
 */
using UnityEngine;
public class RewardTest : MonoBehaviour {
    public string a;
    public string b;

    void OnGUI() {
        if(GUI.Button(new Rect( 100 , 100 , 300 , 200 ) ,"SetExploreReward")) {
            VersionTest();
        }
    }
    void VersionTest() {
        DebugPlayMode.Log(TipsGUI.UpperVersion(a, b));
    }

}
