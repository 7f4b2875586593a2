using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skid marks on the ground: the points where a wheel spun, the oldest dropped past MaxMarks.
/// </summary>
public static class Skidmarks
{
	const int MaxMarks = 256;
	public static List<Vector3> Marks = new List<Vector3>();

	public static void Add(Vector3 point)
	{
		if (Marks.Count == MaxMarks)
		{
			Marks.RemoveAt(0);
		}
		Marks.Add(point);
	}

	public static void Reset()
	{
		Marks.Clear();
	}
}
