// A plain stand-in for the engine's Color and Color32; not the engine itself.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float fR, float fG, float fB, float fA)
		{
			r = fR;
			g = fG;
			b = fB;
			a = fA;
		}

		public Color(float fR, float fG, float fB) : this(fR, fG, fB, 1.0f)
		{
		}

		public static Color white => new Color(1.0f, 1.0f, 1.0f, 1.0f);
		public static Color black => new Color(0.0f, 0.0f, 0.0f, 1.0f);
		public static Color red => new Color(1.0f, 0.0f, 0.0f, 1.0f);
		public static Color blue => new Color(0.0f, 0.0f, 1.0f, 1.0f);

		public static Color Lerp(Color cA, Color cB, float fT)
		{
			fT = Mathf.Clamp01(fT);
			return new Color(cA.r + (cB.r - cA.r) * fT, cA.g + (cB.g - cA.g) * fT, cA.b + (cB.b - cA.b) * fT, cA.a + (cB.a - cA.a) * fT);
		}

		public static Color operator -(Color cA, Color cB) => new Color(cA.r - cB.r, cA.g - cB.g, cA.b - cB.b, cA.a - cB.a);

		public static implicit operator Color(Color32 cC) => new Color(cC.r / 255.0f, cC.g / 255.0f, cC.b / 255.0f, cC.a / 255.0f);
		public static implicit operator Color32(Color cC) => new Color32(ToByte(cC.r), ToByte(cC.g), ToByte(cC.b), ToByte(cC.a));

		static byte ToByte(float fValue) => (byte)Math.Round(Mathf.Clamp01(fValue) * 255.0f);

		public override bool Equals(object rOther) => rOther is Color cB && r.Equals(cB.r) && g.Equals(cB.g) && b.Equals(cB.b) && a.Equals(cB.a);
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte yR, byte yG, byte yB, byte yA)
		{
			r = yR;
			g = yG;
			b = yB;
			a = yA;
		}

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
	}
}
