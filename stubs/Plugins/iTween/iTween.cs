// Stand-in for the iTween animation library: nothing is drawn, so a colour tween does nothing.
using UnityEngine;

public class iTween
{
	public static void ColorTo(GameObject target, Color color, float time) { }
}
