// Stands in for TNet's networked object, behaviours, event receiver, player, targets and RFC/RCC attributes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TNet
{
public enum Target : byte { All, AllSaved, Others, OthersSaved, Host }

[AttributeUsage(AttributeTargets.Method)]
public class RFC : Attribute
{
	public int id;
	public RFC(int rid = 0) { id = rid; }
}

[AttributeUsage(AttributeTargets.Method)]
public class RCC : Attribute
{
	public int id;
	public RCC(int rid = 0) { id = rid; }
}

public class Player
{
	public int id;
	public string name;
	public Dictionary<string, object> data = new Dictionary<string, object>();

	public Player(int pid, string pname) { id = pid; name = pname; }

	public T Get<T>(string key) => data.TryGetValue(key, out object v) && v is T t ? t : default;
}

public class TNObject : MonoBehaviour
{
	// Ids the server hands out to created objects; scene objects use fixed ids below this.
	public const int firstDynamicID = 0x1000000;
	internal static Dictionary<int, TNObject> all = new Dictionary<int, TNObject>();
	static readonly Dictionary<Type, (MethodInfo m, int id)[]> mRFCs = new();

	int mID;
	public int ownerID;

	public int id
	{
		get => mID;
		set { mID = value; if (value != 0) all[value] = this; }
	}

	// The creator; the host for scene objects and for objects whose creator has left.
	public Player owner => TNManager.GetPlayer(ownerID) ?? TNManager.GetPlayer(TNManager.hostID);

	public bool isMine => ownerID != 0 && TNManager.GetPlayer(ownerID) != null ? ownerID == TNManager.playerID : TNManager.isHosting;

	public void Send(string rfcName, Target target, params object[] args) => TNManager.SendRFC(this, 0, rfcName, target, args);
	public void Send(int rfcID, Target target, params object[] args) => TNManager.SendRFC(this, rfcID, "", target, args);
	/// <summary>
	/// In this stub SendQuickly is the same as Send, whereas TNet sends it over UDP where it can,
	/// so it may arrive out of order or not at all.
	/// </summary>
	public void SendQuickly(string rfcName, Target target, params object[] args) => Send(rfcName, target, args);
	public void SendQuickly(int rfcID, Target target, params object[] args) => Send(rfcID, target, args);

	public void DestroySelf() => TNManager.Destroy(gameObject);

	// Runs the matching [RFC(id)] or [RFC] method on every script of this object.
	internal void Invoke(int rfcID, string rfcName, object[] args)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			Type t = mb.GetType();
			if (!mRFCs.TryGetValue(t, out var rfcs))
			{
				var found = new System.Collections.Generic.List<(MethodInfo, int)>();
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.GetCustomAttribute<RFC>() is RFC a) found.Add((m, a.id));
				mRFCs[t] = rfcs = found.ToArray();
			}
			foreach (var (m, id) in rfcs)
				if (rfcID != 0 ? id == rfcID : m.Name == rfcName) TNManager.Call(m, mb, args);
		}
	}
}

public class TNBehaviour : MonoBehaviour
{
	TNObject mTNO;

	public TNObject tno
	{
		get { if (mTNO == null) mTNO = GetComponent<TNObject>(); return mTNO; }
	}
}

public class TNEventReceiver : MonoBehaviour
{
	protected virtual void OnConnect(bool success, string message) { }
	protected virtual void OnDisconnect() { }
	protected virtual void OnJoinChannel(int channelID, bool success, string message) { }
	protected virtual void OnLeaveChannel(int channelID) { }

	internal void Connected(bool success, string message) => OnConnect(success, message);
	internal void Disconnected() => OnDisconnect();
	internal void JoinedChannel(int channelID, bool success, string message) => OnJoinChannel(channelID, success, message);
	internal void LeftChannel(int channelID) => OnLeaveChannel(channelID);
}
}
