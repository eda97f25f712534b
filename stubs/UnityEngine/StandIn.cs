// A plain stand-in for the engine's frame loop and object registry; not the engine. Stand-in-only
// API: CreatePrefab, RunFrame and Reset, which the start and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class StandIn
	{
		internal static List<GameObject> m_Objects = new List<GameObject>();
		internal static List<MonoBehaviour> m_Behaviours = new List<MonoBehaviour>();
		internal static List<Object> m_PendingDestroys = new List<Object>();
		static Dictionary<(Type, string), MethodInfo> m_Messages = new Dictionary<(Type, string), MethodInfo>();
		static float m_FixedAccumulator;
		const BindingFlags kDeclared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// A template: it and everything under it get no lifecycle and are not found; clones are live.
		public static GameObject CreatePrefab(string sName)
		{
			GameObject rObject = new GameObject(sName);
			rObject.m_Template = true;
			return rObject;
		}

		public static void RunFrame(float fDeltaTime)
		{
			Time.time += fDeltaTime;
			m_FixedAccumulator += fDeltaTime;
			// There is no cap on fixed steps per frame, so a long frame runs every accumulated
			// step, where the engine stops at Time.maximumDeltaTime.
			while (Time.fixedDeltaTime > 0.0f && m_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				m_FixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour rBehaviour in m_Behaviours.ToArray())
				{
					if (IsRunning(rBehaviour))
					{
						StartOnce(rBehaviour);
						Send(rBehaviour, "FixedUpdate");
					}
				}
			}
			Time.deltaTime = fDeltaTime;
			MonoBehaviour[] aBehaviours = m_Behaviours.ToArray();
			foreach (MonoBehaviour rBehaviour in aBehaviours)
			{
				if (IsRunning(rBehaviour))
				{
					StartOnce(rBehaviour);
				}
			}
			foreach (MonoBehaviour rBehaviour in aBehaviours)
			{
				if (IsRunning(rBehaviour) && rBehaviour.m_Started)
				{
					Send(rBehaviour, "Update");
				}
			}
			// No LateUpdate is sent, where the engine calls it on every running behaviour after
			// all Update calls.
			foreach (MonoBehaviour rBehaviour in m_Behaviours.ToArray())
			{
				Camera rCamera = IsRunning(rBehaviour) ? rBehaviour.GetComponent<Camera>() : null;
				if (rCamera != null && rCamera.enabled)
				{
					Send(rBehaviour, "OnPreCull");
				}
			}
			for (int iIndex = 0; iIndex < m_PendingDestroys.Count; ++iIndex)
			{
				m_PendingDestroys[iIndex].DestroyNow();
			}
			m_PendingDestroys.Clear();
			m_Objects.RemoveAll(rObject => rObject.m_IsDestroyed);
			m_Behaviours.RemoveAll(rBehaviour => rBehaviour.m_IsDestroyed);
			Input.EndFrame();
		}

		// Destroys every object at once (no messages) and clears input, time and globals.
		public static void Reset()
		{
			foreach (GameObject rObject in m_Objects)
			{
				rObject.m_IsDestroyed = true;
				foreach (Component rComponent in rObject.m_Components)
				{
					rComponent.m_IsDestroyed = true;
				}
			}
			m_Objects.Clear();
			m_Behaviours.Clear();
			m_PendingDestroys.Clear();
			m_FixedAccumulator = 0.0f;
			Time.Reset();
			Input.Reset();
			RenderSettings.Reset();
			Shader.Reset();
		}

		static bool IsRunning(MonoBehaviour rBehaviour)
		{
			return rBehaviour.m_Awoken && !rBehaviour.m_IsDestroyed && rBehaviour.enabled && rBehaviour.gameObject.activeInHierarchy && rBehaviour.gameObject.IsLive;
		}

		static void StartOnce(MonoBehaviour rBehaviour)
		{
			if (!rBehaviour.m_Started)
			{
				rBehaviour.m_Started = true;
				Send(rBehaviour, "Start");
			}
		}

		// Calls the parameterless message of the most derived type that declares it; script
		// exceptions propagate unwrapped.
		internal static void Send(MonoBehaviour rBehaviour, string sMessage)
		{
			MethodInfo rMethod;
			if (!m_Messages.TryGetValue((rBehaviour.GetType(), sMessage), out rMethod))
			{
				for (Type tType = rBehaviour.GetType(); rMethod == null && tType != typeof(MonoBehaviour); tType = tType.BaseType)
				{
					rMethod = tType.GetMethod(sMessage, kDeclared, null, Type.EmptyTypes, null);
				}
				m_Messages[(rBehaviour.GetType(), sMessage)] = rMethod;
			}
			if (rMethod != null)
			{
				// A script exception stops the whole frame here, where the engine logs it and goes
				// on with the next script. A message that returns IEnumerator, such as a coroutine
				// Start, only creates its enumerator, so its body never runs, where the engine
				// runs it as a coroutine.
				rMethod.Invoke(rBehaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}

		// Instantiate: clones the hierarchy of a GameObject or of a Component's GameObject, copies
		// the components' fields, then awakes the clones.
		internal static Object Clone(Object rOriginal)
		{
			GameObject rSource = rOriginal is Component ? ((Component)rOriginal).gameObject : rOriginal as GameObject;
			if ((object)rSource == null)
			{
				throw new ArgumentException("Instantiate takes a GameObject or a Component");
			}
			Dictionary<Object, Object> rMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject rClone = CloneTree(rSource, null, rMap);
			rClone.name = rSource.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> rPair in rMap)
			{
				if (rPair.Key is Component && !(rPair.Key is Transform))
				{
					CopyFields(rPair.Key, rPair.Value, rMap);
				}
			}
			rClone.AwakeTree();
			return rMap[rOriginal];
		}

		static GameObject CloneTree(GameObject rSource, Transform rParent, Dictionary<Object, Object> rMap)
		{
			GameObject rClone = new GameObject(rSource.name);
			rClone.m_ActiveSelf = rSource.m_ActiveSelf;
			rClone.transform.Link(rParent);
			rClone.transform.m_LocalPosition = rSource.transform.m_LocalPosition;
			rClone.transform.m_LocalRotation = rSource.transform.m_LocalRotation;
			rClone.transform.m_LocalScale = rSource.transform.m_LocalScale;
			rMap[rSource] = rClone;
			foreach (Component rComponent in rSource.m_Components)
			{
				if (rComponent is Transform)
				{
					rMap[rComponent] = rClone.transform;
					continue;
				}
				Component rNew = (Component)Activator.CreateInstance(rComponent.GetType(), true);
				rClone.Attach(rNew);
				rMap[rComponent] = rNew;
			}
			foreach (Transform rChild in rSource.transform.m_Children)
			{
				CloneTree(rChild.gameObject, rClone.transform, rMap);
			}
			return rClone;
		}

		// Engine types (this assembly): every field below Component; script types: public and
		// [SerializeField] ones. Never [NonSerialized] or readonly ones, nor values of types that
		// are not serialized (those keep what the clone's own initializers gave).
		static void CopyFields(object rFrom, object rTo, Dictionary<Object, Object> rMap)
		{
			for (Type tType = rFrom.GetType(); tType != typeof(Component) && tType != typeof(object); tType = tType.BaseType)
			{
				foreach (FieldInfo rField in tType.GetFields(kDeclared))
				{
					if (rField.IsInitOnly || (rField.Attributes & FieldAttributes.NotSerialized) != 0)
					{
						continue;
					}
					if (tType.Assembly != typeof(StandIn).Assembly && !rField.IsPublic && !rField.IsDefined(typeof(SerializeField), false))
					{
						continue;
					}
					object rValue = rField.GetValue(rFrom);
					if (IsCopied(rValue == null ? rField.FieldType : rValue.GetType()))
					{
						// A null array, list or serializable class field stays null in the clone,
						// where the engine's serializer gives such a field an empty or new
						// instance.
						rField.SetValue(rTo, CopyValue(rValue, rMap));
					}
				}
			}
		}

		static bool IsCopied(Type tType)
		{
			return tType.IsValueType || tType == typeof(string) || typeof(Object).IsAssignableFrom(tType) || tType.IsArray
				|| (tType.IsGenericType && tType.GetGenericTypeDefinition() == typeof(List<>))
				|| ((tType.Attributes & TypeAttributes.Serializable) != 0 && tType.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(tType));
		}

		// References into the cloned hierarchy lead to the clones; arrays, lists and serializable
		// classes are copied deep; other values are shared.
		static object CopyValue(object rValue, Dictionary<Object, Object> rMap)
		{
			if (rValue is Object)
			{
				Object rClone;
				return rMap.TryGetValue((Object)rValue, out rClone) ? rClone : rValue;
			}
			if (rValue == null || rValue is string || rValue.GetType().IsValueType || !IsCopied(rValue.GetType()))
			{
				return rValue;
			}
			Type tType = rValue.GetType();
			Array aSource = rValue as Array;
			if (aSource != null)
			{
				Array aCopy = Array.CreateInstance(tType.GetElementType(), aSource.Length);
				for (int iIndex = 0; iIndex < aSource.Length; ++iIndex)
				{
					aCopy.SetValue(CopyValue(aSource.GetValue(iIndex), rMap), iIndex);
				}
				return aCopy;
			}
			if (rValue is IList)
			{
				IList rList = (IList)Activator.CreateInstance(tType);
				foreach (object rItem in (IList)rValue)
				{
					rList.Add(CopyValue(rItem, rMap));
				}
				return rList;
			}
			object rCopy = Activator.CreateInstance(tType, true);
			CopyFields(rValue, rCopy, rMap);
			return rCopy;
		}
	}
}
