// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and raycasts. Raycasts are real
// ray tests against box and sphere colliders, for touches; there is no simulation.
// Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		bool enabledValue = true;

		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public bool isTrigger { get; set; }

		// The hit in world space, from a test in the collider's local space.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 direction = toLocal.MultiplyVector(ray.direction);
			float t;
			if (!LocalHit(origin, direction, out t) || t < 0f)
				return false;
			Vector3 point = transform.TransformPoint(origin + direction * t);
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = point, distance = distance, collider = this };
			return true;
		}

		internal virtual bool LocalHit(Vector3 origin, Vector3 direction, out float t)
		{
			t = 0f;
			return false;
		}

		internal static bool BoxHit(Vector3 center, Vector3 size, Vector3 origin, Vector3 direction, out float t)
		{
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis], d = direction[axis];
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < min[axis] || o > max[axis])
					{
						t = 0f;
						return false;
					}
					continue;
				}
				float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tMin)
				{
					tMin = t1;
				}
				tMax = Math.Min(tMax, t2);
			}
			t = tMin >= 0f ? tMin : tMax;
			return tMin <= tMax && tMax >= 0f;
		}
	}

	public sealed class BoxCollider : Collider
	{
		// Kept by Instantiate, as the engine keeps a collider's shape.
		[field: SerializeField]
		public Vector3 center { get; set; } = Vector3.zero;
		[field: SerializeField]
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool LocalHit(Vector3 origin, Vector3 direction, out float t)
		{
			return BoxHit(center, size, origin, direction, out t);
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override bool LocalHit(Vector3 origin, Vector3 direction, out float t)
		{
			Vector3 oc = origin - center;
			float a = Vector3.Dot(direction, direction), b = 2f * Vector3.Dot(oc, direction), c = Vector3.Dot(oc, oc) - radius * radius;
			float disc = b * b - 4f * a * c;
			t = 0f;
			if (disc < 0f || a == 0f)
				return false;
			float sq = (float)Math.Sqrt(disc);
			t = (-b - sq) / (2f * a);
			if (t < 0f)
				t = (-b + sq) / (2f * a);
			return t >= 0f;
		}
	}

	// A mesh collider is tested as its mesh's bounding box.
	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override bool LocalHit(Vector3 origin, Vector3 direction, out float t)
		{
			Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			return BoxHit(b.center, b.size, origin, direction, out t);
		}
	}

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		/// <summary>
		/// Sleep and WakeUp do nothing in this stub, unlike Unity, where they stop and restart the
		/// body's simulation; here no body is simulated at all.
		/// </summary>
		public void Sleep() { }
		public void WakeUp() { }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, maxDistance))
					hits.Add(hit);
			}
			// Hits come sorted nearest first here, and Raycast relies on that to return the
			// closest one; Unity's RaycastAll gives its hits in no set order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
