using GameEntities;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Automates the process of generating approval screenshots for store submissions.
/// Uses the selected upgrade to take screenshots of trucks
/// </summary>
public class Approval : MonoBehaviour
{
    private TruckInfo[] trucks = null; // Holds all the trucks in the database
    private lint selectedTruck;
    private bool loadTruck;

    /// <summary>
    /// Set this value to the index of the truck upgrade to apply
    /// </summary>
    public UpgradeIndex upgradeIndex;

    /// <summary>
    /// Set the display name (used as filename for screenshot) here
    /// </summary>
    public ScreenshotApproval approval;

    /// <summary>
    /// Truck shadow colour
    /// </summary>
    public Color shadowColor;

    private void Awake()
    {
        DatabaseAssets.Apply();
        QualitySettings.SetQualityLevel(2);

        // Database setup
        Database.Open(null);
        Database.Trucks(out trucks);
        selectedTruck = new lint(0, trucks.GetUpperBound(0));
        // Starting true makes the first Update spawn a truck.
        loadTruck = true;
    }

    private void Update()
    {
        // This is applied every frame so inspector edits to the colour show immediately.
        Shader.SetGlobalColor("_ShadowColor", shadowColor);

        // Switch trucks
        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            selectedTruck.Previous();
            loadTruck = true;
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            selectedTruck.Next();
            loadTruck = true;
        }

        // Load Truck if updated
        if (loadTruck)
        {
            // This is set on every load so the screenshot file name always matches the truck on
            // screen. Trucks that share a display name write to the same file.
            approval.truckName = trucks[selectedTruck.Value].displayName;
            // Clearing first keeps only one truck in the scene.
            Generator.Trucks.ClearAll();
            var truck = Generator.Trucks.Create("truck", trucks[selectedTruck.Value], transform.position, transform.rotation, null, 0);
            UpgradeInfo[] upgrades;
            Database.Upgrades((int)upgradeIndex, out upgrades);
            truck.TruckUpgrades.Initialise(true, upgrades);
            truck.purchaseRope.gameObject.SetActive(false);
            loadTruck = false;
        }

        // Respond to the 1-4 keys and take screenshots
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            StartCoroutine(Screenshot(1));
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            StartCoroutine(Screenshot(2));
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            StartCoroutine(Screenshot(3));
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            StartCoroutine(Screenshot(4));
        }
    }

    private IEnumerator Screenshot(int superSize = 1)
    {
        if (!Directory.Exists("Screenshots"))
            Directory.CreateDirectory("Screenshots");
        var file = Path.Combine("Screenshots", string.Format("{0}.png", approval.truckName));
        // This is captured before the capture call so the check and the log resolve the same
        // relative path.
        var currentDir = Directory.GetCurrentDirectory();
        // CaptureScreenshot only writes the file later, so the coroutine polls every frame until
        // it appears. The path is relative, so the check has to use the working directory taken
        // above.
        Application.CaptureScreenshot(file, superSize);
        while (!File.Exists(Path.Combine(currentDir, file))) yield return null;
        Debug.Log("Captured screenshot: " + Path.Combine(currentDir, file));
    }
}
