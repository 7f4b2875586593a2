/// <summary>
/// A state of a game flow (see HandleRace).
/// </summary>
public interface IState
{
}
