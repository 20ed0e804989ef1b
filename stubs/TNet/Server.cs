// Stands in for TNet's game server and lobby server: an in-process TCP relay and a UDP lobby, run by TNServerInstance.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TNet
{
public class FileServer { }

// Answers any datagram with the servers it lists: count, then name, player count and TCP port of each.
public class UdpLobbyServer : LobbyServer
{
	UdpClient mUdp;
	readonly System.Collections.Generic.List<(string name, int players, IPEndPoint ip)> mList = new();

	public override int port => mUdp == null ? 0 : ((IPEndPoint)mUdp.Client.LocalEndPoint).Port;
	public override bool isActive => mUdp != null;

	public override bool Start(int listenPort)
	{
		try { mUdp = new UdpClient(listenPort); } catch (SocketException) { return false; }
		UdpClient udp = mUdp;
		new Thread(() =>
		{
			try
			{
				for (;;)
				{
					IPEndPoint from = null;
					udp.Receive(ref from);
					byte[] reply;
					lock (mList) reply = Wire.Bytes(w =>
					{
						w.Write(mList.Count);
						foreach (var s in mList) { w.Write(s.name); w.Write(s.players); w.Write(s.ip.Port); }
					});
					udp.Send(reply, reply.Length, from);
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		return true;
	}

	public override void Stop() { mUdp?.Close(); mUdp = null; }

	public override void AddServer(string name, int playerCount, IPEndPoint internalAddress, IPEndPoint externalAddress)
	{
		lock (mList)
		{
			mList.RemoveAll(s => s.ip.Equals(internalAddress));
			// Only the internal address is kept and externalAddress is ignored, unlike TNet's
			// lobby, whose entries carry both addresses.
			mList.Add((name, playerCount, internalAddress));
		}
	}

	public override void RemoveServer(IPEndPoint internalAddress, IPEndPoint externalAddress)
	{
		lock (mList) mList.RemoveAll(s => s.ip.Equals(internalAddress));
	}
}

// A plain relay: every packet is handled under one lock on the reading client's thread.
class GameServer
{
	class Client { public TcpClient tcp; public Stream s; public int id; public string name = ""; public Channel ch; public Dictionary<string, object> data = new(); }
	class Created { public int id, owner; public bool persistent; public byte[] pkt; }
	class Channel
	{
		public int id;
		public bool closed;
		public System.Collections.Generic.List<Client> members = new();
		public System.Collections.Generic.List<Created> created = new();
		public System.Collections.Generic.List<(string key, int obj, byte[] pkt)> saved = new();
	}

	readonly object L = new object();
	readonly System.Collections.Generic.List<Client> mClients = new();
	readonly Dictionary<int, Channel> mChannels = new();
	TcpListener mListener;
	int mNextPlayer = 1, mNextObject = TNObject.firstDynamicID;
	public int port;

	public int playerCount { get { lock (L) return mClients.FindAll(c => c.id != 0).Count; } }

	/// <summary>
	/// Takes only a TCP port and opens no UDP socket, unlike TNet's game server, which also listens
	/// on UDP.
	/// </summary>
	public bool Start(int tcpPort)
	{
		try { mListener = new TcpListener(IPAddress.Any, tcpPort); mListener.Start(); }
		catch (SocketException) { return false; }
		port = tcpPort;
		new Thread(() =>
		{
			try
			{
				for (;;)
				{
					var c = new Client { tcp = mListener.AcceptTcpClient() };
					c.tcp.NoDelay = true;
					c.s = c.tcp.GetStream();
					lock (L) mClients.Add(c);
					new Thread(() => Run(c)) { IsBackground = true }.Start();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		return true;
	}

	public void Stop()
	{
		mListener.Stop();
		lock (L) foreach (Client c in mClients) c.tcp.Close();
	}

	void Run(Client c)
	{
		try { for (byte[] b; (b = Wire.Read(c.s)) != null; ) lock (L) Handle(c, b); }
		catch (Exception) { }
		lock (L)
		{
			mClients.Remove(c);
			if (c.ch != null) Leave(c);
			c.tcp.Close();
		}
		TNServerInstance.UpdateLobby();
	}

	static void Send(Client c, byte[] frame)
	{
		try { c.s.Write(frame); } catch (Exception) { }
	}

	static void SendAll(Channel ch, byte[] frame, Client except = null)
	{
		foreach (Client m in ch.members) if (m != except) Send(m, frame);
	}

	static void WritePlayer(BinaryWriter w, Client c)
	{
		w.Write(c.id);
		w.Write(c.name);
		w.Write(c.data.Count);
		foreach (var d in c.data) { w.Write(d.Key); Wire.Write(w, d.Value); }
	}

	void Handle(Client c, byte[] body)
	{
		BinaryReader r = Wire.Reader(body, out Packet type);
		Channel ch = c.ch;
		switch (type)
		{
			case Packet.Hello:
				c.name = r.ReadString();
				c.id = mNextPlayer++;
				Send(c, Wire.Frame(Packet.Welcome, w => w.Write(c.id)));
				TNServerInstance.UpdateLobby();
				break;
			case Packet.Name:
				c.name = r.ReadString();
				if (ch != null) SendAll(ch, Wire.Frame(Packet.Name, w => { w.Write(c.id); w.Write(c.name); }), c);
				break;
			case Packet.Join:
				Join(c, r.ReadInt32());
				break;
			case Packet.Close:
				if (ch != null) ch.closed = true;
				break;
			case Packet.RFC:
			{
				int obj = r.ReadInt32(), rfc = r.ReadInt32();
				string fn = r.ReadString();
				var target = (Target)r.ReadByte();
				byte[] args = Wire.Rest(r);
				if (ch == null || (obj >= TNObject.firstDynamicID && !ch.created.Exists(x => x.id == obj))) break;
				byte[] pkt = Wire.Frame(Packet.RFC, w => { w.Write(obj); w.Write(rfc); w.Write(fn); w.Write(args); });
				if (target == Target.AllSaved || target == Target.OthersSaved)
				{
					string key = obj + "/" + rfc + fn;
					int i = ch.saved.FindIndex(s => s.key == key);
					if (i < 0) ch.saved.Add((key, obj, pkt)); else ch.saved[i] = (key, obj, pkt);
				}
				if (target != Target.Host) SendAll(ch, pkt, c);
				else if (ch.members[0] != c) Send(ch.members[0], pkt);
				break;
			}
			case Packet.Create:
			{
				int rcc = r.ReadInt32(), obj = mNextObject++;
				string fn = r.ReadString(), prefab = r.ReadString();
				bool persistent = r.ReadBoolean();
				byte[] args = Wire.Rest(r);
				byte[] pkt = Wire.Frame(Packet.Create, w => { w.Write(obj); w.Write(c.id); w.Write(rcc); w.Write(fn); w.Write(prefab); w.Write(args); });
				if (ch == null) { Send(c, pkt); break; }
				ch.created.Add(new Created { id = obj, owner = c.id, persistent = persistent, pkt = pkt });
				SendAll(ch, pkt);
				break;
			}
			case Packet.Destroy:
			{
				int obj = r.ReadInt32();
				if (ch == null) Send(c, Wire.Frame(Packet.Destroy, w => w.Write(obj)));
				else Destroy(ch, obj);
				break;
			}
			case Packet.Data:
			{
				string key = r.ReadString();
				object val = Wire.Read(r);
				c.data[key] = val;
				if (ch != null) SendAll(ch, Wire.Frame(Packet.Data, w => { w.Write(c.id); w.Write(key); Wire.Write(w, val); }), c);
				break;
			}
			case Packet.LoadLevel:
			{
				string level = r.ReadString();
				byte[] pkt = Wire.Frame(Packet.LoadLevel, w => w.Write(level));
				if (ch == null) { Send(c, pkt); break; }
				// The channel's host loads it for everyone (in a restart every player asks).
				if (ch.members[0] != c) break;
				ch.created.Clear();
				ch.saved.Clear();
				SendAll(ch, pkt);
				break;
			}
		}
	}

	void Join(Client c, int id)
	{
		if (c.ch != null) Leave(c);
		if (!mChannels.TryGetValue(id, out Channel ch)) mChannels[id] = ch = new Channel { id = id };
		if (ch.closed)
		{
			Send(c, Wire.Frame(Packet.JoinResult, w => { w.Write(id); w.Write(false); w.Write("The channel is closed"); w.Write(0); w.Write(0); }));
			return;
		}
		ch.members.Add(c);
		c.ch = ch;
		Send(c, Wire.Frame(Packet.JoinResult, w =>
		{
			w.Write(id); w.Write(true); w.Write(""); w.Write(ch.members[0].id);
			w.Write(ch.members.Count - 1);
			foreach (Client m in ch.members) if (m != c) WritePlayer(w, m);
		}));
		foreach (Created o in ch.created) Send(c, o.pkt);
		foreach (var s in ch.saved) Send(c, s.pkt);
		SendAll(ch, Wire.Frame(Packet.PlayerJoined, w => WritePlayer(w, c)), c);
	}

	void Leave(Client c)
	{
		Channel ch = c.ch;
		c.ch = null;
		ch.members.Remove(c);
		if (ch.members.Count == 0) { mChannels.Remove(ch.id); return; }
		SendAll(ch, Wire.Frame(Packet.PlayerLeft, w => { w.Write(c.id); w.Write(ch.members[0].id); }));
		foreach (Created o in ch.created.FindAll(o => o.owner == c.id && !o.persistent)) Destroy(ch, o.id);
	}

	static void Destroy(Channel ch, int obj)
	{
		ch.created.RemoveAll(o => o.id == obj);
		ch.saved.RemoveAll(s => s.obj == obj);
		SendAll(ch, Wire.Frame(Packet.Destroy, w => w.Write(obj)));
	}
}

public static class TNServerInstance
{
	public enum Type { Lan, Udp, Tcp }

	static GameServer mGame;
	static UdpLobbyServer mLobby;
	static string mName = "Game Server";

	public static bool isLocal => mGame != null;
	public static int listeningPort => mGame == null ? 0 : mGame.port;

	// The name the lobby shows; a new server starts as "Game Server".
	public static string serverName
	{
		get => mName;
		set { mName = value; UpdateLobby(); }
	}

	/// <summary>
	/// This overload passes lobbyPort 0, so no lobby is started. Here udpPort, fileName and
	/// openPort are ignored, whereas TNet's server listens on udpPort, keeps its saved state in
	/// fileName and tries to open the port on the router when openPort is set.
	/// </summary>
	public static bool Start(int tcpPort, int udpPort, string fileName, bool openPort) =>
		Start(tcpPort, udpPort, 0, fileName, Type.Udp, openPort);

	/// <summary>
	/// The type argument is ignored here: any lobbyPort above zero gets a UDP lobby, where TNet
	/// picks a LAN, UDP or TCP lobby by type.
	/// </summary>
	public static bool Start(int tcpPort, int udpPort, int lobbyPort, string fileName, Type type, bool openPort)
	{
		Stop();
		var game = new GameServer();
		if (!game.Start(tcpPort)) return false;
		var lobby = lobbyPort > 0 ? new UdpLobbyServer() : null;
		if (lobby != null && !lobby.Start(lobbyPort)) { game.Stop(); return false; }
		mName = "Game Server";
		mGame = game;
		mLobby = lobby;
		UpdateLobby();
		return true;
	}

	public static void Stop()
	{
		mGame?.Stop();
		mLobby?.Stop();
		mGame = null;
		mLobby = null;
	}

	internal static void UpdateLobby()
	{
		GameServer game = mGame;
		UdpLobbyServer lobby = mLobby;
		if (game == null || lobby == null) return;
		// Both addresses are the loopback one with the game port, whereas TNet's server registers
		// its own LAN and public addresses.
		var ip = new IPEndPoint(IPAddress.Loopback, game.port);
		lobby.AddServer(mName, game.playerCount, ip, ip);
	}
}
}
