using UnityEngine;

/// <summary>
/// The orthographic camera the menus are drawn with; a scene object.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UICameraOrtho : MonoBehaviour
{
	public static UICameraOrtho Instance;

	void Awake()
	{
		Instance = this;
	}
}
