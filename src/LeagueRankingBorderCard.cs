/*
 * A MonoBehaviour whose Start and Update are empty, so it adds no behaviour to its object.
 */
using UnityEngine;

public class LeagueRankingBorderCard : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
