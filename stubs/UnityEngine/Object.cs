// A plain stand-in for the engine's Object base class; not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int m_NextInstanceID = 1;
		int m_InstanceID = m_NextInstanceID++;
		string m_ObjectName = "";
		internal bool m_IsDestroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_ObjectName; }
		internal virtual void SetName(string sName) { m_ObjectName = sName; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object rOther)
		{
			if (rOther != null && !(rOther is Object))
			{
				return false;
			}
			return this == (Object)rOther;
		}

		// A destroyed object compares equal to null and is false, as in the engine.
		public static bool operator ==(Object rA, Object rB)
		{
			bool bNullA = (object)rA == null || rA.m_IsDestroyed;
			bool bNullB = (object)rB == null || rB.m_IsDestroyed;
			return (bNullA || bNullB) ? bNullA == bNullB : ReferenceEquals(rA, rB);
		}

		public static bool operator !=(Object rA, Object rB) { return !(rA == rB); }
		public static implicit operator bool(Object rObject) { return rObject != null; }

		/// <summary>
		/// Only a GameObject or a Component can be cloned here, since any other Object, such as a
		/// Material or a Mesh, makes StandIn.Clone throw ArgumentException, while the engine clones
		/// those too.
		/// </summary>
		public static Object Instantiate(Object rOriginal) { return StandIn.Clone(rOriginal); }

		public static Object Instantiate(Object rOriginal, Vector3 vPosition, Quaternion qRotation)
		{
			Object rClone = StandIn.Clone(rOriginal);
			Transform rRoot = rClone is GameObject ? ((GameObject)rClone).transform.root : ((Component)rClone).transform.root;
			rRoot.position = vPosition;
			rRoot.rotation = qRotation;
			return rClone;
		}

		public static T Instantiate<T>(T rOriginal) where T : Object { return (T)Instantiate((Object)rOriginal); }

		public static T Instantiate<T>(T rOriginal, Vector3 vPosition, Quaternion qRotation) where T : Object
		{
			return (T)Instantiate((Object)rOriginal, vPosition, qRotation);
		}

		// Takes effect at the end of the frame (StandIn.RunFrame).
		public static void Destroy(Object rObject)
		{
			if (rObject != null)
			{
				StandIn.m_PendingDestroys.Add(rObject);
			}
		}

		internal virtual void DestroyNow() { m_IsDestroyed = true; }

		// Live, non-template objects on active game objects; the array's runtime type is tType[].
		public static Object[] FindObjectsOfType(Type tType)
		{
			List<Object> aFound = new List<Object>();
			foreach (GameObject rObject in StandIn.m_Objects)
			{
				if (!rObject.IsLive || !rObject.activeInHierarchy)
				{
					continue;
				}
				if (tType.IsInstanceOfType(rObject))
				{
					aFound.Add(rObject);
				}
				foreach (Component rComponent in rObject.m_Components)
				{
					if (tType.IsInstanceOfType(rComponent))
					{
						aFound.Add(rComponent);
					}
				}
			}
			Array aResult = Array.CreateInstance(tType, aFound.Count);
			for (int iIndex = 0; iIndex < aFound.Count; ++iIndex)
			{
				aResult.SetValue(aFound[iIndex], iIndex);
			}
			return (Object[])aResult;
		}
	}
}
