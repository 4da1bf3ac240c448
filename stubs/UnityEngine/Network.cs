// Stand-in for Unity's networking, with no other peers, and its master server: a file in the temp folder for each address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine {
	public enum RPCMode { All, Others, OthersBuffered }

	public enum NetworkDisconnection { Disconnected }

	public class RPC : Attribute {
	}

	public struct NetworkMessageInfo {
	}

	// Index 0 is this game's own player.
	public struct NetworkPlayer {
		public int index;
	}

	public class NetworkView : Behaviour {
		public NetworkPlayer owner;

		public void RPC (string name, RPCMode mode, params object[] args) {
			// Only RPCMode.All does anything, and only on this object's own components; Unity
			// would also send the call to other peers.
			if (mode == RPCMode.All) {
				foreach (var c in gameObject.components.ToArray()) {
					Engine.Call(c, name, args);
				}
			}
		}
	}

	public static class Network {
		public static bool isServer, isClient;
		internal static int limit, port;

		public static void InitializeServer (int connections, int listenPort, bool useNat) {
			isServer = true;
			limit = connections;
			port = listenPort;
		}

		public static void Connect (HostData host) {
			// Unlike Unity, the host is ignored and nothing connects; only isClient is set.
			isClient = true;
		}

		public static void Disconnect () {
			if (isServer) {
				MasterServer.Unregister();
			}
			if (isServer || isClient) {
				isServer = isClient = false;
				Engine.Send("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
		}

		public static Object Instantiate (Object prefab, Vector3 position, Quaternion rotation, int group) {
			return Object.Instantiate(prefab, position, rotation);
		}

		public static void DestroyPlayerObjects (NetworkPlayer player) {
			foreach (NetworkView view in Object.FindObjectsOfType(typeof(NetworkView))) {
				if (view.owner.index == player.index) {
					Object.Destroy(view.gameObject);
				}
			}
		}

		/// <summary>
		/// Does nothing here; Unity removes the player's buffered RPCs.
		/// </summary>
		public static void RemoveRPCs (NetworkPlayer player) {
		}

		public static bool HavePublicAddress () {
			foreach (var address in Addresses()) {
				byte[] b = address.GetAddressBytes();
				if (!(b[0] == 10 || b[0] == 127 || b[0] == 172 && b[1] >= 16 && b[1] < 32 || b[0] == 192 && b[1] == 168)) {
					return true;
				}
			}
			return false;
		}

		internal static IEnumerable<IPAddress> Addresses () {
			foreach (var i in NetworkInterface.GetAllNetworkInterfaces()) {
				foreach (var a in i.GetIPProperties().UnicastAddresses) {
					if (a.Address.AddressFamily == AddressFamily.InterNetwork) {
						yield return a.Address;
					}
				}
			}
		}
	}

	public class HostData {
		public string gameName, comment;
		public int connectedPlayers, playerLimit, port;
		public string[] ip;
	}

	public static class MasterServer {
		internal const string loopback = "127.0.0.1";
		public static string ipAddress = loopback;
		internal static HostData[] hosts = new HostData[0];
		static string registered, registeredAt;

		static string Listing (string address) {
			return Path.Combine(Path.GetTempPath(), "blindsight-master-" + address);
		}

		public static void RegisterHost (string gameType, string gameName, string comment) {
			registeredAt = Listing(ipAddress);
			// The player count is always written as 1, not the number actually connected.
			registered = string.Join("\t", gameType, gameName, comment, 1, Network.limit, Network.port, string.Join(" ", Network.Addresses()));
			File.AppendAllLines(registeredAt, new[] { registered });
		}

		public static void RequestHostList (string gameType) {
			var found = new List<HostData>();
			if (File.Exists(Listing(ipAddress))) {
				foreach (var line in File.ReadAllLines(Listing(ipAddress))) {
					var f = line.Split('\t');
					if (f[0] == gameType) {
						found.Add(new HostData { gameName = f[1], comment = f[2], connectedPlayers = int.Parse(f[3]), playerLimit = int.Parse(f[4]), port = int.Parse(f[5]), ip = f[6].Split(' ') });
					}
				}
			}
			hosts = found.ToArray();
		}

		public static HostData[] PollHostList () {
			return hosts;
		}

		internal static void Unregister () {
			var lines = new List<string>(File.ReadAllLines(registeredAt));
			lines.Remove(registered);
			File.WriteAllLines(registeredAt, lines);
		}
	}
}
