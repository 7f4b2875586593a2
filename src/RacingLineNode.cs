using System;
using UnityEngine;

/// <summary>
/// A point of a racing line, placed relative to the line (position) and in the world (world).
/// When it is reached, checkpointReachSpan is the time since the line began and, for a Split or
/// the Finish, checkpointSplitSpan is the time since the previous split (or the start).
/// </summary>
[Serializable]
public class RacingLineNode
{
	public Vector3 position;
	public Vector3 world;
	public NodeType nodeType;
	public float checkpointReachSpan;
	public float checkpointSplitSpan;
}
