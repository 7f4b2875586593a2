using UnityEngine;

/// <summary>
/// The point the main menu's championship view looks at; the menu finds it in the scene.
/// </summary>
public class CameraPivotChampionship : MonoBehaviour
{
}
