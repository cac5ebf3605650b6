// Stand-in for the Unity engine: Collider2D, BoxCollider2D, RaycastHit2D and Physics2D line/ray/circle/box casts against box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.zero);
		public virtual bool OverlapPoint(Vector2 point) => false;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		public override Bounds bounds
		{
			get
			{
				Physics2D.Box b = Physics2D.WorldBox(this);
				double ex = Math.Abs(b.ux) * b.hx + Math.Abs(b.vx) * b.hy, ey = Math.Abs(b.uy) * b.hx + Math.Abs(b.vy) * b.hy;
				return new Bounds(new Vector3((float)b.cx, (float)b.cy, transform.position.z), new Vector3((float)(ex * 2), (float)(ey * 2), 0f));
			}
		}

		public override bool OverlapPoint(Vector2 point)
		{
			if (!isActiveAndEnabled) return false;
			Physics2D.Box b = Physics2D.WorldBox(this);
			double dx = point.x - b.cx, dy = point.y - b.cy;
			return Math.Abs(dx * b.ux + dy * b.uy) <= b.hx && Math.Abs(dx * b.vx + dy * b.vy) <= b.hy;
		}
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; internal set; }

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		// A collider's box in world space: centre, unit axes u and v (v = u turned 90 degrees) and half sizes.
		internal struct Box
		{
			public double cx, cy, ux, uy, hx, hy;
			public double vx => -uy;
			public double vy => ux;
		}

		struct Hit { public BoxCollider2D c; public double t, px, py, nx, ny; }

		static readonly List<Hit> found = new List<Hit>();

		// offset, size, and each transform up the parents: scale, rotate, translate (what TransformPoint does).
		internal static Box WorldBox(BoxCollider2D c)
		{
			Vector2 off = c.offset, size = c.size;
			double px = off.x, py = off.y, pz = 0, ax = size.x * 0.5, ay = 0, az = 0, bx = 0, by = size.y * 0.5, bz = 0;
			for (Transform t = c.transform; !ReferenceEquals(t, null); t = t.parent)
			{
				Vector3 s = t.localScale, lp = t.localPosition;
				Quaternion q = t.localRotation;
				px *= s.x; py *= s.y; pz *= s.z; ax *= s.x; ay *= s.y; az *= s.z; bx *= s.x; by *= s.y; bz *= s.z;
				if (q.x != 0f || q.y != 0f || q.z != 0f)
				{
					Rotate(q, ref px, ref py, ref pz);
					Rotate(q, ref ax, ref ay, ref az);
					Rotate(q, ref bx, ref by, ref bz);
				}
				px += lp.x; py += lp.y; pz += lp.z;
			}
			Box b = new Box { cx = px, cy = py };
			double lx = Math.Sqrt(ax * ax + ay * ay), ly = Math.Sqrt(bx * bx + by * by);
			if (lx > 0) { b.ux = ax / lx; b.uy = ay / lx; }
			else if (ly > 0) { b.ux = by / ly; b.uy = -bx / ly; }
			else b.ux = 1;
			b.hx = lx;
			b.hy = Math.Abs(bx * b.vx + by * b.vy);
			return b;
		}

		// Quaternion times vector, the engine's formula (a zero quaternion leaves the vector as it is).
		static void Rotate(Quaternion q, ref double x, ref double y, ref double z)
		{
			double x2 = q.x * 2.0, y2 = q.y * 2.0, z2 = q.z * 2.0, xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			double xy = q.x * y2, xz = q.x * z2, yz = q.y * z2, wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			double rx = (1 - (yy + zz)) * x + (xy - wz) * y + (xz + wy) * z;
			double ry = (xy + wz) * x + (1 - (xx + zz)) * y + (yz - wx) * z;
			z = (xz - wy) * x + (yz + wx) * y + (1 - (xx + yy)) * z;
			x = rx; y = ry;
		}

		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask)
		{
			Vector2 d = end - start;
			double len = Math.Sqrt((double)d.x * d.x + (double)d.y * d.y);
			return Cast(0, start, 0, 0, 0, d, len, results, layerMask);
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
			=> Cast(0, origin, 0, 0, 0, direction, distance, results, layerMask);

		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
			=> Cast(1, origin, radius, 0, 0, direction, distance, results, layerMask);

		public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
			=> Cast(2, origin, size.x * 0.5, size.y * 0.5, angle, direction, distance, results, layerMask);

		// kind 0 = point, 1 = circle (radius a), 2 = box (half sizes a, b turned by angle degrees).
		// Hits come nearest first; a shape that starts inside a collider hits it at distance 0 with normal = -direction.
		static int Cast(int kind, Vector2 origin, double a, double b, float angle, Vector2 direction, double distance, RaycastHit2D[] results, int layerMask)
		{
			double ox = origin.x, oy = origin.y, dx = direction.x, dy = direction.y;
			double dl = Math.Sqrt(dx * dx + dy * dy);
			if (dl > 1e-12) { dx /= dl; dy /= dl; } else { dx = dy = 0; }
			double L = distance < 0 ? 0 : distance;
			double reach = dl > 1e-12 && !double.IsInfinity(L) ? L : (dl > 1e-12 ? double.MaxValue : 0);
			Box A = new Box { cx = ox, cy = oy, ux = 1, hx = a, hy = b };
			if (kind == 2) { double r = angle * Math.PI / 180.0; A.ux = Math.Cos(r); A.uy = Math.Sin(r); }
			double ra = kind == 0 ? 0 : (kind == 1 ? a : a + b);	// bound of the shape's reach from its centre (for the quick reject)
			found.Clear();
			foreach (BoxCollider2D c in Engine.AllComponents<BoxCollider2D>())
			{
				if (c == null || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Box B = WorldBox(c);
				double rb = B.hx + B.hy;
				if (reach != double.MaxValue)	// quick reject: the swept shape's box against the collider's
				{
					double minx = Math.Min(ox, ox + dx * reach) - ra, maxx = Math.Max(ox, ox + dx * reach) + ra;
					double miny = Math.Min(oy, oy + dy * reach) - ra, maxy = Math.Max(oy, oy + dy * reach) + ra;
					if (B.cx + rb < minx || B.cx - rb > maxx || B.cy + rb < miny || B.cy - rb > maxy) continue;
				}
				Hit h;
				bool hit = kind == 1 ? CircleHit(B, ox, oy, a, dx, dy, L, out h) : BoxHit(B, A, kind == 2, dx, dy, L, out h);
				if (!hit) continue;
				h.c = c;
				found.Add(h);
			}
			int n = 0;
			if (found.Count > 1) found.Sort((p, q) => p.t.CompareTo(q.t));
			for (; n < found.Count && n < results.Length; n++)
			{
				Hit h = found[n];
				results[n] = new RaycastHit2D
				{
					point = new Vector2((float)h.px, (float)h.py),
					normal = new Vector2((float)h.nx, (float)h.ny),
					distance = (float)h.t,
					fraction = L > 0 && !double.IsInfinity(L) ? (float)(h.t / L) : 0f,
					collider = h.c,
				};
			}
			found.Clear();
			return n;
		}

		// Entry/exit of a moving point through the slab |(p - B.c) . n| < r along axis n; false if it never gets in.
		static bool Slab(double relc, double dn, double r, ref double tIn, ref double tOut, out bool entered)
		{
			entered = false;
			double lo = relc - r, hi = relc + r;	// the slab, as displacement along n from the start
			if (Math.Abs(dn) < 1e-12) return lo < 0 && 0 < hi;
			double t1 = lo / dn, t2 = hi / dn;
			if (t1 > t2) { double s = t1; t1 = t2; t2 = s; }
			if (t1 > tIn) { tIn = t1; entered = true; }
			if (t2 < tOut) tOut = t2;
			return tIn < tOut;
		}

		// Sweep of a point (or a box A) against box B: separating axes of B (and A). Exact for boxes, whose Minkowski sum is the
		// intersection of these slabs.
		static bool BoxHit(Box B, Box A, bool isBox, double dx, double dy, double L, out Hit h)
		{
			h = default;
			double tIn = double.NegativeInfinity, tOut = double.PositiveInfinity, nx = 0, ny = 0;
			double rcx = B.cx - A.cx, rcy = B.cy - A.cy;
			for (int i = 0; i < (isBox ? 4 : 2); i++)
			{
				double ax, ay;
				switch (i)
				{
					case 0: ax = B.ux; ay = B.uy; break;
					case 1: ax = B.vx; ay = B.vy; break;
					case 2: ax = A.ux; ay = A.uy; break;
					default: ax = A.vx; ay = A.vy; break;
				}
				if (i >= 2 && Math.Abs(ax * B.uy - ay * B.ux) < 1e-6 || i >= 2 && Math.Abs(ax * B.vy - ay * B.vx) < 1e-6) continue;	// same direction as one of B's
				double r = B.hx * Math.Abs(B.ux * ax + B.uy * ay) + B.hy * Math.Abs(B.vx * ax + B.vy * ay);
				if (isBox) r += A.hx * Math.Abs(A.ux * ax + A.uy * ay) + A.hy * Math.Abs(A.vx * ax + A.vy * ay);
				double dn = dx * ax + dy * ay;
				if (!Slab(rcx * ax + rcy * ay, dn, r, ref tIn, ref tOut, out bool entered)) return false;
				if (entered) { nx = dn > 0 ? -ax : ax; ny = dn > 0 ? -ay : ay; }
			}
			if (tOut <= 0 || tIn > L) return false;
			if (tIn < 0) return Inside(B, A.cx, A.cy, dx, dy, out h);
			h.t = tIn; h.nx = nx; h.ny = ny;
			double cx = A.cx + dx * tIn, cy = A.cy + dy * tIn;
			if (!isBox) { h.px = cx; h.py = cy; return true; }
			// contact: corners of A touching B (put on B's surface) and corners of B touching A, averaged
			A.cx = cx; A.cy = cy;
			double eps = 1e-5 * (1 + Math.Abs(cx) + Math.Abs(cy) + B.hx + B.hy + A.hx + A.hy);
			double sx = 0, sy = 0; int n = 0;
			Span<double> ptx = stackalloc double[8], pty = stackalloc double[8];
			for (int k = 0; k < 8; k++)
			{
				Box P = k < 4 ? A : B, Q = k < 4 ? B : A;
				double su = (k & 1) == 0 ? 1 : -1, sv = (k & 2) == 0 ? 1 : -1;
				double px = P.cx + su * P.hx * P.ux + sv * P.hy * P.vx, py = P.cy + su * P.hx * P.uy + sv * P.hy * P.vy;
				Closest(Q, px, py, out double qx, out double qy);
				if ((px - qx) * (px - qx) + (py - qy) * (py - qy) > eps * eps) continue;
				if (k >= 4) { qx = px; qy = py; }
				bool seen = false;	// a corner of each box at the same place counts once
				for (int j = 0; j < n && !seen; j++) seen = Math.Abs(ptx[j] - qx) <= eps && Math.Abs(pty[j] - qy) <= eps;
				if (seen) continue;
				ptx[n] = qx; pty[n] = qy; sx += qx; sy += qy;
				n++;
			}
			if (n > 0) { h.px = sx / n; h.py = sy / n; }
			else Closest(B, cx, cy, out h.px, out h.py);
			return true;
		}

		// Circle sweep: B grown by the radius is two boxes and four corner circles; the first one entered is the hit.
		static bool CircleHit(Box B, double ox, double oy, double r, double dx, double dy, double L, out Hit h)
		{
			h = default;
			bool any = false;
			for (int i = 0; i < 2; i++)
			{
				Box G = B;
				if (i == 0) G.hx += r; else G.hy += r;
				if (G.hx <= 0 || G.hy <= 0) continue;
				double tIn = double.NegativeInfinity, tOut = double.PositiveInfinity, nx = 0, ny = 0;
				double rcx = G.cx - ox, rcy = G.cy - oy;
				bool ok = true;
				for (int j = 0; j < 2 && ok; j++)
				{
					double ax = j == 0 ? G.ux : G.vx, ay = j == 0 ? G.uy : G.vy, dn = dx * ax + dy * ay;
					ok = Slab(rcx * ax + rcy * ay, dn, j == 0 ? G.hx : G.hy, ref tIn, ref tOut, out bool entered);
					if (entered) { nx = dn > 0 ? -ax : ax; ny = dn > 0 ? -ay : ay; }
				}
				if (!ok || tOut <= 0 || tIn > L) continue;
				if (tIn < 0) return Inside(B, ox, oy, dx, dy, out h);
				if (!any || tIn < h.t) { any = true; h.t = tIn; h.nx = nx; h.ny = ny; }
			}
			if (r > 0)
			{
				for (int k = 0; k < 4; k++)
				{
					double su = (k & 1) == 0 ? 1 : -1, sv = (k & 2) == 0 ? 1 : -1;
					double kx = B.cx + su * B.hx * B.ux + sv * B.hy * B.vx, ky = B.cy + su * B.hx * B.uy + sv * B.hy * B.vy;
					double mx = ox - kx, my = oy - ky, bq = mx * dx + my * dy, cq = mx * mx + my * my - r * r;
					if (cq < 0) return Inside(B, ox, oy, dx, dy, out h);
					double disc = bq * bq - cq;
					if (disc <= 0) continue;
					double t = -bq - Math.Sqrt(disc);
					if (t < 0 || t > L) continue;
					if (!any || t < h.t) { any = true; h.t = t; h.nx = (mx + dx * t) / r; h.ny = (my + dy * t) / r; }
				}
			}
			if (!any) return false;
			h.px = ox + dx * h.t - h.nx * r;
			h.py = oy + dy * h.t - h.ny * r;
			return true;
		}

		static bool Inside(Box B, double x, double y, double dx, double dy, out Hit h)
		{
			h = default;
			h.nx = -dx; h.ny = -dy;
			Closest(B, x, y, out h.px, out h.py);
			return true;
		}

		static void Closest(Box B, double x, double y, out double qx, out double qy)
		{
			double rx = x - B.cx, ry = y - B.cy;
			double lu = Math.Clamp(rx * B.ux + ry * B.uy, -B.hx, B.hx), lv = Math.Clamp(rx * B.vx + ry * B.vy, -B.hy, B.hy);
			qx = B.cx + lu * B.ux + lv * B.vx;
			qy = B.cy + lu * B.uy + lv * B.vy;
		}
	}
}
