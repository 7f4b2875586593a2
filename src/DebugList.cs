using UnityEngine;

/// <summary>
/// Lists what is loaded, for memory checks.
/// </summary>
public static class DebugList
{
	/// <summary>
	/// Logs each loaded texture with its size, then their count.
	/// </summary>
	public static void Textures()
	{
		Object[] textures = Object.FindObjectsOfType(typeof(Texture));
		foreach (Texture texture in textures)
		{
			Debug.Log(texture.name + " " + texture.width + "x" + texture.height);
		}
		Debug.Log("Textures: " + textures.Length);
	}
}
