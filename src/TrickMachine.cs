/// <summary>
/// Runs the trick state in progress (a TrickBase), if any, each step of a truck's run.
/// </summary>
public class TrickMachine
{
	public TrickBase State;

	protected void RunState()
	{
		if (State != null)
		{
			State.Update(this);
		}
	}
}
