// A plain stand-in for the engine's Bounds, Ray, RaycastHit and Matrix4x4; not the engine itself.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 vCenter, Vector3 vSize)
		{
			m_Center = vCenter;
			m_Extents = vSize * 0.5f;
		}

		// Grows the size by fAmount on every axis.
		public void Expand(float fAmount)
		{
			m_Extents += new Vector3(fAmount, fAmount, fAmount) * 0.5f;
		}

		public void Encapsulate(Vector3 vPoint)
		{
			Vector3 vMin = m_Center - m_Extents;
			Vector3 vMax = m_Center + m_Extents;
			vMin = new Vector3(Math.Min(vMin.x, vPoint.x), Math.Min(vMin.y, vPoint.y), Math.Min(vMin.z, vPoint.z));
			vMax = new Vector3(Math.Max(vMax.x, vPoint.x), Math.Max(vMax.y, vPoint.y), Math.Max(vMax.z, vPoint.z));
			m_Extents = (vMax - vMin) * 0.5f;
			m_Center = vMin + m_Extents;
		}
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 vOrigin, Vector3 vDirection)
		{
			m_Origin = vOrigin;
			m_Direction = vDirection.normalized;
		}

		public Vector3 origin { get => m_Origin; set => m_Origin = value; }
		public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

		public Vector3 GetPoint(float fDistance) => m_Origin + m_Direction * fDistance;
	}

	/// <summary>
	/// Only point and distance: unlike Unity's, this hit carries no normal, collider or transform.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	// Column vectors (M * v); the fields are laid out column by column, so index = row + col * 4.
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public float this[int iRow, int iCol]
		{
			get
			{
				switch (iRow + iCol * 4)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (iRow + iCol * 4)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public void SetColumn(int iCol, Vector4 vColumn)
		{
			this[0, iCol] = vColumn.x;
			this[1, iCol] = vColumn.y;
			this[2, iCol] = vColumn.z;
			this[3, iCol] = vColumn.w;
		}

		public static Matrix4x4 Scale(Vector3 vScale)
		{
			Matrix4x4 mResult = new Matrix4x4();
			mResult.m00 = vScale.x;
			mResult.m11 = vScale.y;
			mResult.m22 = vScale.z;
			mResult.m33 = 1.0f;
			return mResult;
		}

		// Translation * rotation * scale.
		public static Matrix4x4 TRS(Vector3 vPos, Quaternion qRot, Vector3 vScale)
		{
			Matrix4x4 mResult = new Matrix4x4();
			mResult.SetColumn(0, (Vector4)(qRot * new Vector3(vScale.x, 0.0f, 0.0f)));
			mResult.SetColumn(1, (Vector4)(qRot * new Vector3(0.0f, vScale.y, 0.0f)));
			mResult.SetColumn(2, (Vector4)(qRot * new Vector3(0.0f, 0.0f, vScale.z)));
			mResult.SetColumn(3, new Vector4(vPos.x, vPos.y, vPos.z, 1.0f));
			return mResult;
		}

		// OpenGL-style projection: view space looks down -z, depth maps to [-1, 1].
		public static Matrix4x4 Perspective(float fFov, float fAspect, float fNear, float fFar)
		{
			float fCot = 1.0f / (float)Math.Tan(fFov * Mathf.Deg2Rad * 0.5f);
			float fDepth = fNear - fFar;
			Matrix4x4 mResult = new Matrix4x4();
			mResult.m00 = fCot / fAspect;
			mResult.m11 = fCot;
			mResult.m22 = (fFar + fNear) / fDepth;
			mResult.m23 = 2.0f * fFar * fNear / fDepth;
			mResult.m32 = -1.0f;
			return mResult;
		}

		// The general inverse by cofactors; a singular matrix gives zero.
		public Matrix4x4 inverse
		{
			get
			{
				float[] a = new float[16];
				for (int iIndex = 0; iIndex < 16; iIndex++)
				{
					a[iIndex] = this[iIndex / 4, iIndex % 4];
				}
				float[] r = new float[16];
				r[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
				r[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
				r[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
				r[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
				r[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
				r[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
				r[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
				r[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
				r[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
				r[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
				r[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
				r[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
				r[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
				r[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
				r[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
				r[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
				float fDet = a[0] * r[0] + a[1] * r[4] + a[2] * r[8] + a[3] * r[12];
				Matrix4x4 mResult = new Matrix4x4();
				if (fDet == 0.0f)
				{
					return mResult;
				}
				for (int iIndex = 0; iIndex < 16; iIndex++)
				{
					mResult[iIndex / 4, iIndex % 4] = r[iIndex] / fDet;
				}
				return mResult;
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 mA, Matrix4x4 mB)
		{
			Matrix4x4 mResult = new Matrix4x4();
			for (int iRow = 0; iRow < 4; iRow++)
			{
				for (int iCol = 0; iCol < 4; iCol++)
				{
					mResult[iRow, iCol] = mA[iRow, 0] * mB[0, iCol] + mA[iRow, 1] * mB[1, iCol] + mA[iRow, 2] * mB[2, iCol] + mA[iRow, 3] * mB[3, iCol];
				}
			}
			return mResult;
		}

		// Transforms a point by an affine matrix (ignores the bottom row).
		public Vector3 MultiplyPoint3x4(Vector3 vPoint) { return Multiply(vPoint, 1.0f); }

		public Vector3 MultiplyVector(Vector3 vDir) { return Multiply(vDir, 0.0f); }

		// The top three rows times (vV, fW).
		Vector3 Multiply(Vector3 vV, float fW)
		{
			return new Vector3(
				m00 * vV.x + m01 * vV.y + m02 * vV.z + m03 * fW,
				m10 * vV.x + m11 * vV.y + m12 * vV.z + m13 * fW,
				m20 * vV.x + m21 * vV.y + m22 * vV.z + m23 * fW);
		}
	}
}
