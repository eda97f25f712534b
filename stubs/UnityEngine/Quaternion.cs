// A plain stand-in for the engine's Quaternion; not the engine itself. Left-handed space (+x right,
// +y up, +z forward), angles in degrees.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float fX, float fY, float fZ, float fW)
		{
			x = fX;
			y = fY;
			z = fZ;
			w = fW;
		}

		public static Quaternion identity => new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);

		public static Quaternion AngleAxis(float fAngle, Vector3 vAxis)
		{
			vAxis.Normalize();
			if (vAxis == Vector3.zero)
			{
				return identity;
			}
			float fHalf = fAngle * Mathf.Deg2Rad * 0.5f;
			float fSin = (float)Math.Sin(fHalf);
			return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, (float)Math.Cos(fHalf));
		}

		// Rotates about z, then x, then y (fixed axes): q = qy * qx * qz.
		public static Quaternion Euler(float fX, float fY, float fZ)
		{
			return AngleAxis(fY, Vector3.up) * AngleAxis(fX, Vector3.right) * AngleAxis(fZ, Vector3.forward);
		}

		public static Quaternion Inverse(Quaternion qRot)
		{
			float fNormSq = qRot.x * qRot.x + qRot.y * qRot.y + qRot.z * qRot.z + qRot.w * qRot.w;
			if (fNormSq <= 0.0f)
			{
				return qRot;
			}
			return new Quaternion(-qRot.x / fNormSq, -qRot.y / fNormSq, -qRot.z / fNormSq, qRot.w / fNormSq);
		}

		public static Quaternion LookRotation(Vector3 vForward) => LookRotation(vForward, Vector3.up);

		// The rotation whose +z is vForward and whose +y is as near vUp as possible.
		public static Quaternion LookRotation(Vector3 vForward, Vector3 vUp)
		{
			Vector3 vZ = vForward.normalized;
			if (vZ == Vector3.zero)
			{
				return identity;
			}
			Vector3 vX = Vector3.Cross(vUp, vZ);
			if (vX.sqrMagnitude < 1e-12f)
			{
				// Up parallel to forward: keep x as near +x (or +z) as the forward allows.
				Vector3 vRef = Mathf.Abs(vZ.x) < 0.9f ? Vector3.right : Vector3.forward;
				vX = vRef - vZ * Vector3.Dot(vRef, vZ);
			}
			vX.Normalize();
			Vector3 vY = Vector3.Cross(vZ, vX);
			return FromAxes(vX, vY, vZ);
		}

		// The quaternion of the rotation matrix whose columns are the three unit axes.
		static Quaternion FromAxes(Vector3 vX, Vector3 vY, Vector3 vZ)
		{
			float fTrace = vX.x + vY.y + vZ.z;
			Quaternion qResult;
			if (fTrace > 0.0f)
			{
				float fS = (float)Math.Sqrt(fTrace + 1.0f) * 2.0f;
				qResult = new Quaternion((vY.z - vZ.y) / fS, (vZ.x - vX.z) / fS, (vX.y - vY.x) / fS, 0.25f * fS);
			}
			else if (vX.x > vY.y && vX.x > vZ.z)
			{
				float fS = (float)Math.Sqrt(1.0f + vX.x - vY.y - vZ.z) * 2.0f;
				qResult = new Quaternion(0.25f * fS, (vY.x + vX.y) / fS, (vZ.x + vX.z) / fS, (vY.z - vZ.y) / fS);
			}
			else if (vY.y > vZ.z)
			{
				float fS = (float)Math.Sqrt(1.0f + vY.y - vX.x - vZ.z) * 2.0f;
				qResult = new Quaternion((vY.x + vX.y) / fS, 0.25f * fS, (vZ.y + vY.z) / fS, (vZ.x - vX.z) / fS);
			}
			else
			{
				float fS = (float)Math.Sqrt(1.0f + vZ.z - vX.x - vY.y) * 2.0f;
				qResult = new Quaternion((vZ.x + vX.z) / fS, (vZ.y + vY.z) / fS, 0.25f * fS, (vX.y - vY.x) / fS);
			}
			return qResult;
		}

		public static Quaternion operator *(Quaternion qA, Quaternion qB)
		{
			return new Quaternion(
				qA.w * qB.x + qA.x * qB.w + qA.y * qB.z - qA.z * qB.y,
				qA.w * qB.y - qA.x * qB.z + qA.y * qB.w + qA.z * qB.x,
				qA.w * qB.z + qA.x * qB.y - qA.y * qB.x + qA.z * qB.w,
				qA.w * qB.w - qA.x * qB.x - qA.y * qB.y - qA.z * qB.z);
		}

		public static Vector3 operator *(Quaternion qRot, Vector3 vPoint)
		{
			// v' = v + w t + q x t, with t = 2 (q x v).
			Vector3 vQ = new Vector3(qRot.x, qRot.y, qRot.z);
			Vector3 vT = Vector3.Cross(vQ, vPoint) * 2.0f;
			return vPoint + vT * qRot.w + Vector3.Cross(vQ, vT);
		}
	}
}
