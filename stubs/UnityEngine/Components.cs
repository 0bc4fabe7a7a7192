// Stand-in for the Unity engine (UnityEngine): the built-in components the scripts name. Nothing is drawn:
// a Renderer only knows the size it covers, which is what the scripts measure.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 18.4f;
		public float depth;
		public int pixelWidth = 720, pixelHeight = 1280;

		public static Camera main
		{
			get
			{
				Camera best = null;
				foreach (Camera c in Engine.FindObjectsOfType<Camera>())
				{
					if (best == null || c.depth < best.depth) best = c;
				}
				return best;
			}
		}

		float WorldPerPixel { get { return orthographicSize * 2f / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth * 0.5f) * WorldPerPixel, c.y + (p.y - pixelHeight * 0.5f) * WorldPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / WorldPerPixel + pixelWidth * 0.5f, (p.y - c.y) / WorldPerPixel + pixelHeight * 0.5f, p.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z)); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); } }
	}

	public class Material
	{
		public readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/** the size of what it draws, in local units */
		public Vector3 size = Vector3.one;
		public Material sharedMaterial = new Material();

		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, size)); } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Texture2D : Object
	{
		public readonly int width, height;
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		public void Apply() { }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public TextAnchor anchor = TextAnchor.MiddleCenter;
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public enum TouchScreenKeyboardType { Default }

	/** The device keyboard: what the host types arrives in text. */
	public class TouchScreenKeyboard
	{
		public static bool hideInput;
		public static TouchScreenKeyboard current;
		public string text;
		public bool active;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string placeholder)
		{
			current = new TouchScreenKeyboard { text = text, active = true };
			return current;
		}
	}
}
