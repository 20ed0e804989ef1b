// Stands in for TNet's TNManager: the client connection, its channel and players, and RFC/RCC calls run on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace TNet
{
public static class TNManager
{
	// Packets read on the connection's thread, tagged with the connection they came from.
	static readonly ConcurrentQueue<(int gen, byte[] body)> mIn = new();
	// Calls for objects that don't exist yet.
	static readonly System.Collections.Generic.List<(long time, int obj, int rfc, string name, object[] args)> mWaiting = new();
	static readonly object mLock = new object();
	static TcpClient mTcp;
	static Stream mStream;
	static int mGen, mChannel = -1, mHost, mLocalID = TNObject.firstDynamicID;
	static bool mConnected;
	static Dictionary<int, MethodInfo> mRCCs;
	static Dictionary<string, MethodInfo> mRCCNames;

	static TNManager() { Engine.FrameStarted += Update; }

	public static Player player { get; } = new Player(0, "Guest");
	// The other players in this channel.
	public static List<Player> players { get; } = new List<Player>();
	public static int playerID => player.id;
	public static bool isInChannel => mChannel >= 0;
	internal static int hostID => mHost;
	public static bool isHosting => !mConnected || mHost == player.id;

	public static string playerName
	{
		get => player.name;
		set { player.name = value; Send(Packet.Name, w => w.Write(value)); }
	}

	public static Player GetPlayer(int id)
	{
		if (id == player.id) return player;
		foreach (Player p in players) if (p.id == id) return p;
		return null;
	}

	public static void Connect() => Connect(new IPEndPoint(IPAddress.Loopback, TNServerInstance.listeningPort), null);

	public static void Connect(IPEndPoint externalIP, IPEndPoint internalIP)
	{
		Disconnect();
		var tcp = mTcp = new TcpClient { NoDelay = true };
		int gen = mGen;
		IPEndPoint first = internalIP ?? externalIP;
		new Thread(() =>
		{
			try
			{
				try { tcp.Connect(first); }
				catch (SocketException) when (externalIP != null && !externalIP.Equals(first)) { tcp.Connect(externalIP); }
			}
			catch (Exception e) { mIn.Enqueue((gen, Wire.Body(Packet.Failed, w => w.Write(e.Message)))); return; }
			Stream s = tcp.GetStream();
			lock (mLock)
			{
				if (gen != mGen) return;
				mStream = s;
				s.Write(Wire.Frame(Packet.Hello, w => w.Write(player.name)));
			}
			try { for (byte[] b; (b = Wire.Read(s)) != null; ) mIn.Enqueue((gen, b)); }
			catch (Exception) { }
			mIn.Enqueue((gen, Wire.Body(Packet.Closed)));
		}) { IsBackground = true }.Start();
	}

	public static void Disconnect()
	{
		if (mTcp == null) return;
		lock (mLock) { mGen++; mStream = null; mTcp.Close(); mTcp = null; }
		Closed();
	}

	static void Closed()
	{
		bool was = mConnected;
		int ch = mChannel;
		mConnected = false;
		mChannel = -1;
		mHost = 0;
		player.id = 0;
		player.data.Clear();
		players.Clear();
		mWaiting.Clear();
		if (ch >= 0) Raise(e => e.LeftChannel(ch));
		if (was) Raise(e => e.Disconnected());
	}

	/// <summary>
	/// UDP is never started here, unlike TNet's StartUDP, which opens a UDP socket and reports
	/// whether that worked.
	/// </summary>
	public static bool StartUDP(int udpPort) => false;

	/// <summary>
	/// Here persistent and leaveOnDisconnect are ignored, and the server drops a channel once its
	/// last member leaves. In TNet a persistent channel outlives its players.
	/// </summary>
	public static void JoinChannel(int channelID, bool persistent = false, bool leaveOnDisconnect = false) =>
		Send(Packet.Join, w => w.Write(channelID));

	public static void CloseChannel() => Send(Packet.Close);

	// Everyone in the channel, this player too, loads the level.
	public static void LoadLevel(string levelName)
	{
		if (isInChannel) Send(Packet.LoadLevel, w => w.Write(levelName));
		else Application.LoadLevel(levelName);
	}

	public static void SetPlayerData(string key, object val)
	{
		player.data[key] = val;
		Send(Packet.Data, w => { w.Write(key); Wire.Write(w, val); });
	}

	/// <summary>
	/// Here channelID is ignored and the object is always created in the channel this client is in.
	/// Both overloads end in Create, which runs the RCC locally with the next local id when no
	/// channel is joined.
	/// </summary>
	public static void Instantiate(int channelID, int rccID, string path, bool persistent, params object[] args) =>
		Create(rccID, "", path, persistent, args);

	public static void Instantiate(int channelID, string funcName, string path, bool persistent, params object[] args) =>
		Create(0, funcName, path, persistent, args);

	static void Create(int rcc, string func, string path, bool persistent, object[] args)
	{
		if (isInChannel) Send(Packet.Create, w => { w.Write(rcc); w.Write(func); w.Write(path); w.Write(persistent); w.Write(Wire.Args(args)); });
		else RunRCC(mLocalID++, player.id, rcc, func, path, args);
	}

	public static void Destroy(GameObject go)
	{
		TNObject t = go.GetComponent<TNObject>();
		if (isInChannel && t != null && t.id != 0) Send(Packet.Destroy, w => w.Write(t.id));
		else UnityEngine.Object.Destroy(go);
	}

	internal static void SendRFC(TNObject t, int rfc, string name, Target target, object[] args)
	{
		if (isInChannel) Send(Packet.RFC, w => { w.Write(t.id); w.Write(rfc); w.Write(name); w.Write((byte)target); w.Write(Wire.Args(args)); });
		if (target == Target.All || target == Target.AllSaved || (target == Target.Host && isHosting)) t.Invoke(rfc, name, args);
	}

	static void Send(Packet type, Action<BinaryWriter> write = null)
	{
		byte[] f = Wire.Frame(type, write);
		lock (mLock) try { mStream?.Write(f); } catch (Exception) { }
	}

	// Runs the packets received since the last frame; nothing runs while a scene load is queued.
	static void Update()
	{
		for (int i = 0; i < mWaiting.Count && Engine.PendingScene == null; )
		{
			var c = mWaiting[i];
			if (RunRFC(c.obj, c.rfc, c.name, c.args) || Environment.TickCount64 - c.time > 10000) mWaiting.RemoveAt(i);
			else i++;
		}
		while (Engine.PendingScene == null && mIn.TryDequeue(out var p))
			if (p.gen == mGen)
				try { Handle(p.body); } catch (Exception e) { Error(e); }
	}

	static void Handle(byte[] body)
	{
		BinaryReader r = Wire.Reader(body, out Packet type);
		switch (type)
		{
			case Packet.Welcome:
				player.id = r.ReadInt32();
				mConnected = true;
				Raise(e => e.Connected(true, null));
				break;
			case Packet.Failed:
				mTcp = null;
				string msg = r.ReadString();
				Raise(e => e.Connected(false, msg));
				break;
			case Packet.Closed:
				lock (mLock) { mTcp?.Close(); mTcp = null; mStream = null; }
				Closed();
				break;
			case Packet.JoinResult:
			{
				int ch = r.ReadInt32();
				bool ok = r.ReadBoolean();
				string text = r.ReadString();
				int host = r.ReadInt32(), n = r.ReadInt32();
				if (ok)
				{
					mChannel = ch;
					mHost = host;
					players.Clear();
					for (int i = 0; i < n; i++) players.Add(ReadPlayer(r));
				}
				Raise(e => e.JoinedChannel(ch, ok, text));
				break;
			}
			case Packet.PlayerJoined:
				players.Add(ReadPlayer(r));
				break;
			case Packet.PlayerLeft:
				players.Remove(GetPlayer(r.ReadInt32()));
				mHost = r.ReadInt32();
				break;
			case Packet.Name:
			{
				Player p = GetPlayer(r.ReadInt32());
				string name = r.ReadString();
				if (p != null) p.name = name;
				break;
			}
			case Packet.Data:
			{
				Player p = GetPlayer(r.ReadInt32());
				string key = r.ReadString();
				object val = Wire.Read(r);
				if (p != null) p.data[key] = val;
				break;
			}
			case Packet.RFC:
			{
				int obj = r.ReadInt32(), rfc = r.ReadInt32();
				string name = r.ReadString();
				object[] args = Wire.Args(Wire.Rest(r));
				if (!RunRFC(obj, rfc, name, args)) mWaiting.Add((Environment.TickCount64, obj, rfc, name, args));
				break;
			}
			case Packet.Create:
			{
				int obj = r.ReadInt32(), owner = r.ReadInt32(), rcc = r.ReadInt32();
				string func = r.ReadString(), path = r.ReadString();
				RunRCC(obj, owner, rcc, func, path, Wire.Args(Wire.Rest(r)));
				break;
			}
			case Packet.Destroy:
				if (TNObject.all.TryGetValue(r.ReadInt32(), out TNObject t) && t != null) UnityEngine.Object.Destroy(t.gameObject);
				break;
			case Packet.LoadLevel:
				mWaiting.Clear();
				foreach (int id in new System.Collections.Generic.List<int>(TNObject.all.Keys))
					if (id >= TNObject.firstDynamicID) TNObject.all.Remove(id);
				Application.LoadLevel(r.ReadString());
				break;
		}
	}

	static Player ReadPlayer(BinaryReader r)
	{
		var p = new Player(r.ReadInt32(), r.ReadString());
		for (int n = r.ReadInt32(); n-- > 0; ) p.data[r.ReadString()] = Wire.Read(r);
		return p;
	}

	// False while the object doesn't exist yet; calls for destroyed objects are dropped.
	static bool RunRFC(int obj, int rfc, string name, object[] args)
	{
		if (!TNObject.all.TryGetValue(obj, out TNObject t)) return false;
		if (t != null) t.Invoke(rfc, name, args);
		return true;
	}

	static void RunRCC(int obj, int owner, int rcc, string func, string path, object[] args)
	{
		if (mRCCs == null)
		{
			mRCCs = new Dictionary<int, MethodInfo>();
			mRCCNames = new Dictionary<string, MethodInfo>();
			foreach (Type type in typeof(TNManager).Assembly.GetTypes())
				foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.GetCustomAttribute<RCC>() is RCC a)
					{
						if (a.id != 0) mRCCs[a.id] = m;
						mRCCNames[m.Name] = m;
					}
		}
		MethodInfo rc = rcc != 0 ? mRCCs.GetValueOrDefault(rcc) : mRCCNames.GetValueOrDefault(func);
		if (rc == null || !Engine.Prefabs.TryGetValue(path, out GameObject prefab))
		{
			Error("TNet can't create " + path + " with RCC " + (rcc != 0 ? rcc.ToString() : func));
			return;
		}
		var all = new object[args.Length + 1];
		all[0] = prefab;
		args.CopyTo(all, 1);
		if (Call(rc, null, all) is GameObject go && go.GetComponent<TNObject>() is TNObject t)
		{
			t.ownerID = owner;
			t.id = obj;
		}
	}

	internal static object Call(MethodInfo m, object target, object[] args)
	{
		ParameterInfo[] ps = m.GetParameters();
		if (ps.Length != args.Length) { Error(m.Name + " takes " + ps.Length + " arguments, not " + args.Length); return null; }
		var a = new object[args.Length];
		for (int i = 0; i < a.Length; i++) a[i] = Convert(args[i], ps[i].ParameterType);
		try { return m.Invoke(target, a); }
		catch (TargetInvocationException e) { Error(e.InnerException); return null; }
	}

	static object Convert(object o, Type t)
	{
		if (o == null || t.IsInstanceOfType(o)) return o;
		if (o is Vector3 v3 && t == typeof(Vector2)) return new Vector2(v3.x, v3.y);
		if (o is Vector2 v2 && t == typeof(Vector3)) return new Vector3(v2.x, v2.y, 0);
		return System.Convert.ChangeType(o, t);
	}

	static void Raise(Action<TNEventReceiver> a)
	{
		foreach (TNEventReceiver e in UnityEngine.Object.FindObjectsOfType(typeof(TNEventReceiver)))
			try { a(e); } catch (Exception x) { Error(x); }
	}

	static void Error(object e) => Console.WriteLine("ERROR " + (e is Exception x ? x.Message : e));
}
}
