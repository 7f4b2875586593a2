// Stand-in for the Unity engine: GameObject (components, activation, tags, layers, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, building;
		bool selfActive = true;
		Transform tr;

		public GameObject(string name) : this(name, false) { Host.Register(this); }
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			base.name = name;
			isAsset = asset;
			building = asset;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		/// <summary>
		/// Any string is accepted, unlike Unity, which throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any number is stored, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parentT)
					if (!t.go.selfActive) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			Host.RefreshHierarchy(this);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !building) Host.AddBehaviour(mb);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>() { return (T[])Collect(typeof(T), false, true); }
		public Component GetComponentInChildren(Type type)
		{
			var a = Collect(type, true, false);
			return a.Length > 0 ? (Component)a.GetValue(0) : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() { return (T[])Collect(typeof(T), true, false); }
		Array Collect(Type type, bool children, bool includeInactive)
		{
			var list = new List<object>();
			CollectInto(type, children, includeInactive, list);
			Type et = typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			Array arr = Array.CreateInstance(type.IsInterface ? type : et, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return arr;
		}
		void CollectInto(Type type, bool children, bool includeInactive, List<object> list)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (type.IsInstanceOfType(c)) list.Add(c);
			if (children) foreach (Transform t in tr.ChildList()) t.go.CollectInto(type, true, includeInactive, list);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in Host.Objects())
					if (g.transform.parentT == null && g.name == parts[0] && g.activeInHierarchy)
					{
						Transform t = g.transform.Find(parts[1]);
						if (t != null && t.go.activeInHierarchy) return t.go;
					}
				return null;
			}
			foreach (GameObject g in Host.Objects()) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
