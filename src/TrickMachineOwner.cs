using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something that runs tricks and takes damage: a truck. Library maps every collider of every
/// owner to it (filled by DamageTarget.PrepareAll), so a TrickCollision can tell whose Damage to set.
/// </summary>
public class TrickMachineOwner : MonoBehaviour
{
	public static Dictionary<Collider, TrickMachineOwner> Library = new Dictionary<Collider, TrickMachineOwner>();
	public DamageController Damage = new DamageController();
}
