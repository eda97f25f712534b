// A plain stand-in for the engine's colliders (ray tests only, no physics); not the engine.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		// The ray is taken into the object's space; the hit comes back in world space and units.
		public bool Raycast(Ray rRay, out RaycastHit rHit, float fMaxDistance)
		{
			rHit = new RaycastHit();
			if (!gameObject.activeInHierarchy)
			{
				return false;
			}
			Matrix4x4 mWorldToLocal = transform.worldToLocalMatrix;
			Vector3 vOrigin = mWorldToLocal.MultiplyPoint3x4(rRay.origin);
			Vector3 vDirection = mWorldToLocal.MultiplyVector(rRay.direction);
			float fDistance;
			if (!HitLocal(vOrigin, vDirection, out fDistance) || fDistance > fMaxDistance)
			{
				return false;
			}
			rHit.point = rRay.GetPoint(fDistance);
			rHit.distance = fDistance;
			return true;
		}

		// Distance along the local ray to the entry point.
		internal virtual bool HitLocal(Vector3 vOrigin, Vector3 vDirection, out float fDistance)
		{
			fDistance = 0.0f;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Size = Vector3.one;

		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		// Slab test; a ray starting inside the box or pointing away from it misses, as in the engine.
		internal override bool HitLocal(Vector3 vOrigin, Vector3 vDirection, out float fDistance)
		{
			float[] afOrigin = { vOrigin.x, vOrigin.y, vOrigin.z };
			float[] afDirection = { vDirection.x, vDirection.y, vDirection.z };
			float[] afHalf = { Math.Abs(m_Size.x) * 0.5f, Math.Abs(m_Size.y) * 0.5f, Math.Abs(m_Size.z) * 0.5f };
			float fNear = float.NegativeInfinity;
			float fFar = float.PositiveInfinity;
			fDistance = 0.0f;
			for (int iIndex = 0; iIndex < 3; ++iIndex)
			{
				float fMin = -afHalf[iIndex];
				float fMax = afHalf[iIndex];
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
