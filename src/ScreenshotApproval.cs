using UnityEngine;

/// <summary>
/// Holds the name the Approval tool gives the screenshot of the truck on show.
/// </summary>
public class ScreenshotApproval : MonoBehaviour
{
	public string truckName;
}
