using UnityEngine;

public static class Texture2DExtensions
{
	/// <summary>
	/// True for the 8×8 question-mark texture a download gives when its data is not an image.
	/// </summary>
	public static bool isBogus(this Texture2D texture)
	{
		return texture == null || (texture.width == 8 && texture.height == 8);
	}
}
