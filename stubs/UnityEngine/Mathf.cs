// A plain stand-in for the engine's Mathf and Random; not the engine itself.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180.0f;
		public const float Rad2Deg = 180.0f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float fValue) => Math.Abs(fValue);
		public static int Abs(int iValue) => Math.Abs(iValue);
		public static float Min(float fA, float fB) => fA < fB ? fA : fB;
		public static int Min(int iA, int iB) => iA < iB ? iA : iB;
		public static float Max(float fA, float fB) => fA > fB ? fA : fB;
		public static int Max(int iA, int iB) => iA > iB ? iA : iB;

		public static float Min(params float[] afValues)
		{
			float fResult = afValues.Length > 0 ? afValues[0] : 0.0f;
			foreach (float fValue in afValues)
			{
				fResult = Min(fResult, fValue);
			}
			return fResult;
		}

		public static int Min(params int[] aiValues)
		{
			int iResult = aiValues.Length > 0 ? aiValues[0] : 0;
			foreach (int iValue in aiValues)
			{
				iResult = Min(iResult, iValue);
			}
			return iResult;
		}

		public static float Max(params float[] afValues)
		{
			float fResult = afValues.Length > 0 ? afValues[0] : 0.0f;
			foreach (float fValue in afValues)
			{
				fResult = Max(fResult, fValue);
			}
			return fResult;
		}

		public static int Max(params int[] aiValues)
		{
			int iResult = aiValues.Length > 0 ? aiValues[0] : 0;
			foreach (int iValue in aiValues)
			{
				iResult = Max(iResult, iValue);
			}
			return iResult;
		}

		public static float Clamp(float fValue, float fMin, float fMax) => fValue < fMin ? fMin : (fValue > fMax ? fMax : fValue);
		public static int Clamp(int iValue, int iMin, int iMax) => iValue < iMin ? iMin : (iValue > iMax ? iMax : iValue);
		public static float Clamp01(float fValue) => Clamp(fValue, 0.0f, 1.0f);
		public static float Lerp(float fA, float fB, float fT) => fA + (fB - fA) * Clamp01(fT);

		public static float Sin(float fValue) => (float)Math.Sin(fValue);
		public static float Cos(float fValue) => (float)Math.Cos(fValue);
		public static float Tan(float fValue) => (float)Math.Tan(fValue);
		public static float Asin(float fValue) => (float)Math.Asin(fValue);
		public static float Acos(float fValue) => (float)Math.Acos(fValue);
		public static float Atan(float fValue) => (float)Math.Atan(fValue);
		public static float Atan2(float fY, float fX) => (float)Math.Atan2(fY, fX);
		public static float Sqrt(float fValue) => (float)Math.Sqrt(fValue);
		public static float Pow(float fValue, float fPower) => (float)Math.Pow(fValue, fPower);
		public static float Sign(float fValue) => fValue >= 0.0f ? 1.0f : -1.0f;
		public static float Floor(float fValue) => (float)Math.Floor(fValue);
		public static int FloorToInt(float fValue) => (int)Math.Floor(fValue);
		public static int RoundToInt(float fValue) => (int)Math.Round(fValue);

		public static bool Approximately(float fA, float fB)
		{
			return Math.Abs(fB - fA) < Math.Max(1e-6f * Math.Max(Math.Abs(fA), Math.Abs(fB)), Epsilon * 8.0f);
		}
	}

	public static class Random
	{
		static System.Random m_Random = new System.Random();

		// Stand-in seeding, so a test can repeat a run.
		public static void InitState(int iSeed)
		{
			m_Random = new System.Random(iSeed);
		}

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

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 vPoint = new Vector3(Range(-1.0f, 1.0f), Range(-1.0f, 1.0f), Range(-1.0f, 1.0f));
					if (vPoint.sqrMagnitude <= 1.0f)
					{
						return vPoint;
					}
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 vPoint = insideUnitSphere;
					float fMag = vPoint.magnitude;
					if (fMag > 1e-4f)
					{
						return vPoint / fMag;
					}
				}
			}
		}
	}
}
