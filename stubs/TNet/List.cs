// Stands in for TNet's List<T> and ServerList: a growable array with a public size, and the lobby's server list.
using System.Collections.Generic;
using System.Net;

namespace TNet
{
public class List<T> : IEnumerable<T>
{
	public T[] buffer = new T[4];
	public int size;

	public int Count => size;
	public T this[int i] { get => buffer[i]; set => buffer[i] = value; }

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
		buffer[size++] = item;
	}

	public void RemoveAt(int i)
	{
		// Has no range check, unlike TNet's List, which ignores an index outside 0..size-1.
		System.Array.Copy(buffer, i + 1, buffer, i, --size - i);
		buffer[size] = default;
	}

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i >= 0) RemoveAt(i);
		return i >= 0;
	}

	public int IndexOf(T item) => System.Array.IndexOf(buffer, item, 0, size);
	public void Clear() { System.Array.Clear(buffer, 0, size); size = 0; }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public class ServerList
{
	public class Entry
	{
		public string name;
		public int playerCount;
		public IPEndPoint internalAddress;
		public IPEndPoint externalAddress;
		public long recordTime;
	}

	public List<Entry> list = new List<Entry>();

	// Adds or refreshes the server that answered at this address.
	public void Add(string name, int playerCount, IPEndPoint ip, long time)
	{
		Entry e = null;
		foreach (Entry x in list) if (x.internalAddress.Equals(ip)) e = x;
		if (e == null) list.Add(e = new Entry { internalAddress = ip, externalAddress = ip });
		e.name = name;
		e.playerCount = playerCount;
		e.recordTime = time;
	}

	public void Cleanup(long before)
	{
		for (int i = list.size; i-- > 0; ) if (list[i].recordTime < before) list.RemoveAt(i);
	}
}
}
