// Stands in for TNet's packets: length-prefixed frames of a packet type and BinaryWriter fields.
using System;
using System.IO;
using UnityEngine;

namespace TNet
{
enum Packet : byte { Hello, Welcome, Name, Join, JoinResult, PlayerJoined, PlayerLeft, Close, RFC, Create, Destroy, Data, LoadLevel, Failed, Closed }

static class Wire
{
	public static byte[] Bytes(Action<BinaryWriter> write)
	{
		var ms = new MemoryStream();
		write(new BinaryWriter(ms));
		return ms.ToArray();
	}

	public static byte[] Body(Packet type, Action<BinaryWriter> write = null) => Bytes(w => { w.Write((byte)type); write?.Invoke(w); });

	public static byte[] Frame(Packet type, Action<BinaryWriter> write = null)
	{
		byte[] b = Body(type, write), f = new byte[b.Length + 4];
		BitConverter.TryWriteBytes(f, b.Length);
		b.CopyTo(f, 4);
		return f;
	}

	// The next frame's body, or null once the stream has ended.
	public static byte[] Read(Stream s)
	{
		byte[] len = new byte[4];
		if (!Fill(s, len)) return null;
		byte[] b = new byte[BitConverter.ToInt32(len)];
		return Fill(s, b) ? b : null;
	}

	static bool Fill(Stream s, byte[] b)
	{
		for (int n = 0, r; n < b.Length; n += r) if ((r = s.Read(b, n, b.Length - n)) <= 0) return false;
		return true;
	}

	public static BinaryReader Reader(byte[] body, out Packet type)
	{
		type = (Packet)body[0];
		return new BinaryReader(new MemoryStream(body, 1, body.Length - 1));
	}

	public static byte[] Rest(BinaryReader r) => r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));

	public static void Write(BinaryWriter w, object o)
	{
		switch (o)
		{
			case null: w.Write((byte)0); break;
			case int i: w.Write((byte)1); w.Write(i); break;
			case bool b: w.Write((byte)2); w.Write(b); break;
			case float f: w.Write((byte)3); w.Write(f); break;
			case string s: w.Write((byte)4); w.Write(s); break;
			case Vector2 v: w.Write((byte)5); w.Write(v.x); w.Write(v.y); break;
			case Vector3 v: w.Write((byte)6); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
			case Quaternion q: w.Write((byte)7); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
			case Color c: w.Write((byte)8); w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); break;
			// Anything other than these eight types and null throws here, whereas TNet's own
			// serialisation also takes other types, such as arrays and lists.
			default: throw new ArgumentException("TNet can't send a " + o.GetType().Name);
		}
	}

	public static object Read(BinaryReader r)
	{
		switch (r.ReadByte())
		{
			case 1: return r.ReadInt32();
			case 2: return r.ReadBoolean();
			case 3: return r.ReadSingle();
			case 4: return r.ReadString();
			case 5: return new Vector2(r.ReadSingle(), r.ReadSingle());
			case 6: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 7: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 8: return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			default: return null;
		}
	}

	public static byte[] Args(object[] args) => Bytes(w => { w.Write((byte)args.Length); foreach (object o in args) Write(w, o); });

	public static object[] Args(byte[] b)
	{
		var r = new BinaryReader(new MemoryStream(b));
		var a = new object[r.ReadByte()];
		for (int i = 0; i < a.Length; i++) a[i] = Read(r);
		return a;
	}
}
}
