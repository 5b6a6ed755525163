/*
 * Converts between world positions on a map rotated 45 degrees and integer grid cells; Calc3DPos
 * undoes the shift, x flip and rotation of Calc2DPos but does not round. The buttons print results
 * for the inspector values.
 */
using UnityEngine;

public class ObjectPositionMaker : MonoBehaviour {
	
	public Vector3 objectPos;
	public Vector3 mapScale;
	public float objectScale;

	void OnGUI()
	{
		if(GUI.Button(new Rect(0, 0, 120, 20), "calc2DPos"))
		{
			print(ObjectPositionMaker.Calc2DPos(objectPos,objectScale,mapScale));
		}
		
		if(GUI.Button(new Rect(0, 20, 120, 20), "Calc3DPos"))
		{
			print(ObjectPositionMaker.Calc3DPos((int)objectPos.x, (int)objectPos.z,objectScale,mapScale));
		}
	}
	
	public static Vector3 Calc2DPos(Vector3 pos, float objectScale, Vector3 mapScale)
	{
		pos				= Quaternion.AngleAxis(45, Vector3.down) * pos;
		// After rotation, an x of -2 on a 10-wide map with an object of size 2 gives round(2 + 5 -
		// 1) = 6.
		pos.x			= Mathf.Round(-pos.x + mapScale.x/2f - objectScale / 2f);
		pos.z			= Mathf.Round(pos.z + mapScale.z/2f - objectScale / 2f);
		
		return	pos;
	}
	
	public static Vector3 Calc3DPos(int x, int z, float scale, Vector3 mapScale)
	{
		Vector3		pos2D   = new Vector3 (x, 0, z);
		
		// Reverse of that example: cell 6 gives 6 - 5 + 1 = 2, negated to -2 before rotating back.
		pos2D.x				= pos2D.x - mapScale.x/2 + scale/2;
		pos2D.z				= pos2D.z - mapScale.z/2 + scale/2;
		pos2D.x				= -pos2D.x;
		
		pos2D				= Quaternion.AngleAxis(-45, Vector3.down) * pos2D;
		
		return	pos2D;
	}
}
