// A plain stand-in for the engine's Component, Behaviour and MonoBehaviour; not the engine.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		internal override string GetName() { return (object)m_GameObject == null ? base.GetName() : m_GameObject.name; }
		internal override void SetName(string sName) { m_GameObject.name = sName; }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// A Transform goes only with its game object.
		internal override void DestroyNow()
		{
			if (!(this is Transform))
			{
				Remove();
			}
		}

		internal void Remove()
		{
			if (m_IsDestroyed)
			{
				return;
			}
			m_IsDestroyed = true;
			m_GameObject.m_Components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		/// <summary>
		/// Only stores the flag; unlike Unity, turning it on or off sends no OnEnable or OnDisable
		/// to a script.
		/// </summary>
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Started;
	}
}
