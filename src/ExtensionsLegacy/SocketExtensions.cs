using System;
using System.IO;
using System.Net.Sockets;

namespace garsaLio.ExtensionsLegacy
{
    /// <summary>
    /// Erweiterungsmethoden um einfacher Sockets benutzen zu können.
    /// </summary>
    [Obsolete]
    public static class SocketExtensions
    {
        /// <summary>
        /// Holt sich den Stream des Sockets.
        /// </summary>
        public static NetworkStream GetStream(this Socket s, bool ownsSocket = false) => new(s, ownsSocket);

        /// <summary>
        /// Liest ein Byte sicher aus.
        /// </summary>
        public static byte   SafeReceive(this Socket s)                  { using var str = s.GetStream(); return str.SafeRead(); }
        /// <summary>
        /// Liest eine Länge von Bytes sicher aus.
        /// </summary>
        public static byte[] SafeReceive(this Socket s, int length) { using var str = s.GetStream(); return str.SafeRead(length); }
    }
}
