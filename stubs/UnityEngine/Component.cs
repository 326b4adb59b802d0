// Plain stand-in for Unity's Component and Behaviour, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal static readonly List<Component> s_all = new List<Component>();

		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return (object)m_gameObject == null ? null : m_gameObject.m_transform; } }

		public override string name
		{
			get { return (object)m_gameObject == null ? m_name : m_gameObject.name; }
			set { if ((object)m_gameObject != null) m_gameObject.name = value; else m_name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		// enabled, and its GameObject active in the hierarchy (Behaviour overrides the first part)
		internal virtual bool IsEnabledInternal { get { return true; } }
		internal bool isActiveAndEnabledInternal { get { return !m_destroyed && (object)m_gameObject != null && IsEnabledInternal && m_gameObject.activeInHierarchy; } }

		// hooks for engine components (see Object.cs)
		internal virtual void OnEngineAdded() { }
		internal virtual void OnEngineRemoved() { }
		// called whenever isActiveAndEnabledInternal may have changed (activation, enabled, after AddComponent/Instantiate)
		internal virtual void OnEngineActivation() { }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }

		// Unity 4 shortcuts
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		internal override void DestroyNow()
		{
			Lifecycle.DestroyComponent(this);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		internal override bool IsEnabledInternal { get { return m_enabled; } }
	}
}
