// A plain stand-in for the engine's colliders (ray tests only, no physics); not the engine.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The ray is taken into the object's space; the hit comes back in world space and units.
		public bool Raycast(Ray rRay, out RaycastHit rHit, float fMaxDistance)
		{
			rHit = new RaycastHit();
			if (!m_Enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			Matrix4x4 mWorldToLocal = transform.worldToLocalMatrix;
			Vector3 vOrigin = mWorldToLocal.MultiplyPoint3x4(rRay.origin);
			Vector3 vDirection = mWorldToLocal.MultiplyVector(rRay.direction);
			float fDistance;
			int iAxis;
			float fSign;
			if (!HitLocal(vOrigin, vDirection, out fDistance, out iAxis, out fSign) || fDistance > fMaxDistance)
			{
				return false;
			}
			// Normals go back with the inverse transpose: a row of the world-to-local matrix.
			Vector3 vNormal = new Vector3(mWorldToLocal[iAxis, 0], mWorldToLocal[iAxis, 1], mWorldToLocal[iAxis, 2]) * fSign;
			rHit.point = rRay.GetPoint(fDistance);
			rHit.distance = fDistance;
			rHit.normal = vNormal.normalized;
			return true;
		}

		// Distance along the local ray to the entry point, the axis of the face hit and its side.
		internal virtual bool HitLocal(Vector3 vOrigin, Vector3 vDirection, out float fDistance, out int iAxis, out float fSign)
		{
			fDistance = 0.0f;
			iAxis = 0;
			fSign = 1.0f;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		// Slab test; a ray starting inside the box or pointing away from it misses, as in the engine.
		internal override bool HitLocal(Vector3 vOrigin, Vector3 vDirection, out float fDistance, out int iAxis, out float fSign)
		{
			float[] afOrigin = { vOrigin.x, vOrigin.y, vOrigin.z };
			float[] afDirection = { vDirection.x, vDirection.y, vDirection.z };
			float[] afCenter = { m_Center.x, m_Center.y, m_Center.z };
			float[] afHalf = { Math.Abs(m_Size.x) * 0.5f, Math.Abs(m_Size.y) * 0.5f, Math.Abs(m_Size.z) * 0.5f };
			float fNear = float.NegativeInfinity;
			float fFar = float.PositiveInfinity;
			iAxis = 0;
			fSign = 1.0f;
			fDistance = 0.0f;
			for (int iIndex = 0; iIndex < 3; ++iIndex)
			{
				float fMin = afCenter[iIndex] - afHalf[iIndex];
				float fMax = afCenter[iIndex] + afHalf[iIndex];
				if (Math.Abs(afDirection[iIndex]) < 1e-12f)
				{
					if (afOrigin[iIndex] < fMin || afOrigin[iIndex] > fMax)
					{
						return false;
					}
					continue;
				}
				float fT1 = (fMin - afOrigin[iIndex]) / afDirection[iIndex];
				float fT2 = (fMax - afOrigin[iIndex]) / afDirection[iIndex];
				if (fT1 > fT2)
				{
					float fSwap = fT1;
					fT1 = fT2;
					fT2 = fSwap;
				}
				if (fT1 > fNear)
				{
					fNear = fT1;
					iAxis = iIndex;
					fSign = afDirection[iIndex] > 0.0f ? -1.0f : 1.0f;
				}
				fFar = Math.Min(fFar, fT2);
				if (fNear > fFar)
				{
					return false;
				}
			}
			fDistance = fNear;
			return fNear >= 0.0f && !float.IsInfinity(fNear);
		}
	}
}
