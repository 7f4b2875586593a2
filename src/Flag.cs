using UnityEngine;

public class Flag : MonoBehaviour {
	Rigidbody body;

	void Start () {
		//search up the heirarchy for first rigidbody
		for(Transform tx = transform; body==null && tx!=null; tx = tx.parent){
			body = tx.GetComponent<Rigidbody>();
		}

		gameObject.AddComponent<Rigidbody>();
		gameObject.AddComponent<HingeJoint>();

		hingeJoint.axis = new Vector3(0,1.0f, 0.05f); //randomly determined
		// If no ancestor has a Rigidbody this stays null, and the hinge attaches to the fixed
		// world.
		hingeJoint.connectedBody = body;
	}
}
