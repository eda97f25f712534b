// A plain stand-in for the engine's Transform; not the engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>
		/// Here the scale is the component-wise product of the local scales and ignores rotation.
		/// Unity derives lossyScale from the full world matrix, so the two differ under a rotated
		/// parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set
			{
				if (value.sqrMagnitude > 0.0f)
				{
					rotation = Quaternion.LookRotation(value);
				}
			}
		}

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Transform parent { get { return m_Parent; } set { SetParent(value); } }

		public Transform root
		{
			get
			{
				Transform rRoot = this;
				while (rRoot.m_Parent != null)
				{
					rRoot = rRoot.m_Parent;
				}
				return rRoot;
			}
		}

		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// An out-of-range index throws the List's ArgumentOutOfRangeException here. Unity instead
		/// throws a UnityException ("Transform child out of bounds").
		/// </summary>
		public Transform GetChild(int iIndex) { return m_Children[iIndex]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		// The world position and rotation are kept, and the scale as far as an axis-aligned scale
		// can express it.
		void SetParent(Transform rParent)
		{
			Vector3 vPosition = position;
			Quaternion qRotation = rotation;
			Vector3 vScale = lossyScale;
			Link(rParent);
			position = vPosition;
			rotation = qRotation;
			m_LocalScale = m_Parent == null ? vScale : Divide(vScale, m_Parent.lossyScale);
			gameObject.AwakeTree();
		}

		internal void Link(Transform rParent)
		{
			Detach();
			if (rParent != null)
			{
				m_Parent = rParent;
				rParent.m_Children.Add(this);
			}
		}

		internal void Detach()
		{
			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = null;
		}

		public Vector3 TransformPoint(Vector3 vPoint)
		{
			Vector3 vInParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, vPoint);
			return m_Parent == null ? vInParent : m_Parent.TransformPoint(vInParent);
		}

		public Vector3 InverseTransformPoint(Vector3 vPoint)
		{
			Vector3 vInParent = m_Parent == null ? vPoint : m_Parent.InverseTransformPoint(vPoint);
			return Divide(Quaternion.Inverse(m_LocalRotation) * (vInParent - m_LocalPosition), m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 vDirection) { return rotation * vDirection; }

		public void LookAt(Vector3 vTarget)
		{
			Vector3 vDirection = vTarget - position;
			if (vDirection.sqrMagnitude > 0.0f)
			{
				rotation = Quaternion.LookRotation(vDirection);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 mLocal = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? mLocal : m_Parent.localToWorldMatrix * mLocal;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		// Component-wise division; a zero scale axis gives 0.
		static Vector3 Divide(Vector3 vA, Vector3 vB)
		{
			return new Vector3(vB.x != 0.0f ? vA.x / vB.x : 0.0f, vB.y != 0.0f ? vA.y / vB.y : 0.0f, vB.z != 0.0f ? vA.z / vB.z : 0.0f);
		}
	}
}
