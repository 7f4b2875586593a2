/*
 * Uses the first contact only. Unless this collider is on layer 8, 11 or 29, it sets Damage on the
 * owner registered for the other collider in TrickMachineOwner.Library.
 */
using UnityEngine;

public class TrickCollision : MonoBehaviour
{
    public float trickMultiplier = 1;

    public void OnCollisionEnter(Collision collision)
    {
        ContactPoint point = collision.contacts[0];
        if (point.thisCollider.gameObject.layer != 29 && point.thisCollider.gameObject.layer != 11
            && point.thisCollider.gameObject.layer != 8)
        {
            if (TrickMachineOwner.Library.ContainsKey(point.otherCollider))
            {
                if (TrickMachineOwner.Library[point.otherCollider] != null && TrickSettings.Instance != null)
                {
                    // Amount is relative speed times damageMultiplier times trickMultiplier, for
                    // example 5 × 2 × 1.5 = 15, and this component is passed as the source.
                    TrickMachineOwner.Library[point.otherCollider].Damage.Set(collision.relativeVelocity.magnitude * TrickSettings.Instance.damageMultiplier * trickMultiplier, this);
                }
            }
        }
    }
}
