using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TelriLia
{
    /// <summary>
    ///     Connection checks for a client socket
    /// </summary>
    public static class SocketExtensions
    {
        /// <summary>
        ///     Microseconds IsConnected waits for the socket to become readable
        /// </summary>
        private const int PollTime = 10000;

        /// <summary>
        ///     True while the other end keeps the connection open: a socket that turns readable
        ///     with nothing to read has been closed. A disposed socket is not connected.
        /// </summary>
        public static Task<bool> IsConnected(this Socket socket)
        {
            try
            {
                return Task.FromResult(socket.Connected && !(socket.Poll(PollTime, SelectMode.SelectRead) && socket.Available == 0));
            }
            catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        ///     Give up the rest of the time slice, so the rest of a message can arrive
        /// </summary>
        public static void DoEvents(this Socket socket)
        {
            Thread.Sleep(1);
        }
    }
}
