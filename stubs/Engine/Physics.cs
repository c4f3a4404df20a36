// Stand-in for Unity's 2D physics queries, cameras, canvases and renderers.
using System;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		internal abstract float Hit(Vector2 origin, Vector2 direction);
	}

	public class BoxCollider2D : Collider2D
	{
		[field: SerializeField] public Vector2 size { get; set; }
		[field: SerializeField] public Vector2 offset { get; set; }

		internal override float Hit(Vector2 origin, Vector2 direction)
		{
			// The box here ignores the transform's scale and rotation, unlike Unity, where both
			// apply to the collider's shape.
			var min = (Vector2)transform.position + offset - size * 0.5f;
			var max = min + size;
			float enter = 0, leave = float.PositiveInfinity;
			// A ray starting inside the box gets no hit here, unlike Unity, which by default
			// reports that collider at distance zero.
			var inside = origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y;
			return !inside && Slab(origin.x, direction.x, min.x, max.x, ref enter, ref leave) && Slab(origin.y, direction.y, min.y, max.y, ref enter, ref leave)
				&& enter <= leave ? enter : float.PositiveInfinity;
		}

		private static bool Slab(float o, float d, float min, float max, ref float enter, ref float leave)
		{
			if (d == 0)
			{
				return o > min && o < max;
			}
			enter = Math.Max(enter, Math.Min((min - o) / d, (max - o) / d));
			leave = Math.Min(leave, Math.Max((min - o) / d, (max - o) / d));
			return true;
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		[field: SerializeField] public Vector2[] points { get; set; } = new Vector2[0];

		internal override float Hit(Vector2 origin, Vector2 direction)
		{
			var best = float.PositiveInfinity;
			for (var i = 0; i + 1 < points.Length; i++)
			{
				Vector2 w = (Vector2)transform.position + points[i] - origin, edge = points[i + 1] - points[i];
				var cross = direction.x * edge.y - direction.y * edge.x;
				float t = (w.x * edge.y - w.y * edge.x) / cross, s = (w.x * direction.y - w.y * direction.x) / cross;
				best = cross != 0 && t >= 0 && s >= 0 && s <= 1 ? Math.Min(best, t) : best;
			}
			return best;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
		{
			direction = direction * (1 / direction.magnitude);
			var hit = new RaycastHit2D();
			foreach (var collider in Host.Live<Collider2D>())
			{
				var t = collider.Hit(origin, direction);
				if (t <= distance && t < (hit.collider == null ? float.PositiveInfinity : hit.distance))
				{
					hit = new RaycastHit2D { collider = collider, distance = t };
				}
			}
			return hit;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Host.Live<Camera>().FirstOrDefault(); } }
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		[field: SerializeField] public float alpha { get; set; } = 1;
		[field: SerializeField] public bool interactable { get; set; } = true;
	}

	public class SpriteRenderer : Component
	{
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public int sortingOrder { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}
}
