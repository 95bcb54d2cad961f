// Stand-in for the game engine's cameras, layers, screen, text components and immediate-mode GUI.
// Nothing is drawn: these hold the values the game sets and reads back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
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
			{ "GUI", 8 }, { "GUIPopup", 9 },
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
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public static Texture2D whiteTexture { get { return new Texture2D { name = "white" }; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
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

	[AttributeUsage(AttributeTargets.Field)]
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
