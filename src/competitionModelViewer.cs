/*
 * Shows IMGUI controls for a chassis colour and applies the chosen red, green and blue values to
 * the _Color of chassisMaterial whenever one changes. It can also load a texture from a local file
 * onto the same material.
 */
using UnityEngine;
using System.Collections;



public class CompetitionModelViewer : MonoBehaviour {
	public Material chassisMaterial;
	/// <summary>
	/// Channel values from 0 to 255; the prev fields hold the values from the start of the current
	/// OnGUI pass so that a change can be detected.
	/// </summary>
	private int r = 0;
	private int g = 0;
	private int b = 0;
    private int prevR = 0;
    private int prevG = 0;
    private int prevB = 0;
	
	// Use this for initialization
	void Start () {
	}
	
	public IEnumerator GetFileName (string fileName)
	{
		if(fileName.Length>0){
			WWW res = new WWW("file://"+fileName);	
			yield return res;
			chassisMaterial.mainTexture = res.texture;
		}
	}
	void OnGUI(){
        prevR = r;
        prevG = g;
        prevB = b;
		GUI.Label(new Rect(25,25,100,30),"Chassis Colour");
		
		GUI.Label(new Rect(25,50,100,30),"Red");
		GUI.Label(new Rect(25,75,100,30),"Green");
		GUI.Label(new Rect(25,100,100,30),"Blue");
		
		// With size 1 on a 0–256 range, the bar's value stays between 0 and 255.
		r = Mathf.CeilToInt(GUI.HorizontalScrollbar(new Rect(75,50,100,30),r,1.0f, 0.0f, 256.0f));
		g = Mathf.CeilToInt(GUI.HorizontalScrollbar(new Rect(75,75,100,30),g,1.0f, 0.0f, 256.0f));
		b = Mathf.CeilToInt(GUI.HorizontalScrollbar(new Rect(75,100,100,30),b,1.0f, 0.0f, 256.0f));
		
		// The text field can overwrite the bar's value; text that is not a number makes TryParse
		// set the channel to 0.
		int.TryParse(GUI.TextArea(new Rect(185,50,40,20),r.ToString()),out r);
		int.TryParse(GUI.TextArea(new Rect(185,75,40,20),g.ToString()),out g);
		int.TryParse(GUI.TextArea(new Rect(185,100,40,20),b.ToString()),out b);	

		//Open skin
		if(GUI.Button(new Rect(25,150,100,30), new GUIContent("Open Skin"))){
			Application.ExternalCall("GetFileName");
        }
        // Only a change since the start of this pass updates the material.
        if (r != prevR || g != prevG || b != prevB)
        {
            updateChassis();
        }
	}

    private void updateChassis()
    {
        // Maps 0–255 to 0–1; for example, 128 becomes about 0.502.
        float rr = r == 0 ? 0 : r / 255f;
        float gg = g == 0 ? 0 : g / 255f;
        float bb = b == 0 ? 0 : b / 255f;

        Debug.Log(rr);

        this.chassisMaterial.SetColor("_Color", new Color(rr, gg, bb));
    }
}
