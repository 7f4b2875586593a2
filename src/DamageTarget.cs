using UnityEngine;

/// <summary>
/// The targets a TrickCollision can damage: every collider of every truck in the scene, entered in
/// TrickMachineOwner.Library once the trucks are in place.
/// </summary>
public static class DamageTarget
{
	public static void PrepareAll()
	{
		Clear();
		foreach (TrickMachineOwner owner in (TrickMachineOwner[])Object.FindObjectsOfType(typeof(TrickMachineOwner)))
		{
			foreach (Collider collider in owner.transform.root.GetComponentsInChildren<Collider>())
			{
				TrickMachineOwner.Library[collider] = owner;
			}
		}
	}

	public static void Clear()
	{
		TrickMachineOwner.Library.Clear();
	}
}
