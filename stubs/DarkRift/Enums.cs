// Replaces the DarkRift networking library: send modes and connection states.
namespace DarkRift
{
    /// <summary>Both modes travel over the same TCP connection, so both arrive, in order.</summary>
    public enum SendMode { Unreliable, Reliable }

    /// <summary>Disconnected first, so a new client reads Disconnected.</summary>
    public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }
}
