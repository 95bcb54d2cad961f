// Stand-in for the game engine's cameras, layers, screen, text components, textures, materials, renderers, shaders
// and immediate-mode GUI. Nothing is drawn: these hold the values the game sets and reads back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	[Serializable]
	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color gray { get { return grey; } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public const float Deg2Rad = PI / 180f;
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public const float Rad2Deg = 180f / PI;
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		/// <summary>The shortest turn from current to target, in degrees (-180 to 180).</summary>
		public static float DeltaAngle(float current, float target)
		{
			float d = (target - current) % 360f;
			if (d > 180f) d -= 360f;
			if (d <= -180f) d += 360f;
			return d;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	/// <summary>The project's layer table: the engine's built-in layers and the game's GUI layers.</summary>
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "GUI", 8 }, { "GUIPopup", 9 }, { "Touch", 10 },
		};
		public int value;
		public static int NameToLayer(string layerName) { int layer; return s_Layers.TryGetValue(layerName, out layer) ? layer : -1; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float depth;
		public Color backgroundColor;
		public int cullingMask = -1;
		public float orthographicSize = 5f;
		public bool orthographic;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public bool useOcclusionCulling = true;
		public float fieldOfView = 60f;

		/// <summary>The first enabled camera whose object is tagged "MainCamera".</summary>
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); } }

		/// <summary>Pixels from the bottom-left of the screen; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : v.z * HalfFovTan;
			float halfWidth = halfHeight * Aspect;
			return new Vector3((v.x / halfWidth + 1f) * 0.5f * Screen.width, (v.y / halfHeight + 1f) * 0.5f * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = orthographic ? orthographicSize : position.z * HalfFovTan;
			float halfWidth = halfHeight * Aspect;
			Vector3 v = new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * v;
		}

		public float aspect { get { return Aspect; } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }
		float HalfFovTan { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class TextMesh : Component
	{
		public string text;
		public Font font;
	}

	/// <summary>A font: its material holds the glyph texture (a blank placeholder).</summary>
	public class Font : Object
	{
		public Material material;
	}

	public class Texture : Object { }

	/// <summary>The engine's texture formats (with its values) that the game names.</summary>
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
		EAC_R = 41, EAC_R_SIGNED = 42, EAC_RG = 43, EAC_RG_SIGNED = 44, ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47,
		ASTC_RGB_4x4 = 48, ASTC_RGB_5x5 = 49, ASTC_RGB_6x6 = 50, ASTC_RGB_8x8 = 51, ASTC_RGB_10x10 = 52, ASTC_RGB_12x12 = 53,
		ASTC_RGBA_4x4 = 54, ASTC_RGBA_5x5 = 55, ASTC_RGBA_6x6 = 56, ASTC_RGBA_8x8 = 57, ASTC_RGBA_10x10 = 58, ASTC_RGBA_12x12 = 59,
	}

	/// <summary>Holds its size and format, no pixels; the parameterless form is the blank placeholder of missing art.</summary>
	public class Texture2D : Texture
	{
		int m_Width, m_Height;
		TextureFormat m_Format = TextureFormat.ARGB32;

		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_Width = width; m_Height = height; m_Format = format; }

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public TextureFormat format { get { return m_Format; } }
		/// <summary>
		/// Each read builds a new 4x4 texture, so two reads give different objects, unlike Unity,
		/// which hands back one shared white texture.
		/// </summary>
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4, TextureFormat.ARGB32, false) { name = "white" }; } }

		/// <summary>
		/// Takes the size from a PNG (IHDR) or JPG (start-of-frame) header: PNG gives ARGB32, JPG RGB24.
		/// Other data gives the engine's 8x8 question-mark image and false.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data.Length >= 24 && data.Take(8).SequenceEqual(png) && Encoding.ASCII.GetString(data, 12, 4) == "IHDR")
				return Load(BigEndian(data, 16, 4), BigEndian(data, 20, 4), TextureFormat.ARGB32);
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
				for (int i = 2; i + 9 <= data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
				{
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
						return Load(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2), TextureFormat.RGB24);
				}
			Load(8, 8, TextureFormat.ARGB32);
			return false;
		}

		bool Load(int width, int height, TextureFormat format) { m_Width = width; m_Height = height; m_Format = format; return true; }

		static int BigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
			return value;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>Nothing is drawn, so every shader is found: one placeholder per name.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader)) s_Shaders[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	/// <summary>Holds its shader and its textures by property name.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Material(Shader shader) { this.shader = shader; }
		/// <summary>A material from shader source: named after it, on the default shader.</summary>
		public Material(string contents) { shader = Shader.Find("Default"); name = contents; }
		/// <summary>A copy of another material: its shader and textures.</summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			// Only the shader, name and textures carry over; colours, offsets and scale start
			// empty, so the copy's color reads white again. Unity's copy takes every property of
			// the source.
			foreach (var pair in source.m_Textures) m_Textures[pair.Key] = pair.Value;
		}

		public Shader shader { get; set; }
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		/// <summary>
		/// When unset this stays at zero, unlike Unity, where a material's main texture scale
		/// starts at one on both axes.
		/// </summary>
		public Vector2 mainTextureScale { get; set; }
		public Texture mainTexture
		{
			get { Texture tex; return m_Textures.TryGetValue("_MainTex", out tex) ? tex : null; }
			set { m_Textures["_MainTex"] = value; }
		}
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; m_Colors.TryGetValue(propertyName, out c); return c; }
		/// <summary>The main colour ("_Color"), white until set.</summary>
		public Color color { get { Color c; return m_Colors.TryGetValue("_Color", out c) ? c : Color.white; } set { m_Colors["_Color"] = value; } }
	}

	/// <summary>Draws nothing: holds its material (a blank one until set).</summary>
	public class Renderer : Component
	{
		Material m_Material;
		bool m_OwnCopy;
		/// <summary>
		/// With no material set, the first read makes and keeps a blank material named "Default",
		/// unlike Unity, which gives null.
		/// </summary>
		public Material sharedMaterial { get { return m_Material ?? (m_Material = new Material(Shader.Find("Default")) { name = "Default" }); } set { m_Material = value; m_OwnCopy = false; } }
		/// <summary>The renderer's own material: a copy of the shared one, made on first read.</summary>
		public Material material
		{
			get
			{
				if (!m_OwnCopy) { m_Material = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; m_OwnCopy = true; }
				return m_Material;
			}
			set { m_Material = value; m_OwnCopy = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 whatever the window, unlike Unity, which reports the real screen or
		/// window size; Camera's aspect and its point conversions are built on these two values.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public class GUIContent
	{
		public static GUIContent none { get { return new GUIContent(); } }
	}

	public class GUIStyleState { public Texture2D background; }
	public class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }
	public class GUISkin { public GUIStyle box = new GUIStyle(); }

	/// <summary>Immediate-mode GUI: nothing is drawn.</summary>
	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static Color contentColor { get; set; }
		public static void Box(Rect position, GUIContent content) { }
		public static void Label(Rect position, string text) { }
	}

	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine
{
	/// <summary>Art is a blank placeholder: a sprite has a name and a blank texture.</summary>
	public class Sprite : Object
	{
		/// <summary>
		/// Each read builds a new blank texture with zero width and height, unlike Unity, which
		/// gives the sprite's real texture.
		/// </summary>
		public Texture2D texture { get { return new Texture2D { name = name }; } }
	}
}

namespace UnityEngine
{
	public class ScriptableObject : Object { }

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}
}
