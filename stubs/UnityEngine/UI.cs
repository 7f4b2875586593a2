// Stand-in for the Unity engine: the UnityEngine.UI namespace, which the game only imports (a plain Text label is all it holds).
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
	}
}
