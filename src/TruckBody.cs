using UnityEngine;

/// <summary>
/// The body of a truck, whose colliders are put on one layer.
/// </summary>
public class TruckBody : MonoBehaviour
{
	public void SetColliderLayers(int layer)
	{
		foreach (Transform part in GetComponentsInChildren<Transform>())
		{
			part.gameObject.layer = layer;
		}
	}
}
