// Stand-in for NGUI's panel: nothing is drawn, so draw calls, shaders and render queues are only
// kept. The clip region is kept too, and IsVisible tests a widget against it.
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue { Automatic, StartAt, Explicit }

	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	public int depth;
	public int sortingOrder;
	public bool widgetsAreStatic;
	/// Centre x, y and size z, w of the clipped area; no clipping while the size is zero.
	public Vector4 baseClipRegion;

	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// NGUI 2's name of the clip region.
	public Vector4 clipRange
	{
		get { return baseClipRegion; }
		set { baseClipRegion = value; }
	}

	public Vector4 finalClipRegion
	{
		get { return IsClipped ? baseClipRegion : new Vector4(0f, 0f, Screen.width, Screen.height); }
	}

	public float width { get { return finalClipRegion.z; } }
	public float height { get { return finalClipRegion.w; } }

	bool IsClipped { get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f; } }

	/// Whether any of the widget lies inside the clip region (always, when nothing is clipped).
	public bool IsVisible(UIWidget w)
	{
		if (!IsClipped) return true;
		Vector2 po = UIWidget.PivotOffset(w.pivot);
		Vector3 min = transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(-po.x * w.width, -po.y * w.height)));
		Vector3 max = transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3((1f - po.x) * w.width, (1f - po.y) * w.height)));
		Vector4 r = baseClipRegion;
		return Mathf.Max(min.x, max.x) >= r.x - r.z / 2f && Mathf.Min(min.x, max.x) <= r.x + r.z / 2f
			&& Mathf.Max(min.y, max.y) >= r.y - r.w / 2f && Mathf.Min(min.y, max.y) <= r.y + r.w / 2f;
	}

	public void SetShader(Shader shader) { }
	public void RebuildAllDrawCalls() { }
	public void SetDirty() { }
}
