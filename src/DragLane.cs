using UnityEngine;

/// <summary>
/// One lane of a level's drag strip: where its truck stages and the racing line it runs.
/// </summary>
public class DragLane : MonoBehaviour
{
	public Transform dragStart;
	public RacingLine racingLine;
}
