// Stand-in of the Unity engine API: Physics2D (placeholder, being written).
namespace UnityEngine
{
	public static class Physics2D
	{
		internal static void Reset() { }
		internal static void Step(float dt) { }
		internal static void Forget(Component c) { }
		internal static void ForgetContacts(GameObject g) { }
	}
}
