// Stand-in for the Unity engine: Component and Behaviour (forwarders to the GameObject, Unity 4 shortcuts).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		// Unity 4 shortcuts
		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
		public Camera camera { get { return go.GetComponent<Camera>(); } }
		public HingeJoint hingeJoint { get { return go.GetComponent<HingeJoint>(); } }
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour mb) Host.Refresh(mb);
			}
		}
		internal void SetEnabledRaw(bool value) { on = value; }
		public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }
	}
}
