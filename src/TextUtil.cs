/*
 * Fills an NGUI `UITable` as a single downward column, destroying its existing children first.
 * Rows are named with a 3-digit, 1-based index so that alphabetic sorting keeps the input order.
 * Rows come from a `TextAsset` split on a delimiter, from a string array, or from existing objects
 * that are reparented.
 */
using UnityEngine;

public class TextUtil {
	public static void LoadTextToUITable(UITable target, GameObject labelPrefab, TextAsset text, char delimiter)
	{
		// Table内のインスタンスの破棄
		NGUITools.DestroyChildren(target.transform);

		// Each delimiter starts a new row, so two delimiters in a row produce an empty label.
		string[] lines = text.ToString().Split(delimiter);
		target.sorting = UITable.Sorting.Alphabetic;
		target.columns = 1;
		target.direction = UITable.Direction.Down;
		for (int i = 0; i < lines.Length; ++i)
		{
			GameObject label = Object.Instantiate(labelPrefab) as GameObject;
			// Passing false keeps the prefab's local transform values instead of its world
			// position.
			label.transform.SetParent(target.gameObject.transform, false);
			// Names run 001, 002 and so on. Beyond 999 the order breaks, because "1000" sorts
			// before "101".
			label.name = string.Format("{0:D3}", i + 1);
			label.GetComponent<UILabel>().text = lines[i];
			// The table is repositioned after each row is added.
			target.Reposition();
		}
	}

	public static void LoadTextToUITable(UITable target, GameObject labelPrefab, string[] splittedText)
	{
		// Table内のインスタンスの破棄
		NGUITools.DestroyChildren(target.transform);

		target.sorting = UITable.Sorting.Alphabetic;
		target.columns = 1;
		target.direction = UITable.Direction.Down;
		for (int i = 0; i < splittedText.Length; ++i)
		{
			GameObject label = Object.Instantiate(labelPrefab) as GameObject;
			label.transform.SetParent(target.gameObject.transform, false);
			label.name = string.Format("{0:D3}", i + 1);
			label.GetComponent<UILabel>().text = splittedText[i];
			target.Reposition();
		}
	}

	public static void AddLabelObjectToUITable(UITable target, GameObject[] labelObjs)
	{
		// Table内のインスタンスの破棄
		NGUITools.DestroyChildren(target.transform);

		target.sorting = UITable.Sorting.Alphabetic;
		target.columns = 1;
		target.direction = UITable.Direction.Down;
		for (int i = 0; i < labelObjs.Length; ++i)
		{
			labelObjs[i].transform.SetParent(target.gameObject.transform, false);
			// The index is prepended to the existing name, so "Label" becomes "001Label".
			labelObjs[i].name = string.Format("{0:D3}", i + 1) + labelObjs[i].name;
			target.Reposition();
		}
	}
}
