/*
 * Applies quadratic air drag to a rigidbody each physics step once Initialise supplies the body
 * and finds the CarController; DeInitialise or destruction stops it.
 */
using UnityEngine;


public class AerodynamicResistance : MonoBehaviour
{
    public float Cx = 0.3f;
    public float Area = 1.858f; // 0.325716*0.6096*9.362
    const float rho = 1.2041f;
    public float dragForce;
    Rigidbody body;
    Transform mytransform;
    CarController carController;
    bool initialised = false;

    public void Initialise(Rigidbody rBody)
    {
		body = rBody;
		mytransform = transform;
		carController = GetComponent<CarController>();
		initialised = true;
    }

    void OnDestroy()
    {
        initialised = false;
    }

    public void DeInitialise()
    {
        OnDestroy();
    }

    void FixedUpdate()
    {
        if (!initialised)
            return;
        // Squared speeds at or below 0.001 count as stopped and give zero drag.
        if (body.velocity.sqrMagnitude <= 0.001f)
            dragForce = 0;
        else
            dragForce = (0.5f * Cx) * (Area) * (rho) * (body.velocity.sqrMagnitude);
        if(!carController.inputController.IsBase)
            body.AddForce(-dragForce * Mathf.Sign(Vector3.Dot(body.velocity, mytransform.forward)) * mytransform.forward);
    }
}
