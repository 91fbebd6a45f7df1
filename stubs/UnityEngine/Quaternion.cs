// Stand-in for the Unity engine (UnityEngine): the maths value types, here Quaternion. Written from the callers in src/; see README.
// Rotations follow the engine's conventions: left-handed axes, angles in degrees, Euler angles applied
// Z first, then X, then Y (q = qY * qX * qZ), so Euler(0, 90, 0) turns forward (0,0,1) to right (1,0,0).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Degrees, each in 0..360.
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalized(this);
				double x = q.x, y = q.y, z = q.z, w = q.w;
				// Entries of the rotation matrix R = Ry * Rx * Rz: m12 = -sin(ex), (m02, m22) = cos(ex) (sin(ey), cos(ey)).
				double m00 = 1.0 - 2.0 * (y * y + z * z);
				double m01 = 2.0 * (x * y - w * z);
				double m02 = 2.0 * (x * z + w * y);
				double m12 = 2.0 * (y * z - w * x);
				double m20 = 2.0 * (x * z - w * y);
				double m21 = 2.0 * (y * z + w * x);
				double m22 = 1.0 - 2.0 * (x * x + y * y);
				double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
				double ex = Math.Atan2(-m12, cosX);
				// At ex = +-90 (gimbal lock) only ey - ez or ey + ez is defined: the turn is put in ey, with ez 0.
				double ey = cosX > 1E-06 ? Math.Atan2(m02, m22) : Math.Atan2(-m20, m00);
				// ez from the first row of Ry(-ey) * R = Rx * Rz, which is (cos(ez), -sin(ez), 0) whatever ex is, so
				// it stays exact near ex = +-90 where ey alone is ill-conditioned.
				double cy = Math.Cos(ey);
				double sy = Math.Sin(ey);
				double ez = Math.Atan2(sy * m21 - cy * m01, cy * m00 - sy * m20);
				return new Vector3(PositiveDegrees(ex), PositiveDegrees(ey), PositiveDegrees(ez));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float PositiveDegrees(double radians)
		{
			float degrees = (float)(radians * (180.0 / Math.PI)) % 360f;
			if (degrees < 0f)
			{
				degrees += 360f;
			}
			if (degrees >= 360f)
			{
				degrees -= 360f;
			}
			// No -0.
			return degrees == 0f ? 0f : degrees;
		}

		private static Quaternion Normalized(Quaternion q)
		{
			float m = Mathf.Sqrt(Dot(q, q));
			if (m < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude == 0f)
			{
				return identity;
			}
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = Mathf.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(half));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// The rotation whose forward (z) axis is forward and whose up (y) axis leans to upwards.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude == 0f)
			{
				return identity;
			}
			Vector3 r = Vector3.Cross(upwards, f).normalized;
			if (r.sqrMagnitude == 0f)
			{
				// upwards is parallel to forward: any perpendicular up will do.
				r = Vector3.Cross(Mathf.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f).normalized;
			}
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		// The rotation whose matrix has the columns r, u, f (an orthonormal basis).
		private static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			float m00 = r.x, m01 = u.x, m02 = f.x;
			float m10 = r.y, m11 = u.y, m12 = f.y;
			float m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = Mathf.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalized(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 axis = Vector3.Cross(fromDirection, toDirection);
			float angle = Vector3.Angle(fromDirection, toDirection);
			if (axis.sqrMagnitude < 1E-12f)
			{
				if (angle < 90f)
				{
					return identity;
				}
				// Opposite directions: half a turn about any axis perpendicular to fromDirection.
				axis = Vector3.Cross(fromDirection, Vector3.right);
				if (axis.sqrMagnitude < 1E-12f)
				{
					axis = Vector3.Cross(fromDirection, Vector3.up);
				}
			}
			return AngleAxis(angle, axis);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float n = Dot(rotation, rotation);
			if (n < Mathf.Epsilon)
			{
				return rotation;
			}
			return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		// Degrees between two rotations, 0..180.
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1f);
			return dot > 1f - 1E-06f ? 0f : Mathf.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		// Normalised linear blend along the shorter way round; t is clamped to 0..1.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float sign = Dot(a, b) < 0f ? -1f : 1f;
			float u = 1f - t;
			return Normalized(new Quaternion(u * a.x + sign * t * b.x, u * a.y + sign * t * b.y, u * a.z + sign * t * b.z, u * a.w + sign * t * b.w));
		}

		// lhs * rhs applies rhs first, then lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			// v' = v + 2w (u x v) + 2 u x (u x v), with u the vector part.
			Vector3 u = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 t = Vector3.Cross(u, point) * 2f;
			return point + t * rotation.w + Vector3.Cross(u, t);
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
			{
				return false;
			}
			Quaternion q = (Quaternion)other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
