/// <summary>
/// What reaching a racing-line node means: a plain Node only steers the truck, a Split is timed,
/// and the Finish is timed and ends the line.
/// </summary>
public enum NodeType
{
	Node,
	Split,
	Finish
}
