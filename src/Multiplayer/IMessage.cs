namespace Multiplayer
{
	/// <summary>
	/// A message sent over the P2PNetwork. Its public fields are what is sent.
	/// </summary>
	public interface IMessage
	{
	}
}
