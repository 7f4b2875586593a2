using UnityEngine;
using System.Collections.Generic;
using GameEntities;

/// <summary>
/// The root of a level prefab: the two drag lanes, the freestyle start, the points the intro pans
/// run between and their speeds, and the AI's power for the level. Props tagged with a TagEvent
/// belong to one kind of event; Initialise keeps only the current event's.
/// </summary>
public class Level : MonoBehaviour
{
	public float powerMultiplier = 1f;

	public DragLane player;
	public DragLane competitor;

	public Transform FreestyleStartPosition;

	public Transform[] StartingCamerasStartPoint;
	public Transform[] StartingCamerasEndPoint;
	public float[] StartingCameraSpeed = new float[] { 4f, 4f, 4f, 4f };

	/// <summary>
	/// Gap in metres between the spawn points GetSpawnPoint hands out.
	/// </summary>
	public float spawnSpacing = 6f;

	TagEvent[] tags;
	Rigidbody[] props;
	Vector3[] propPositions;
	Quaternion[] propRotations;
	int spawned;

	void Awake()
	{
		tags = GetComponentsInChildren<TagEvent>();
		props = GetComponentsInChildren<Rigidbody>();
	}

	/// <summary>
	/// Readies the level for an event: the other events' props are put away (all are kept with
	/// keepAllEvents), the loose props' places are noted for Reset, and each lane's racing line is
	/// laid from its drag start the way the trucks face there.
	/// </summary>
	public void Initialise(EventInfoType eventType, bool keepAllEvents)
	{
		foreach (TagEvent tag in tags)
		{
			tag.gameObject.SetActive(keepAllEvents || tag.eventType == eventType);
		}

		propPositions = new Vector3[props.Length];
		propRotations = new Quaternion[props.Length];
		for (int i = 0; i < props.Length; i++)
		{
			propPositions[i] = props[i].transform.position;
			propRotations[i] = props[i].transform.rotation;
		}

		foreach (DragLane lane in new DragLane[] { player, competitor })
		{
			lane.racingLine.transform.position = lane.dragStart.position;
			lane.racingLine.transform.rotation = lane.dragStart.rotation * Quaternion.Euler(0f, 90f, 0f);
			lane.racingLine.Reset();
		}
		spawned = 0;
	}

	/// <summary>
	/// Between heats: the loose props go back where Initialise found them and the spawn points
	/// start over.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; propPositions != null && i < props.Length; i++)
		{
			if (props[i] == null)
			{
				continue;
			}
			props[i].transform.position = propPositions[i];
			props[i].transform.rotation = propRotations[i];
			props[i].velocity = Vector3.zero;
			props[i].angularVelocity = Vector3.zero;
		}
		spawned = 0;
	}

	/// <summary>
	/// A fresh start point on each call: the freestyle start, then alternately to its right and
	/// left, spawnSpacing apart.
	/// </summary>
	public Vector3 GetSpawnPoint()
	{
		int side = spawned % 2 == 1 ? 1 : -1;
		float offset = side * ((spawned + 1) / 2) * spawnSpacing;
		spawned++;
		return FreestyleStartPosition.position + FreestyleStartPosition.right * offset;
	}
}
