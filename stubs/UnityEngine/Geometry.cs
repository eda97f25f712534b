// A plain stand-in for the engine's Bounds, Ray, RaycastHit and Matrix4x4; not the engine itself.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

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

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 size { get => m_Extents * 2.0f; set => m_Extents = value * 0.5f; }
		public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 vMin, Vector3 vMax)
		{
			m_Extents = (vMax - vMin) * 0.5f;
			m_Center = vMin + m_Extents;
		}

		// Grows the size by fAmount on every axis.
		public void Expand(float fAmount)
		{
			m_Extents += new Vector3(fAmount, fAmount, fAmount) * 0.5f;
		}

		public void Encapsulate(Vector3 vPoint)
		{
			SetMinMax(Vector3.Min(min, vPoint), Vector3.Max(max, vPoint));
		}

		public void Encapsulate(Bounds rBounds)
		{
			Encapsulate(rBounds.min);
			Encapsulate(rBounds.max);
		}

		public bool Contains(Vector3 vPoint)
		{
			Vector3 vMin = min;
			Vector3 vMax = max;
			return vPoint.x >= vMin.x && vPoint.x <= vMax.x && vPoint.y >= vMin.y && vPoint.y <= vMax.y && vPoint.z >= vMin.z && vPoint.z <= vMax.z;
		}

		public static bool operator ==(Bounds rA, Bounds rB) => rA.m_Center == rB.m_Center && rA.m_Extents == rB.m_Extents;
		public static bool operator !=(Bounds rA, Bounds rB) => !(rA == rB);

		public override bool Equals(object rOther) => rOther is Bounds rB && m_Center.Equals(rB.m_Center) && m_Extents.Equals(rB.m_Extents);
		public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);
		public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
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

		public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	// Column vectors (M * v); the fields are laid out column by column, so index = row + col * 4.
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public float this[int iIndex]
		{
			get
			{
				if ((uint)iIndex >= 16)
				{
					throw new IndexOutOfRangeException("Invalid matrix index!");
				}
				return Unsafe.Add(ref m00, iIndex);
			}
			set
			{
				if ((uint)iIndex >= 16)
				{
					throw new IndexOutOfRangeException("Invalid matrix index!");
				}
				Unsafe.Add(ref m00, iIndex) = value;
			}
		}

		public float this[int iRow, int iCol]
		{
			get => this[iRow + iCol * 4];
			set => this[iRow + iCol * 4] = value;
		}

		public static Matrix4x4 zero => new Matrix4x4();

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 mResult = new Matrix4x4();
				mResult.m00 = mResult.m11 = mResult.m22 = mResult.m33 = 1.0f;
				return mResult;
			}
		}

		public Vector4 GetColumn(int iCol) => new Vector4(this[0, iCol], this[1, iCol], this[2, iCol], this[3, iCol]);
		public Vector4 GetRow(int iRow) => new Vector4(this[iRow, 0], this[iRow, 1], this[iRow, 2], this[iRow, 3]);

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

		public static Matrix4x4 Translate(Vector3 vPos)
		{
			Matrix4x4 mResult = identity;
			mResult.m03 = vPos.x;
			mResult.m13 = vPos.y;
			mResult.m23 = vPos.z;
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

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 mResult = new Matrix4x4();
				for (int iIndex = 0; iIndex < 16; iIndex++)
				{
					mResult[iIndex / 4, iIndex % 4] = this[iIndex % 4, iIndex / 4];
				}
				return mResult;
			}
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

		public static Vector4 operator *(Matrix4x4 mA, Vector4 vV)
		{
			return new Vector4(
				mA.m00 * vV.x + mA.m01 * vV.y + mA.m02 * vV.z + mA.m03 * vV.w,
				mA.m10 * vV.x + mA.m11 * vV.y + mA.m12 * vV.z + mA.m13 * vV.w,
				mA.m20 * vV.x + mA.m21 * vV.y + mA.m22 * vV.z + mA.m23 * vV.w,
				mA.m30 * vV.x + mA.m31 * vV.y + mA.m32 * vV.z + mA.m33 * vV.w);
		}

		// Transforms a point, dividing by the resulting w (for projections).
		public Vector3 MultiplyPoint(Vector3 vPoint)
		{
			Vector4 vResult = this * new Vector4(vPoint.x, vPoint.y, vPoint.z, 1.0f);
			return new Vector3(vResult.x, vResult.y, vResult.z) / vResult.w;
		}

		// Transforms a point by an affine matrix (ignores the bottom row).
		public Vector3 MultiplyPoint3x4(Vector3 vPoint)
		{
			Vector4 vResult = this * new Vector4(vPoint.x, vPoint.y, vPoint.z, 1.0f);
			return new Vector3(vResult.x, vResult.y, vResult.z);
		}

		public Vector3 MultiplyVector(Vector3 vDir)
		{
			Vector4 vResult = this * new Vector4(vDir.x, vDir.y, vDir.z, 0.0f);
			return new Vector3(vResult.x, vResult.y, vResult.z);
		}

		public static bool operator ==(Matrix4x4 mA, Matrix4x4 mB)
		{
			for (int iCol = 0; iCol < 4; iCol++)
			{
				if (mA.GetColumn(iCol) != mB.GetColumn(iCol))
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(Matrix4x4 mA, Matrix4x4 mB) => !(mA == mB);

		public override bool Equals(object rOther)
		{
			if (!(rOther is Matrix4x4 mB))
			{
				return false;
			}
			for (int iIndex = 0; iIndex < 16; iIndex++)
			{
				if (!this[iIndex].Equals(mB[iIndex]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode() => HashCode.Combine(GetColumn(0), GetColumn(1), GetColumn(2), GetColumn(3));

		public override string ToString()
		{
			string sResult = "";
			for (int iRow = 0; iRow < 4; iRow++)
			{
				sResult += string.Format(CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[iRow, 0], this[iRow, 1], this[iRow, 2], this[iRow, 3]);
			}
			return sResult;
		}
	}
}
