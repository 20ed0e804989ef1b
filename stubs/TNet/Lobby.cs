// Stands in for TNet's lobby clients and its small tools (Tools.ResolveIPs, UnityTools).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace TNet
{
public class TNLobbyClient : MonoBehaviour
{
	public string remoteAddress = "127.0.0.1";
	public int remotePort = 5129;

	// The servers the lobby lists, each at the lobby's address with its own TCP port.
	public static ServerList knownServers = new ServerList();
}

// Asks the UDP lobby about once a second and forgets servers that stop answering.
public class TNUdpLobbyClient : TNLobbyClient
{
	UdpClient mUdp;
	long mNextAsk;

	void Update()
	{
		long now = Environment.TickCount64;
		try
		{
			if (mUdp == null) mUdp = new UdpClient(0);
			if (now >= mNextAsk)
			{
				mNextAsk = now + 1000;
				mUdp.Send(new byte[] { 1 }, 1, remoteAddress, remotePort);
			}
			while (mUdp.Available > 0)
			{
				IPEndPoint from = null;
				var r = new BinaryReader(new MemoryStream(mUdp.Receive(ref from)));
				for (int n = r.ReadInt32(); n-- > 0; )
				{
					string name = r.ReadString();
					int count = r.ReadInt32();
					knownServers.Add(name, count, new IPEndPoint(from.Address, r.ReadInt32()), now);
				}
			}
		}
		catch (SocketException) { }
		knownServers.Cleanup(now - 3000);
	}

	void OnDestroy() { mUdp?.Close(); mUdp = null; }
}

public static class Tools
{
	// Addresses are not looked up: the lobby's own address is the one used.
	public static void ResolveIPs(Action callback) => callback?.Invoke();
}

public static class UnityTools
{
	public static GameObject Instantiate(GameObject prefab) => UnityEngine.Object.Instantiate(prefab);

	public static float SpringLerp(float from, float to, float strength, float deltaTime) =>
		from + (to - from) * (1f - (float)Math.Exp(-strength * deltaTime));
}
}
