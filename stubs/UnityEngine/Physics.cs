// Stand-in for the Unity engine: physics data holders (Rigidbody, Collider, HingeJoint, Collision); nothing is simulated.
namespace UnityEngine
{
	public enum ForceMode { Force = 0 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>Forces go to the physics engine, which is not simulated here.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class HingeJoint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
	}

	public struct ContactPoint
	{
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}
	public class Collision
	{
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
	}
}
