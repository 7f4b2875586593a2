using UnityEngine;

public class TestLOD : MonoBehaviour
{
    // Use this for initialization
	void Start ()
    {
        // The cap applies to every shader globally, not just this object's.
        Shader.globalMaximumLOD = 2;
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
