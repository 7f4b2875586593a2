using UnityEngine;

/// <summary>
/// A truck's name on the knockout board, with the truck it stands for.
/// </summary>
public class UIEndRoundItem : MonoBehaviour
{
	public SpriteText text;
	public int OID;
}
