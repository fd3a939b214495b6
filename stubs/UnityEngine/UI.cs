// Stand-in for the Unity engine's UI namespace (UnityEngine.UI): randomLvl.cs names it in a using
// directive and calls nothing from it.
namespace UnityEngine.UI
{
	internal static class Nothing { }
}
