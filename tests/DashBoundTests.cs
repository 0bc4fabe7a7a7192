using System.Linq;
using UnityEngine;
using Xunit;

public class DashBoundTests
{
	[Fact]
	public void TheOutlineOfAnLOfSixScaledBlocksLiesAroundThemAndItsDashesScroll()
	{
		Start.Fresh();
		var go = new GameObject("DashBound");
		go.SetActive(false);
		go.AddComponent<MeshFilter>();
		go.AddComponent<Renderer>();
		DashBound bound = go.AddComponent<DashBound>();
		bound.border = 10;
		bound.blockScale = 0.9f;
		float s = bound.blockScale;
		bound.points = new[] { new Point(0, 0), new Point(1, 0), new Point(2, 0), new Point(3, 0), new Point(0, 1), new Point(0, 2) };
		go.SetActive(true);

		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
		Assert.NotEmpty(mesh.triangles);
		Assert.Equal(mesh.vertices.Length, mesh.uv.Length);
		foreach (Vector3 v in mesh.vertices)
		{
			bool inside = bound.points.Any(p => Mathf.Abs(v.x - p.x * s) < 0.5f * s && Mathf.Abs(v.y - p.y * s) < 0.5f * s);
			Assert.False(inside, "outline point " + v + " lies inside a block");
			Assert.InRange(v.x, -0.5f * s - 0.3f, 3.5f * s + 0.3f);
			Assert.InRange(v.y, -0.5f * s - 0.3f, 2.5f * s + 0.3f);
		}
		// the notch of the L at (1,1) is outlined too
		Assert.Contains(mesh.vertices, v => v.x > 0.5f * s && v.x < s && v.y > 0.5f * s && v.y < s);

		bound.AnimateTex();
		Game.Wait(0.25f);
		Assert.NotEqual(0f, go.GetComponent<Renderer>().sharedMaterial.offsets["_MainTex"].x);
	}
}
