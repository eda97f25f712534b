// A plain stand-in for the engine's GameObject; not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Template;
		Transform m_Transform;

		public GameObject(string sName)
		{
			name = sName;
			m_Transform = new Transform();
			Attach(m_Transform);
			StandIn.m_Objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }

		// Not destroyed and not under a template made by StandIn.CreatePrefab.
		internal bool IsLive { get { return !m_IsDestroyed && !m_Transform.root.gameObject.m_Template; } }

		/// <summary>
		/// Only pending Awake calls follow here; unlike Unity, no OnEnable or OnDisable is sent,
		/// whichever way the flag goes.
		/// </summary>
		public void SetActive(bool bActive)
		{
			m_ActiveSelf = bActive;
			AwakeTree();
		}

		internal void Attach(Component rComponent)
		{
			rComponent.m_GameObject = this;
			m_Components.Add(rComponent);
			if (rComponent is MonoBehaviour)
			{
				StandIn.m_Behaviours.Add((MonoBehaviour)rComponent);
			}
		}

		// Awake for the behaviours not yet awoken, in hierarchy order, when live and active.
		internal void AwakeTree()
		{
			if (!IsLive || !activeInHierarchy)
			{
				return;
			}
			foreach (Component rComponent in m_Components.ToArray())
			{
				MonoBehaviour rBehaviour = rComponent as MonoBehaviour;
				if ((object)rBehaviour != null && !rBehaviour.m_Awoken && !rBehaviour.m_IsDestroyed && activeInHierarchy)
				{
					rBehaviour.m_Awoken = true;
					StandIn.Send(rBehaviour, "Awake");
				}
			}
			for (int iChild = 0; iChild < m_Transform.childCount; ++iChild)
			{
				m_Transform.GetChild(iChild).gameObject.AwakeTree();
			}
		}

		public Component AddComponent(Type tType)
		{
			Component rComponent = (Component)Activator.CreateInstance(tType, true);
			Attach(rComponent);
			AwakeTree();
			return rComponent;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type tType)
		{
			foreach (Component rComponent in m_Components)
			{
				if (tType.IsInstanceOfType(rComponent))
				{
					return rComponent;
				}
			}
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		/// <summary>
		/// Removes children, then components, and sends nothing: unlike Unity, no OnDisable or
		/// OnDestroy reaches the removed behaviours.
		/// </summary>
		internal override void DestroyNow()
		{
			if (m_IsDestroyed)
			{
				return;
			}
			foreach (Transform rChild in m_Transform.m_Children.ToArray())
			{
				rChild.gameObject.DestroyNow();
			}
			foreach (Component rComponent in m_Components.ToArray())
			{
				rComponent.Remove();
			}
			m_Transform.Detach();
			m_IsDestroyed = true;
		}
	}
}
