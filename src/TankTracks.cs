/*
 * Scrolls the tracks texture horizontally by the body's local forward speed.
 */
using UnityEngine;

public class TankTracks : MonoBehaviour
{
    public MeshRenderer tracks;
    Rigidbody body;
    Vector2 position;

    void Update()
    {
        if (body == null)
        {
            body = GetComponent<Rigidbody>();
        }

        if (body != null)
        {
            float forwardSpeed = transform.InverseTransformDirection(body.velocity).z;

            // At 10 units per second forward, the offset grows by 0.25 per second; reversing
            // scrolls it back.
            position.x += forwardSpeed * 0.025f * Time.deltaTime;

            tracks.material.SetTextureOffset("_MainTex", position);
        }
    }
}
