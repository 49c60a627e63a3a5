// Stand-in of the Unity engine API (plain, written from the callers in src/): the legacy network. There is
// no network play: this peer is neither server nor client, finds no hosts, owns every NetworkView, and an
// RPC reaches only this peer, and only for the modes that include it (All, AllBuffered).
using System;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15 }
	public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }

	public struct NetworkPlayer : IEquatable<NetworkPlayer>
	{
		int m_index;
		public NetworkPlayer(int index) { m_index = index; }
		public bool Equals(NetworkPlayer other) { return m_index == other.m_index; }
		public override bool Equals(object o) { return o is NetworkPlayer && Equals((NetworkPlayer)o); }
		public override int GetHashCode() { return m_index; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.m_index == b.m_index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.m_index != b.m_index; }
		public override string ToString() { return m_index.ToString(); }
	}

	public sealed class HostData
	{
		public string gameName = "", gameType = "", comment = "";
		public string[] ip = new string[0];
		public int port, connectedPlayers, playerLimit;
	}

	public static class Network
	{
		public static bool isServer { get { return false; } }
		public static bool isClient { get { return false; } }
		public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }
	}

	public static class MasterServer
	{
		public static void RequestHostList(string gameTypeName) { }
		public static HostData[] PollHostList() { return new HostData[0]; }
	}

	public class NetworkView : Behaviour
	{
		public bool isMine { get { return true; } }

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered) CallHere(name, args);
		}
		/// <summary>To one player: never this peer, so it reaches nobody.</summary>
		public void RPC(string name, NetworkPlayer target, params object[] args) { }

		// Calls the method on every script of this object that has it; missing optional arguments take their defaults.
		void CallHere(string name, object[] args)
		{
			args = args ?? new object[0];
			foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = Engine.FindMethod(c.GetType(), name);
				if (m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] call = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					call[i] = i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
				try { m.Invoke(c, call); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	// Only named by a using directive in src/.
	internal static class Placeholder { }
}
