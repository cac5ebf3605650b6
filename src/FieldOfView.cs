/*
 * Each physics step, builds a light-occlusion mesh around a target by casting 2D rays in a full
 * circle against terrainMask. FixedUpdate moves the object to the target and calls
 * DrawFieldOfView. That samples ViewCast at evenly spaced angles, calls FindEdge to bisect between
 * neighbouring rays that disagree, and fans the collected points into viewMesh. ViewCast passes
 * through colliders tagged "Terrain Platform" by moving them to layer 2 and recasting, and records
 * their layers so DrawFieldOfView can restore them.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldOfView : MonoBehaviour
{

	public LayerMask terrainMask;
	/// <summary>
	/// Acts as degrees per step: 360 / 36 gives 10 rays 36° apart, and 50 gives round(7.2) = 7
	/// steps of about 51.4°.
	/// </summary>
	public float meshResolution = 36;
	public int edgeIterations = 5;
	public float edgeDistanceThreshold = 3;
	public float cutDistance = 160;
	public float viewRange = 10;
	public MeshFilter viewMeshFilter;
	Mesh viewMesh;
	public Transform target;
	Dictionary<GameObject, int> dictAlteredObjects = new Dictionary<GameObject, int>();
	/// <summary>
	/// The buffer holds one result, so each cast sees only one collider.
	/// </summary>
	RaycastHit2D[] hits = new RaycastHit2D[1];

	// Use this for initialization
	void Start()
	{
		viewMesh = new Mesh();
		viewMesh.name = "ViewMesh";
		viewMeshFilter.mesh = viewMesh;
		MeshRenderer rend = GetComponent<MeshRenderer>();
		rend.sortingOrder = 5;

	}
	void FixedUpdate()
	{
		if (target != null)
		{
			transform.position = this.target.transform.position;
		}
		DrawFieldOfView();
		timeSinceUpdate = 0;
	}

	void LateUpdate()
	{
		
	}
	float timeSinceUpdate;

	void DrawFieldOfView()
	{
		dictAlteredObjects.Clear();
		int stepCount = Mathf.RoundToInt(360 / meshResolution);
		float stepAngleSize = 360f / stepCount;
		List<Vector2> viewPoints = new List<Vector2>();
		List<Vector2> normals = new List<Vector2>();
		HitCastInfo oldViewCast = new HitCastInfo();
		// Using <= adds a final ray at a full turn, which closes the outline over the first ray.
		for (int i = 0; i <= stepCount; i++)
		{
			float angle = transform.eulerAngles.z + stepAngleSize * i;
			Debug.DrawLine(transform.position, (Vector2)transform.position + DirFromAngle(angle) * 3);


			HitCastInfo newViewCast = ViewCast(angle);
			if (i > 0)
			{
				// An edge is searched when one ray hits and its neighbour misses, or when both hit
				// but their distances differ by more than edgeDistanceThreshold.
				bool edgeThresholdExceeded = Mathf.Abs(oldViewCast.dist - newViewCast.dist) > edgeDistanceThreshold;
				if (oldViewCast.hit != newViewCast.hit || (oldViewCast.hit && newViewCast.hit && edgeThresholdExceeded))
				{
					EdgeInfo edge = FindEdge(oldViewCast, newViewCast);
					// A zero point means bisection never moved that side of the bracket, so that
					// side is skipped.
					if (edge.pointA != Vector2.zero)
					{
						viewPoints.Add(edge.pointA);
						normals.Add(edge.normalA);
					}
					if (edge.pointB != Vector2.zero)
					{
						viewPoints.Add(edge.pointB);
						normals.Add(edge.normalB);
					}
				}
			}

			viewPoints.Add(newViewCast.point);
			normals.Add(newViewCast.normal);
			oldViewCast = newViewCast;
		}

		// Vertex 0 is the centre, and triangles fan from it. For example, 11 view points give 12
		// vertices and 10 triangles (30 indices).
		int vertexCount = viewPoints.Count + 1;
		Vector3[] vertices = new Vector3[vertexCount];
		int[] triangles = new int[(vertexCount - 2) * 3];

		vertices[0] = Vector2.zero;
		for (int i = 0; i < vertexCount - 1; i++)
		{
			// Vertices are stored relative to the object's position. Hits move cutDistance along
			// the surface normal; misses have a zero normal and stay at viewRange.
			vertices[i + 1] = viewPoints[i] - (Vector2)transform.position + normals[i] * cutDistance;
			if (i < vertexCount - 2)
			{
				triangles[i * 3] = 0;
				triangles[i * 3 + 1] = i + 1;
				triangles[i * 3 + 2] = i + 2;
			}
				
		}
		// Clearing first stops the new vertex array being checked against the previous frame's
		// triangle indices.
		viewMesh.Clear();

		viewMesh.vertices = vertices;
		viewMesh.triangles = triangles;
		// Puts every platform that ViewCast moved back on its recorded layer.
		foreach (KeyValuePair<GameObject, int> kvp in dictAlteredObjects)
		{
			kvp.Key.layer = kvp.Value;
		}
		dictAlteredObjects.Clear();
	}

	EdgeInfo FindEdge(HitCastInfo min, HitCastInfo max)
	{
		float minAngle = min.angle;
		float maxAngle = max.angle;
		Vector2 minPoint = Vector2.zero;
		Vector2 maxPoint = Vector2.zero;
		Vector2 minNormal = Vector2.zero;
		Vector2 maxNormal = Vector2.zero;

		// Each pass halves the bracket. With 36° between rays and 5 iterations, the edge is found
		// to within 36 / 32 = 1.125°.
		for (int i = 0; i < edgeIterations; i++)
		{
			float angle = (minAngle + maxAngle) / 2;
			HitCastInfo newViewCast = ViewCast(angle);

			bool edgeThresholdExceeded = Mathf.Abs(min.dist - newViewCast.dist) > edgeDistanceThreshold;
			// The sample belongs with the min side only if it matches min's hit state and its
			// distance is within the threshold.
			if (newViewCast.hit == min.hit && !edgeThresholdExceeded)
			{
				minAngle = angle;
				minPoint = newViewCast.point;
				minNormal = newViewCast.normal;
			}
			else
			{
				maxAngle = angle;
				maxPoint = newViewCast.point;
				maxNormal = newViewCast.normal;
			}
		}

		return new EdgeInfo(minPoint, maxPoint, minNormal, maxNormal);
	}


	HitCastInfo ViewCast(float angle)
	{
		Vector2 dir = DirFromAngle(angle);
		int hit = Physics2D.RaycastNonAlloc((Vector2)transform.position, dir, hits, viewRange, terrainMask);
		if (hit > 0)
		{
			RaycastHit2D h = hits[0];
			// The recast gets past the platform only while layer 2 is outside terrainMask. Only
			// the first layer seen for each object is recorded, so restoring uses its layer from
			// before the step.
			if (h.collider.CompareTag("Terrain Platform"))
			{
				if (!dictAlteredObjects.ContainsKey(h.collider.gameObject))
				dictAlteredObjects.Add(h.collider.gameObject, h.collider.gameObject.layer);
				h.collider.gameObject.layer = 2;
				return ViewCast(angle);
			}
			else
			return new HitCastInfo(true, h.point, h.distance, angle, h.normal);
		}
		else
		{
			// A miss reports the ray's end point at viewRange, with a zero normal.
			return new HitCastInfo(false, (Vector2)transform.position + dir * viewRange, viewRange, angle, Vector2.zero);
		}

	}

	public Vector2 DirFromAngle(float angle)
	{
		// 0° points up (+y) and angles turn clockwise, so 90° gives (1, 0).
		return new Vector2(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad));
	}

	public struct HitCastInfo
	{
		public bool hit;
		public Vector2 point;
		public float dist;
		public float angle;
		public Vector2 normal;

		public HitCastInfo(bool _hit, Vector2 _point, float _dist, float _angle, Vector2 _normal)
		{
			hit = _hit;
			point = _point;
			dist = _dist;
			angle = _angle;
			normal = _normal;
		}

	}

	public struct EdgeInfo
	{
		public Vector2 pointA;
		public Vector2 pointB;
		public Vector2 normalA;
		public Vector2 normalB;

		public EdgeInfo(Vector2 _PointA, Vector2 _PointB, Vector2 _NormalA, Vector2 _NormalB)
		{
			pointA = _PointA;
			pointB = _PointB;
			normalA = _NormalA;
			normalB = _NormalB;
		}
	}
}
