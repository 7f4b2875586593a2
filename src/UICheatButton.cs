/*
 * Holds a button with its description text, price text and integer product identifier.
 */
using UnityEngine;

public class UICheatButton : MonoBehaviour
{
	public SpriteText description;
	public SpriteText price;
	public UIButton button;
	public int    productIdentifier;
	
}
