/*
 * Two empty types: a MonoBehaviour, and HandleRace, an IState with an empty constructor.
 */
using UnityEngine;

public class TestDrag : MonoBehaviour 
{

}

public class HandleRace : IState
{
	public HandleRace()
	{

	}
}
