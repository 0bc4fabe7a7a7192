using System.Linq;
using UnityEngine;
using Xunit;

public class DashBoundTests
{
	[Fact]
	public void TheOutlineOfAnLOfThreeBlocksLiesAroundThemAndItsDashesScroll()
	{
		Start.Fresh();
		var go = new GameObject("DashBound");
		go.SetActive(false);
		go.AddComponent<MeshFilter>();
		go.AddComponent<Renderer>();
		DashBound bound = go.AddComponent<DashBound>();
		bound.border = 10;
		bound.points = new[] { new Point(0, 0), new Point(1, 0), new Point(0, 1) };
		go.SetActive(true);

		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
		Assert.NotEmpty(mesh.triangles);
		Assert.Equal(mesh.vertices.Length, mesh.uv.Length);
		foreach (Vector3 v in mesh.vertices)
		{
			bool inside = bound.points.Any(p => Mathf.Abs(v.x - p.x) < 0.5f && Mathf.Abs(v.y - p.y) < 0.5f);
			Assert.False(inside, "outline point " + v + " lies inside a block");
			Assert.InRange(v.x, -0.5f - 0.3f, 1.5f + 0.3f);
			Assert.InRange(v.y, -0.5f - 0.3f, 1.5f + 0.3f);
		}
		// the notch of the L at (1,1) is outlined too
		Assert.Contains(mesh.vertices, v => v.x > 0.5f && v.x < 1f && v.y > 0.5f && v.y < 1f);

		bound.AnimateTex();
		Game.Wait(0.25f);
		Assert.NotEqual(0f, go.GetComponent<Renderer>().sharedMaterial.offsets["_MainTex"].x);
	}
}
