using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
	public static class BMTool
	{
		/** the state of the game's random generator: a save keeps it, a load goes on from it */
		public static int Seed = 1;

		/** min inclusive, max exclusive */
		public static int Rand(int min, int max)
		{
			Seed = (int)((Seed * 1103515245L + 12345L) & 0x7fffffff);
			return max <= min ? min : min + (Seed >> 8) % (max - min);
		}

		public static void ConvertToNonTransparent(Texture2D tex)
		{
			if (tex == null)
				return;

			Color[] pixels = tex.GetPixels();
			for (int i = 0; i < pixels.Length; i++)
				pixels[i].a = 1f;
			tex.SetPixels(pixels);
			tex.Apply();
		}

		public static float ConvertPixelToWorldLength(Camera cam, float pixels)
		{
			return pixels * cam.orthographicSize * 2f / cam.pixelHeight;
		}

		public static float ConvertMillimeterToWorldLength(Camera cam, float millimeter)
		{
			return ConvertPixelToWorldLength(cam, millimeter / 25.4f * Screen.dpi);
		}

		#region Bound mesh
		/** a band of lineWidth along the outer edge of the cells, set out by border, corners rounded by round */
		public static Mesh CreateBoundMeshFromBlocks(Point[] blocks, float blockScale, float border, float round, float lineWidth, float lineUVScale)
		{
			var cells = new HashSet<Point>(blocks);
			var edges = new Dictionary<Vector2, Vector2>();
			// keyed on the cells' own corners, which are exact, and scaled once a loop is traced
			float h = 0.5f;
			foreach (Point p in cells)
			{
				Vector2 c = new Vector2(p.x, p.y);
				Vector2 lb = new Vector2(c.x - h, c.y - h), rb = new Vector2(c.x + h, c.y - h);
				Vector2 rt = new Vector2(c.x + h, c.y + h), lt = new Vector2(c.x - h, c.y + h);
				// counter-clockwise, the cell on the left of each edge
				if (!cells.Contains(new Point(p.x, p.y - 1))) edges[lb] = rb;
				if (!cells.Contains(new Point(p.x + 1, p.y))) edges[rb] = rt;
				if (!cells.Contains(new Point(p.x, p.y + 1))) edges[rt] = lt;
				if (!cells.Contains(new Point(p.x - 1, p.y))) edges[lt] = lb;
			}

			var loops = new List<List<Vector2>>();
			while (edges.Count > 0)
			{
				var loop = new List<Vector2>();
				Vector2 start = new List<Vector2>(edges.Keys)[0], at = start;
				do
				{
					loop.Add(at * blockScale);
					Vector2 next = edges[at];
					edges.Remove(at);
					at = next;
				} while (edges.ContainsKey(at));
				loops.Add(DropStraightPoints(loop));
			}

			return BuildBand(loops, border, round, lineWidth, lineUVScale);
		}

		public static Mesh CreateBoundMeshFromRect(Rect rc, float lineWidth, float round, float lineUVScale)
		{
			var loop = new List<Vector2>
			{
				new Vector2(rc.x, rc.y), new Vector2(rc.xMax, rc.y), new Vector2(rc.xMax, rc.yMax), new Vector2(rc.x, rc.yMax)
			};
			return BuildBand(new List<List<Vector2>> { loop }, 0f, round, lineWidth, lineUVScale);
		}

		static List<Vector2> DropStraightPoints(List<Vector2> loop)
		{
			var corners = new List<Vector2>();
			for (int i = 0; i < loop.Count; i++)
			{
				Vector3 a = loop[(i + loop.Count - 1) % loop.Count], b = loop[i], c = loop[(i + 1) % loop.Count];
				if ((b - a).normalized != (c - b).normalized)
					corners.Add(loop[i]);
			}
			return corners;
		}

		static Vector3 Outward(Vector3 from, Vector3 to)
		{
			Vector3 d = (to - from).normalized;
			return new Vector3(d.y, -d.x, 0);
		}

		static Mesh BuildBand(List<List<Vector2>> loops, float border, float round, float lineWidth, float lineUVScale)
		{
			var vertices = new List<Vector3>();
			var uv = new List<Vector2>();
			var triangles = new List<int>();

			foreach (List<Vector2> corners in loops)
			{
				int n = corners.Count;
				var path = new List<Vector3>();
				for (int i = 0; i < n; i++)
				{
					Vector3 prev = corners[(i + n - 1) % n], at = corners[i], next = corners[(i + 1) % n];
					Vector3 v = at + (Outward(prev, at) + Outward(at, next)) * border;
					Vector3 dIn = (at - prev).normalized, dOut = (next - at).normalized;
					float r = Mathf.Min(round, Mathf.Min(Vector3.Distance(prev, at), Vector3.Distance(at, next)) * 0.5f);
					Vector3 p0 = v - dIn * r, p2 = v + dOut * r;
					int steps = r > 0 ? 4 : 0;
					for (int s = 0; s <= steps; s++)
					{
						float t = steps > 0 ? (float)s / steps : 0f;
						path.Add(p0 * ((1 - t) * (1 - t)) + v * (2 * (1 - t) * t) + p2 * (t * t));
					}
				}
				path.Add(path[0]);

				int first = vertices.Count;
				float length = 0f;
				for (int i = 0; i < path.Count; i++)
				{
					if (i > 0)
						length += Vector3.Distance(path[i - 1], path[i]);

					Vector3 before = path[i == 0 ? path.Count - 2 : i - 1], after = path[i == path.Count - 1 ? 1 : i + 1];
					Vector3 normal = (Outward(before, path[i]) + Outward(path[i], after)).normalized;
					vertices.Add(path[i]);
					vertices.Add(path[i] + normal * lineWidth);
					uv.Add(new Vector2(length / lineUVScale, 0));
					uv.Add(new Vector2(length / lineUVScale, 1));

					if (i > 0)
					{
						int a = first + (i - 1) * 2;
						triangles.AddRange(new[] { a, a + 1, a + 2, a + 1, a + 3, a + 2 });
					}
				}
			}

			return new Mesh { vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
		}
		#endregion
	}
}
