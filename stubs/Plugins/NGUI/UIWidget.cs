// Stand-in for NGUI (Tasharen's Next-Gen UI): the rect and widget classes. Nothing is drawn; a
// widget keeps what is set on it (text, sprite name, colour, size, depth, anchors).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// The nearest rect above this one in the hierarchy.
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null) return rect;
			}
			return null;
		}
	}

	public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor = new AnchorPoint(left) { target = t, absolute = leftOffset };
		bottomAnchor = new AnchorPoint(bottom) { target = t, absolute = bottomOffset };
		rightAnchor = new AnchorPoint(right) { target = t, absolute = rightOffset };
		topAnchor = new AnchorPoint(top) { target = t, absolute = topOffset };
	}

	// Anchors place nothing: there is no screen to fit.
	public void ResetAnchors() { }
	public void UpdateAnchors() { }
	public void ResetAndUpdateAnchors() { }
	public void Update() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize { get { return new Vector2(width, height); } }

	/// The widget's pixel size fits its art; there is no art to fit.
	public virtual void MakePixelPerfect() { }

	/// Where the pivot lies in the widget: 0 to 1 from the left and from the bottom.
	public static Vector2 PivotOffset(Pivot pivot)
	{
		int i = (int)pivot;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }
	public enum Overflow { ShrinkContent }

	public string text = "";
	public int fontSize = 16;
	public UIFont font;
	public Object ambigiousFont;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public Overflow overflowMethod = Overflow.ShrinkContent;

	/// The printed size, as NGUI 2 gave it (the label's size: no font measures the text).
	public Vector2 relativeSize { get { return localSize; } }
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public UIAtlas atlas;

	public UISpriteData GetAtlasSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }
}

/// NGUI 2's sliced sprite.
public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget { }

public class UIFont : MonoBehaviour { }

public class UISpriteData
{
	public int width;
	public int height;
	public int paddingTop;
	public int paddingBottom;
}

/// An atlas's art is not here: each sprite asked for is a blank one.
public class UIAtlas : MonoBehaviour
{
	readonly Dictionary<string, UISpriteData> sprites = new Dictionary<string, UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		UISpriteData sprite;
		if (!sprites.TryGetValue(name, out sprite)) sprites[name] = sprite = new UISpriteData();
		return sprite;
	}
}
