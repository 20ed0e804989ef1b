using System.Net;

namespace TNet
{
/// <summary>
/// Web interface for reading GameServer lists.
/// </summary>

public abstract class LobbyServer : FileServer
{
	/// <summary>
	/// Network port the lobby is listening on.
	/// </summary>

	abstract public int port { get; }

	/// <summary>
	/// Whether it's currently active.
	/// </summary>

	abstract public bool isActive { get; }

	/// <summary>
	/// Start the lobby.
	/// </summary>

	abstract public bool Start (int listenPort);

	/// <summary>
	/// Stop the lobby.
	/// </summary>

	abstract public void Stop();

	/// <summary>
	/// Add the specified server to the lobby list.
	/// </summary>

	abstract public void AddServer (string name, int playerCount, IPEndPoint internalAddress, IPEndPoint externalAddress);

	/// <summary>
	/// Remove the specified server from the lobby list.
	/// </summary>

	abstract public void RemoveServer (IPEndPoint internalAddress, IPEndPoint externalAddress);
}
}
