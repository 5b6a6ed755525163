/*
 * Editor helper: reads the text file at filename and writes filename plus " maskdata.txt", turning
 * each line into a quoted C# string fragment with one digit per cell.
 */
using UnityEngine;
using System.IO;

public class MapDataMaker : MonoBehaviour {
	
	public string filename = "";

	void OnGUI()
	{
		if (GUI.Button(new Rect(0,0,120,20),"OutputTextData"))
		{
			OutputTextData();
		}
	}
	
	void OutputTextData()
	{
		StreamReader read_stream = new System.IO.StreamReader( filename );
		var text = "";
		string lineStr;
		while ((lineStr = read_stream.ReadLine()) != null)
		{
			text += '"';
			
			int lineStr_index = -1;
			// A comma emits 1 and consumes one character; a 1 emits 0 and consumes two, the digit
			// and its comma. ",1,," becomes "101".
			while (lineStr_index < lineStr.Length-1)
			{
				// 建物情報
				if (lineStr[lineStr_index+1] == ',')
				{
					text += '1';
					lineStr_index += 1;
				}
				// 移動情報
				else if (lineStr[lineStr_index+1] == '1')
				{
					text += '0';
					lineStr_index += 2;
				}
			}
			text += "\\n\" + \n";
		}
		
		File.WriteAllText(filename+" maskdata.txt", text);
	}
}
