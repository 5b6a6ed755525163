// Stand-in for NGUI's layout components and helpers: UIGrid and UITable place their active
// children (cells of a fixed size, or cells fitted to each child's widgets), UIWrapContent lays
// out its children as list rows and asks the game to fill each one.
using System.Collections.Generic;
using UnityEngine;

/// NGUI's base of its layout components: a Reposition asked for with repositionNow runs on the
/// next frame, and one runs at Start.
public abstract class UIWidgetContainer : MonoBehaviour
{
	public bool hideInactive = true;

	bool mReposition;

	public bool repositionNow
	{
		get { return mReposition; }
		set { mReposition = value; }
	}

	void Start() { Reposition(); }

	void Update()
	{
		if (!mReposition) return;
		mReposition = false;
		Reposition();
	}

	public abstract void Reposition();

	/// The children that take a cell (the active ones, unless hideInactive is off), by name when
	/// byName.
	protected List<Transform> Children(bool byName)
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (byName) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public bool sorted;

	/// The children that take a cell, in order (by name when sorted).
	public List<Transform> GetChildList() { return Children(sorted); }

	/// Puts each child in its cell, line by line (maxPerLine cells a line, 0 for one line), then
	/// moves all so that the pivot of the whole block sits at the grid's origin.
	public override void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		var cells = new Vector2[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			cells[i] = new Vector2(x, y);
			maxX = Mathf.Max(maxX, (int)cells[i].x);
			maxY = Mathf.Max(maxY, (int)cells[i].y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		Vector2 po = UIWidget.PivotOffset(pivot);
		float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
		float fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
		for (int i = 0; i < list.Count; i++)
		{
			float z = list[i].localPosition.z;
			list[i].localPosition = new Vector3(cells[i].x * cellWidth - fx, -cells[i].y * cellHeight - fy, z);
		}
	}
}

public class UITable : UIWidgetContainer
{
	public enum Direction { Down }
	public enum Sorting { None, Alphabetic }

	/// Cells a row; 0 puts every child in one row.
	public int columns;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public Vector2 padding = Vector2.zero;

	/// Puts the children in rows and columns, each column as wide and each row as tall as its
	/// largest child (measured by its widgets), with padding around every child.
	public override void Reposition()
	{
		List<Transform> list = Children(sorting == Sorting.Alphabetic);

		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		var bounds = new Bounds[list.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[(list.Count + cols - 1) / cols];
		for (int i = 0; i < list.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}

		float rowTop = 0f;
		for (int row = 0; row < rowHeight.Length; row++)
		{
			float left = 0f;
			for (int col = 0; col < cols && row * cols + col < list.Count; col++)
			{
				int i = row * cols + col;
				Bounds b = bounds[i];
				float px = left + padding.x - b.min.x;
				float py = -(rowTop + padding.y) - b.max.y;
				list[i].localPosition = new Vector3(px, py, list[i].localPosition.z);
				left += colWidth[col] + padding.x * 2f;
			}
			rowTop += rowHeight[row] + padding.y * 2f;
		}
	}
}

/// Lays its children out as rows, itemSize apart downwards (row n at realIndex -n), and asks the
/// game to fill each row that lies within minIndex..maxIndex (all, when the two are equal).
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	void Start() { WrapContent(); }

	bool InRange(int realIndex) { return minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex); }

	void WrapContent()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			t.localPosition = new Vector3(0f, -i * itemSize, t.localPosition.z);
			if (InRange(-i) && onInitializeItem != null) onInitializeItem(t.gameObject, i, -i);
		}
	}

	/// This game's addition to NGUI: hides the rows that have no item (outside minIndex..maxIndex).
	public void DisableUnuseChild()
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(InRange(-i));
	}
}

public static class NGUIMath
{
	/// The box around every widget at or under root, in root's space (empty when there is none).
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		bool any = false;
		var bounds = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			Vector2 po = UIWidget.PivotOffset(w.pivot);
			Vector3 a = root.InverseTransformPoint(w.transform.TransformPoint(new Vector3(-po.x * w.width, -po.y * w.height)));
			Vector3 b = root.InverseTransformPoint(w.transform.TransformPoint(new Vector3((1f - po.x) * w.width, (1f - po.y) * w.height)));
			if (!any) bounds = new Bounds(a, Vector3.zero);
			any = true;
			bounds.Encapsulate(a);
			bounds.Encapsulate(b);
		}
		return bounds;
	}
}

public static class NGUITools
{
	/// A copy of prefab as a new child of parent, at its origin.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	/// Detaches every child at once (so a Reposition no longer sees it) and destroys it.
	public static void DestroyChildren(Transform t)
	{
		while (t.childCount > 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}
}
