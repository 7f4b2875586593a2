using UnityEngine;

/// <summary>
/// Marks a level preview shown in the main menu's level view.
/// </summary>
public class LevelDisplay : MonoBehaviour
{
}
