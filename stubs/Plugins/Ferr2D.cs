// Stand-in for Ferr2D (2D terrain tool): a terrain's path, its runs of same-facing edges and its collider outline.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour
{
	public List<Vector2> pathVerts = new List<Vector2>();
	public bool closed;

	public List<Vector2> GetVertsRaw() => pathVerts;

	// The face the edge from aOne to aTwo looks towards: its normal (the edge turned a quarter clockwise),
	// by its larger component. A 45 degree edge counts as Top or Bottom.
	public static Ferr2DT_TerrainDirection GetDirection(Vector2 aOne, Vector2 aTwo)
	{
		Vector2 d = aTwo - aOne;
		float nx = d.y, ny = -d.x;
		if (Mathf.Abs(nx) > Mathf.Abs(ny)) return nx > 0 ? Ferr2DT_TerrainDirection.Right : Ferr2DT_TerrainDirection.Left;
		return ny >= 0 ? Ferr2DT_TerrainDirection.Top : Ferr2DT_TerrainDirection.Bottom;
	}
}

public class Ferr2DT_PathTerrain : MonoBehaviour
{
	private Ferr2D_Path path;

	public Ferr2D_Path Path
	{
		get
		{
			if (path == null) path = GetComponent<Ferr2D_Path>();
			if (path == null) path = gameObject.AddComponent<Ferr2D_Path>();
			return path;
		}
	}

	// Splits the path into runs of consecutive edges facing the same way. Each run lists the vertex indices
	// from its first to its last vertex (neighbouring runs share a vertex); aSegDirections gets each run's face.
	public List<List<int>> GetSegments(List<Vector2> aPath, out List<Ferr2DT_TerrainDirection> aSegDirections)
	{
		List<List<int>> segments = new List<List<int>>();
		aSegDirections = new List<Ferr2DT_TerrainDirection>();
		int count = aPath.Count;
		int edges = Path.closed && count > 2 ? count : count - 1;
		for (int i = 0; i < edges; i++)
		{
			int next = (i + 1) % count;
			Ferr2DT_TerrainDirection dir = Ferr2D_Path.GetDirection(aPath[next], aPath[i]);
			if (segments.Count == 0 || aSegDirections[aSegDirections.Count - 1] != dir)
			{
				segments.Add(new List<int> { i });
				aSegDirections.Add(dir);
			}
			segments[segments.Count - 1].Add(next);
		}
		// On a closed path the last run continues into the first when both face the same way.
		int last = segments.Count - 1;
		if (Path.closed && last > 0 && aSegDirections[last] == aSegDirections[0])
		{
			segments[last].AddRange(segments[0].GetRange(1, segments[0].Count - 1));
			segments[0] = segments[last];
			segments.RemoveAt(last);
			aSegDirections.RemoveAt(last);
		}
		return segments;
	}

	// One unbroken outline: the path's vertices as stored (local to the terrain).
	public List<List<Vector2>> LegacyGetColliderVerts() => new List<List<Vector2>> { new List<Vector2>(Path.GetVertsRaw()) };
}

namespace Ferr
{
	public interface IBlendPaintType
	{
	}
}
