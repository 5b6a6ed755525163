// Stand-in of the Unity engine: cameras, renderers, materials, textures and the immediate-mode
// GUI. Nothing is drawn: members hold what is set on them. Camera maps screen and world points
// as an orthographic camera with no rotation does.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// The enabled camera tagged MainCamera; when the scene holds none, one is made.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
				}
				GameObject go = new GameObject("Main Camera");
				go.tag = "MainCamera";
				return go.AddComponent<Camera>();
			}
		}

		/// World units per screen pixel: the view is 2 * orthographicSize high.
		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(eye.x + (position.x - Screen.width / 2f) * k, eye.y + (position.y - Screen.height / 2f) * k, eye.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float k = UnitsPerPixel;
			return new Vector3((position.x - eye.x) / k + Screen.width / 2f, (position.y - eye.y) / k + Screen.height / 2f, position.z - eye.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = ScreenToWorldPoint(position);
			return new Ray(new Vector3(p.x, p.y, transform.position.z), Vector3.forward);
		}
	}

	public class Shader : Object { }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// The blank placeholder Resources hands out for missing art.
		internal Texture2D() : this(1, 1) { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Shader shader;
		public int renderQueue = 3000;
		public Texture mainTexture;

		internal Material() { }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	public enum SpriteMeshType { FullRect }

	/// A renderer holds one material of its own until others are set; nothing is drawn.
	public class Renderer : Component
	{
		Material[] m_Materials;
		public bool enabled = true;

		Material[] Held { get { return m_Materials ?? (m_Materials = new[] { new Material() }); } }

		public Material material { get { return Held[0]; } set { m_Materials = new[] { value }; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return (Material[])Held.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TextMesh : Component { }

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}

	/// OnGUI draws nothing and no button is ever pressed.
	public static class GUI
	{
		public static Color color = Color.white;
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
	}

	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
	}
}
