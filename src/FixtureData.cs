using System.Collections.Generic;
using GameEntities;

public partial class Fixture
{
	/// <summary>The results of the round being raced, two per heat in race order.</summary>
	public List<DragResult> dragResults;

	/// <summary>Every result of the event.</summary>
	List<DragResult> allResults;
}
