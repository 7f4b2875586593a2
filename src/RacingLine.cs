using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The line a truck runs in a drag lane. Begin starts the clock; the truck is then moved along the
/// nodes by Drive, and each node reached is timed, told to the checkpoint delegates, and a Split
/// or the Finish is added to Splits. Reaching the Finish (or the last node) sets Finished.
/// A line given no nodes is a straight strip of length metres along its forward, timed in three:
/// two Splits and the Finish.
/// </summary>
public class RacingLine : MonoBehaviour
{
	public List<RacingLineNode> nodes = new List<RacingLineNode>();
	public float length = 100f;
	public int currentCheckpoint;
	public float trackLength;
	public List<RacingLineNode> Splits = new List<RacingLineNode>();

	List<Action<RacingLineNode>> checkpointDelegates = new List<Action<RacingLineNode>>();
	float[] distances;
	float startTime;
	float splitTime;
	bool running;

	public bool Finished { get; set; }

	/// <summary>
	/// True from Begin until the line is finished.
	/// </summary>
	public bool Running
	{
		get { return running && !Finished; }
	}

	public void AddCheckpointDelegate(Action<RacingLineNode> checkpoint)
	{
		checkpointDelegates.Add(checkpoint);
	}

	public void RemoveAllCheckpointDelegates()
	{
		checkpointDelegates.Clear();
	}

	/// <summary>
	/// Places the nodes in the world, measures the line and clears the last run. The delegates stay.
	/// </summary>
	public void Reset()
	{
		if (nodes.Count == 0)
		{
			for (int i = 1; i <= 3; i++)
			{
				RacingLineNode node = new RacingLineNode();
				node.position = Vector3.forward * (length * i / 3f);
				node.nodeType = i == 3 ? NodeType.Finish : NodeType.Split;
				nodes.Add(node);
			}
		}
		distances = new float[nodes.Count];
		trackLength = 0f;
		Vector3 previous = transform.position;
		for (int i = 0; i < nodes.Count; i++)
		{
			nodes[i].world = transform.TransformPoint(nodes[i].position);
			nodes[i].checkpointReachSpan = 0f;
			nodes[i].checkpointSplitSpan = 0f;
			trackLength += Vector3.Distance(previous, nodes[i].world);
			distances[i] = trackLength;
			previous = nodes[i].world;
		}
		Splits.Clear();
		currentCheckpoint = 0;
		Finished = false;
		running = false;
	}

	/// <summary>
	/// Starts the run and its clock (the green light).
	/// </summary>
	public void Begin()
	{
		Reset();
		running = true;
		startTime = Time.time;
		splitTime = startTime;
	}

	/// <summary>
	/// Moves position up to step metres along the line, node by node, and returns where it ends.
	/// </summary>
	public Vector3 Drive(Vector3 position, float step)
	{
		while (Running && step > 0f)
		{
			RacingLineNode node = nodes[currentCheckpoint];
			float gap = Vector3.Distance(position, node.world);
			if (gap > step)
			{
				return Vector3.MoveTowards(position, node.world, step);
			}
			position = node.world;
			step -= gap;
			Reached(node);
		}
		return position;
	}

	void Reached(RacingLineNode node)
	{
		node.checkpointReachSpan = Time.time - startTime;
		if (node.nodeType != NodeType.Node)
		{
			node.checkpointSplitSpan = Time.time - splitTime;
			splitTime = Time.time;
			Splits.Add(node);
		}
		if (node.nodeType == NodeType.Finish || currentCheckpoint == nodes.Count - 1)
		{
			Finished = true;
		}
		else
		{
			currentCheckpoint++;
		}
		foreach (Action<RacingLineNode> checkpoint in checkpointDelegates.ToArray())
		{
			checkpoint(node);
		}
	}

	/// <summary>
	/// How far along the line position is, from 0 at the start to 1 at the end.
	/// </summary>
	public float Percentage(Vector3 position)
	{
		if (Finished)
		{
			return 1f;
		}
		if (distances == null || trackLength <= 0f)
		{
			return 0f;
		}
		return Mathf.Clamp01((distances[currentCheckpoint] - Vector3.Distance(position, nodes[currentCheckpoint].world)) / trackLength);
	}
}
