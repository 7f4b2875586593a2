// Stand-in for the EZ GUI plug-in: SpriteText, a text label. Nothing is drawn; it keeps its text, anchor, colour,
// size and whether it is hidden (hiding turns its renderer off).
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center
	}

	public string text = "";
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Color color = Color.white;
	public float characterSize = 1f;
	bool hidden;

	public string Text
	{
		get { return text; }
		set
		{
			text = value ?? "";
			CalcSize();
		}
	}

	// The size of the text block, in characterSize units per character and line.
	public float TotalWidth { get; private set; }
	public float BaseHeight { get; private set; }

	public void CalcSize()
	{
		string[] lines = (text ?? "").Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Math.Max(longest, line.Length);
		TotalWidth = longest * characterSize;
		BaseHeight = lines.Length * characterSize;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	public void Hide(bool tf)
	{
		hidden = tf;
		if (renderer != null)
			renderer.enabled = !tf;
	}

	public void SetColor(Color c)
	{
		color = c;
	}
}
