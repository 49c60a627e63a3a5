// Stand-in of the Unity engine API: GUI (placeholder, being written).
namespace UnityEngine
{
	public static class GUI
	{
		internal static void Reset() { }
		internal static void BeginPass() { }
		internal static void EndPass() { }
	}
}
