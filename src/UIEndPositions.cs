using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The standings on the end screen: the rows around the player, and a row for the winner when the
/// winner is not among them.
/// </summary>
public class UIEndPositions : MonoBehaviour
{
	public UIEndPositionItem[] rows;
	public UIEndPositionItem first;

	public Material highlightMaterialPositions;
	public Material highlightMaterialScores;

	[NonSerialized]
	public List<UIEndPositionItem> item;

	void Awake()
	{
		item = new List<UIEndPositionItem>(rows);
	}
}
