// A plain stand-in for the engine's vector types (Vector2, Vector3, Vector4); not the engine itself.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float fX, float fY)
		{
			x = fX;
			y = fY;
		}

		public static Vector2 zero => new Vector2(0.0f, 0.0f);
		public static Vector2 up => new Vector2(0.0f, 1.0f);

		public float sqrMagnitude => x * x + y * y;
		public float magnitude => (float)Math.Sqrt(x * x + y * y);

		public void Set(float fX, float fY)
		{
			x = fX;
			y = fY;
		}

		public void Normalize()
		{
			float fMag = magnitude;
			this = fMag > 1e-5f ? this / fMag : zero;
		}

		public static float Dot(Vector2 vA, Vector2 vB) => vA.x * vB.x + vA.y * vB.y;

		// Unsigned angle in degrees between the two vectors.
		public static float Angle(Vector2 vFrom, Vector2 vTo)
		{
			float fDenominator = (float)Math.Sqrt(vFrom.sqrMagnitude * vTo.sqrMagnitude);
			if (fDenominator < 1e-15f)
			{
				return 0.0f;
			}
			return (float)Math.Acos(Mathf.Clamp(Dot(vFrom, vTo) / fDenominator, -1.0f, 1.0f)) * Mathf.Rad2Deg;
		}

		public static Vector2 operator +(Vector2 vA, Vector2 vB) => new Vector2(vA.x + vB.x, vA.y + vB.y);
		public static Vector2 operator -(Vector2 vA, Vector2 vB) => new Vector2(vA.x - vB.x, vA.y - vB.y);
		public static Vector2 operator /(Vector2 vA, float fD) => new Vector2(vA.x / fD, vA.y / fD);

		public static implicit operator Vector2(Vector3 vV) => new Vector2(vV.x, vV.y);

		public override bool Equals(object rOther) => rOther is Vector2 vB && x.Equals(vB.x) && y.Equals(vB.y);
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float fX, float fY, float fZ)
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		public static Vector3 zero => new Vector3(0.0f, 0.0f, 0.0f);
		public static Vector3 one => new Vector3(1.0f, 1.0f, 1.0f);
		public static Vector3 up => new Vector3(0.0f, 1.0f, 0.0f);
		public static Vector3 forward => new Vector3(0.0f, 0.0f, 1.0f);
		public static Vector3 right => new Vector3(1.0f, 0.0f, 0.0f);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public Vector3 normalized
		{
			get
			{
				Vector3 vResult = this;
				vResult.Normalize();
				return vResult;
			}
		}

		public void Set(float fX, float fY, float fZ)
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		public void Normalize()
		{
			float fMag = magnitude;
			this = fMag > 1e-5f ? this / fMag : zero;
		}

		public static Vector3 Scale(Vector3 vA, Vector3 vB) => new Vector3(vA.x * vB.x, vA.y * vB.y, vA.z * vB.z);
		public static float Dot(Vector3 vA, Vector3 vB) => vA.x * vB.x + vA.y * vB.y + vA.z * vB.z;
		public static float Distance(Vector3 vA, Vector3 vB) => (vA - vB).magnitude;

		public static Vector3 Cross(Vector3 vA, Vector3 vB)
		{
			return new Vector3(vA.y * vB.z - vA.z * vB.y, vA.z * vB.x - vA.x * vB.z, vA.x * vB.y - vA.y * vB.x);
		}

		public static Vector3 operator +(Vector3 vA, Vector3 vB) => new Vector3(vA.x + vB.x, vA.y + vB.y, vA.z + vB.z);
		public static Vector3 operator -(Vector3 vA, Vector3 vB) => new Vector3(vA.x - vB.x, vA.y - vB.y, vA.z - vB.z);
		public static Vector3 operator -(Vector3 vA) => new Vector3(-vA.x, -vA.y, -vA.z);
		public static Vector3 operator *(Vector3 vA, float fD) => new Vector3(vA.x * fD, vA.y * fD, vA.z * fD);
		public static Vector3 operator /(Vector3 vA, float fD) => new Vector3(vA.x / fD, vA.y / fD, vA.z / fD);
		public static bool operator ==(Vector3 vA, Vector3 vB) => (vA - vB).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector3 vA, Vector3 vB) => !(vA == vB);

		public override bool Equals(object rOther) => rOther is Vector3 vB && x.Equals(vB.x) && y.Equals(vB.y) && z.Equals(vB.z);
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float fX, float fY, float fZ, float fW)
		{
			x = fX;
			y = fY;
			z = fZ;
			w = fW;
		}

		public static implicit operator Vector4(Vector3 vV) => new Vector4(vV.x, vV.y, vV.z, 0.0f);
	}
}
