/*
 * Reads bytes from a socket through a temporary NetworkStream. Because the stream does not own the
 * socket by default, disposing it after each read leaves the socket open.
 */
using System.Net.Sockets;
using garsaLio.ExtensionsLegacy;

namespace garsaLio.Extensions;

public static class SocketExtensions
{
    public static NetworkStream GetStream(this Socket s, bool ownsSocket = false) => new(s, ownsSocket);

    public static byte SafeReceive(this Socket s)
    {
        using var ns = s.GetStream();

        return ns.SafeRead();
    }

    public static byte[] SafeReceive(this Socket s, int length)
    {
        using var ns = s.GetStream();

        return ns.SafeRead(length);
    }
}
