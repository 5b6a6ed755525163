/*
 * An on-screen tool that converts a semicolon-separated text file of grid placements into
 * JSON-style object records. Each line is read as x;z;masterId, the id is mapped to a size through
 * SizeIDDictionary, and ObjectPositionMaker.Calc3DPos turns the grid cell into a world x and z
 * using the stage size set in Start. The records are joined with commas and written to filePath
 * plus "_result.txt", without enclosing brackets. A second button prints the world position for
 * the inspector values instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DebugDataMaker2 : MonoBehaviour {
	public Vector3 vecStageSize;
	public Vector3 vecObjPosition;
	/// <summary>
	/// This value is written into each record's expandVer field.
	/// </summary>
	public int expandVer = 7;
	public float fObjScale;
	public string filePath;
	/// <summary>
	/// Maps a master id to the size argument for Calc3DPos; only ids 1 to 38 are present, so any
	/// other id in the input throws KeyNotFoundException.
	/// </summary>
	private Dictionary<int, int> SizeIDDictionary = new Dictionary<int, int>
	{
		{
			1,
			1
		},
		{
			2,
			2
		},
		{
			3,
			1
		},
		{
			4,
			3
		},
		{
			5,
			2
		},
		{
			6,
			3
		},
		{
			7,
			4
		},
		{
			8,
			5
		},
		{
			9,
			6
		},
		{
			10,
			2
		},
		{
			11,
			4
		},
		{
			12,
			1
		},
		{
			13,
			2
		},
		{
			14,
			1
		},
		{
			15,
			3
		},
		{
			16,
			2
		},
		{
			17,
			3
		},
		{
			18,
			4
		},
		{
			19,
			5
		},
		{
			20,
			6
		},
		{
			21,
			1
		},
		{
			22,
			2
		},
		{
			23,
			1
		},
		{
			24,
			3
		},
		{
			25,
			2
		},
		{
			26,
			3
		},
		{
			27,
			3
		},
		{
			28,
			4
		},
		{
			29,
			4
		},
		{
			30,
			1
		},
		{
			31,
			2
		},
		{
			32,
			1
		},
		{
			33,
			3
		},
		{
			34,
			2
		},
		{
			35,
			3
		},
		{
			36,
			3
		},
		{
			37,
			4
		},
		{
			38,
			4
		}
	};

	private void Start()
	{
		// Overwrites any inspector value, so once Start has run the stage size is always 97 by
		// 110.
		vecStageSize = new Vector3(97f, 0f, 110f);
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(0f, 0f, 150f, 20f), "Generate 3D-Positions"))
		{
			GenerateJson(filePath);
		}
		if (GUI.Button(new Rect(0f, 20f, 150f, 20f), "Calc3DPosition"))
		{
			// The inspector values are truncated to int, and fObjScale is passed directly as the
			// size rather than through the dictionary.
			Vector3 position = ObjectPositionMaker.Calc3DPos((int)vecObjPosition.x - 1, (int)vecObjPosition.z - 1, (int)fObjScale, vecStageSize);
			print("x: " + position.x + "    z: " + position.z);
		}
	}

	private float[] GeneratePosition(float posx, float posz, int size)
	{
		// One is subtracted from each coordinate before the call, so input cell 1 is passed as 0;
		// the y of the result is discarded.
		Vector3 position = ObjectPositionMaker.Calc3DPos((int)posx - 1, (int)posz - 1, size, vecStageSize);
		return new float[2]
		{
			position.x,
			position.z
		};
	}

	private void GenerateJson(string filePath)
	{
		List<string> jsonObjects = new List<string>();
		string[] lines = File.ReadAllLines(filePath);
		for (int i = 0; i < lines.Length; i++)
		{
			// Empty fields are dropped, so a blank line gives all zeros, and id 0 then fails the
			// size lookup. More than three fields overflow values. A non-integer field makes
			// int.Parse throw.
			string[] fields = lines[i].Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			float[] values = new float[3];
			for (int j = 0; j < fields.Length; j++)
			{
				values[j] = int.Parse(fields[j]);
			}
			float[] position = GeneratePosition(values[0], values[1], SizeIDDictionary[(int)values[2]]);
			// Record numbers start at 1 and follow line order, blank lines included.
			jsonObjects.Add(GenerateJsonString(i + 1, (int)values[2], position[0], position[1]));
		}
		string contents = string.Join("," + Environment.NewLine, jsonObjects.ToArray());
		// Any earlier result file is overwritten.
		File.WriteAllText(filePath + "_result.txt", contents);
	}

	private string GenerateJsonString(int no, int id, float x, float z)
	{
		// Doubled braces are literal braces in string.Format; every field except no, masterId,
		// posX, posZ and expandVer is fixed.
		return string.Format("{{\"no\":{0},\"masterId\":{1},\"posX\":{2},\"posZ\":{3},\"status\":1,\"buildBeginDateTime\":\"01/01/2000 00:00:00\",\"canceling\":1,\"cancelingBeginDateTime\":\"01/01/2000 00:00:00\",\"expandVer\":{4}}}", no, id, x, z, expandVer);
	}
}
