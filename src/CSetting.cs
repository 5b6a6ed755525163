/*
 * Static stage and cell sizes, dragon move speed, and an alpha constant read by other code.
 */
using UnityEngine;

public class CSetting : MonoBehaviour {
	public static int	iStageWidth			= 10;	// ステージの幅
	public static int	iStageHeight		= 10;
	public static int	iMassWidth			= 1;	// １マスの幅
	public static int	iMassHeight			= 1;
	
	public static float fDragonMoveSpeed	= 1f;
	
	public const float ALPHA_20				= 0.19607843f;
}
