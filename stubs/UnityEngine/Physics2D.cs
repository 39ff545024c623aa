// Stand-in for Unity (not here): 2D colliders and Physics2D.Raycast against box and polygon shapes.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		/// <summary>The shape's corners in its own space.</summary>
		internal abstract IEnumerable<Vector2> LocalPoints();

		internal Vector2[] WorldPoints()
		{
			List<Vector2> points = new List<Vector2>();
			foreach (Vector2 p in LocalPoints())
				points.Add(transform.TransformPoint(p));
			return points.ToArray();
		}

		/// <summary>Clips the ray against every edge of the convex shape (Cyrus-Beck). A ray that
		/// starts inside hits at distance 0 with normal -direction.</summary>
		internal bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			Vector2[] p = WorldPoints();
			float area = 0f;
			for (int i = 0; i < p.Length; i++)
				area += p[i].x * p[(i + 1) % p.Length].y - p[(i + 1) % p.Length].x * p[i].y;
			float tIn = 0f, tOut = maxDistance;
			bool entered = false;
			distance = 0f;
			normal = -direction;
			for (int i = 0; i < p.Length; i++)
			{
				Vector2 e = p[(i + 1) % p.Length] - p[i];
				Vector2 n = (area > 0f ? new Vector2(e.y, -e.x) : new Vector2(-e.y, e.x)).normalized;
				float num = Vector2.Dot(n, p[i] - origin);
				float den = Vector2.Dot(n, direction);
				if (den == 0f)
				{
					if (num <= 0f)
						return false;
					continue;
				}
				float t = num / den;
				if (den < 0f && (t > tIn || (!entered && t >= tIn)))
				{
					tIn = t;
					normal = n;
					entered = true;
				}
				else if (den > 0f && t < tOut)
				{
					tOut = t;
				}
				if (tIn > tOut)
					return false;
			}
			distance = tIn;
			return true;
		}

		internal bool Contains(Vector2 point)
		{
			float distance;
			Vector2 normal;
			return Cast(point, new Vector2(0f, 1f), 0f, out distance, out normal) && distance == 0f;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		public Vector2 offset;

		internal override IEnumerable<Vector2> LocalPoints()
		{
			Vector2 h = size / 2f;
			yield return offset + new Vector2(-h.x, -h.y);
			yield return offset + new Vector2(h.x, -h.y);
			yield return offset + new Vector2(h.x, h.y);
			yield return offset + new Vector2(-h.x, h.y);
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		/// <summary>
		/// Cast treats these points as one convex shape; Unity's polygon may be concave and have
		/// several paths.
		/// </summary>
		public Vector2[] points = new Vector2[0];

		internal override IEnumerable<Vector2> LocalPoints()
		{
			return points;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;

		public Transform transform
		{
			get { return collider ? collider.transform : null; }
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider;
		}
	}

	public static class Physics2D
	{
		/// <summary>The nearest hit on an enabled, non-trigger collider of an active object.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
		{
			RaycastHit2D best = new RaycastHit2D { distance = float.PositiveInfinity };
			direction = direction.normalized;
			foreach (Behaviour b in Host.behaviours)
			{
				// Triggers are always skipped here; in Unity raycasts hit triggers while
				// Physics2D.queriesHitTriggers is true, its default.
				if (!(b is Collider2D c) || c.isTrigger || !c.isActiveAndEnabled)
					continue;
				float d;
				Vector2 n;
				if (c.Cast(origin, direction, distance, out d, out n) && d < best.distance)
					best = new RaycastHit2D { collider = c, point = origin + direction * d, normal = n, distance = d };
			}
			if (!best.collider)
				best.distance = 0f;
			return best;
		}
	}
}
