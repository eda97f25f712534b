// A plain stand-in for the engine's Mathf and Random; not the engine itself.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180.0f;
		public const float Rad2Deg = 180.0f / PI;

		public static float Abs(float fValue) => Math.Abs(fValue);
		public static float Min(float fA, float fB) => fA < fB ? fA : fB;
		public static float Max(float fA, float fB) => fA > fB ? fA : fB;
		public static int Max(int iA, int iB) => iA > iB ? iA : iB;

		public static float Clamp(float fValue, float fMin, float fMax) => fValue < fMin ? fMin : (fValue > fMax ? fMax : fValue);
		public static int Clamp(int iValue, int iMin, int iMax) => iValue < iMin ? iMin : (iValue > iMax ? iMax : iValue);
		public static float Clamp01(float fValue) => Clamp(fValue, 0.0f, 1.0f);
		public static float Lerp(float fA, float fB, float fT) => fA + (fB - fA) * Clamp01(fT);

		public static float Sin(float fValue) => (float)Math.Sin(fValue);
		public static float Cos(float fValue) => (float)Math.Cos(fValue);
		public static float Tan(float fValue) => (float)Math.Tan(fValue);
		public static float Acos(float fValue) => (float)Math.Acos(fValue);
		public static float Atan(float fValue) => (float)Math.Atan(fValue);
	}

	public static class Random
	{
		static System.Random m_Random = new System.Random();

		// A float in [0, 1], both ends included.
		public static float value => m_Random.Next(0, (1 << 24) + 1) / (float)(1 << 24);

		public static float Range(float fMin, float fMax) => fMin + (fMax - fMin) * value;

		// Min included, max excluded; equal bounds give min.
		public static int Range(int iMin, int iMax)
		{
			if (iMin < iMax)
			{
				return m_Random.Next(iMin, iMax);
			}
			return iMin > iMax ? iMin - m_Random.Next(0, iMin - iMax) : iMin;
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					// A point drawn in the cube until it lies inside the ball (and not at its centre).
					Vector3 vPoint = new Vector3(Range(-1.0f, 1.0f), Range(-1.0f, 1.0f), Range(-1.0f, 1.0f));
					float fMag = vPoint.magnitude;
					if (vPoint.sqrMagnitude <= 1.0f && fMag > 1e-4f)
					{
						return vPoint / fMag;
					}
				}
			}
		}
	}
}
