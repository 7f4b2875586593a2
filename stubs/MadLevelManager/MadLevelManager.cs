// Stand-in for the Mad Level Manager plug-in: the game only names its namespace in a using.
namespace MadLevelManager
{
	internal static class NamespaceMarker
	{
	}
}
