using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TelriLia
{
    #region Connected Clients
    /// <summary>
    ///     A class that handles all communication for a clients connection
    /// </summary>
    public class ReadConnectedClient
    {
        #region Construction/Destruction
        /*-------------------------------------------------------------------*/
        /*  Contructors/Destructors                                          */
        /*-------------------------------------------------------------------*/
        /// <summary>
        ///     Standart Constructor
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="mesageReceived"></param>
        /// <param name="socketClosed"></param>
        public ReadConnectedClient(Socket handler, Action<string> mesageReceived, Action<ReadConnectedClient> socketClosed)
        {
            _socketClosed = socketClosed;
            Handler = handler;
            _mesageReceived = mesageReceived;
        }

        /// <summary>
        ///     De constructor
        /// </summary>
        ~ReadConnectedClient()
        {
            // If Stop was never called, the finalizer still releases the socket.
            Stop();
        }

        /// <summary>
        ///     Stop the Client Connection
        /// </summary>
        public void Stop()
        {
            // Clearing this first makes the read loop in Start exit on its next pass.
            IsConnected = false;
            // Shutdown and Close are only attempted while the socket reports connected. Dispose
            // below runs either way.
            if (Handler?.IsConnected().Result == true)
            {
                Handler.Shutdown(SocketShutdown.Both);
                Handler.Close();
            }

            Handler?.Dispose();
            // With Handler null, later Send calls return without sending.
            Handler = null;
        }
        #endregion

        #region Helper Methods
        /*-------------------------------------------------------------------*/
        /*  Helper Methods                                                   */
        /*-------------------------------------------------------------------*/
        /// <summary>
        ///     Start the ReadConnected Client Class
        /// </summary>
        public async void Start()
        {
            // Reading and the message callback run on a worker thread. The closed callback runs
            // after the loop ends.
            var read = Task.Factory.StartNew(() =>
            {
                IsConnected = true;
                // Stop may clear Handler from another thread, so the loop keeps its own reference.
                var handler = Handler;
                var message = string.Empty;
                // The loop ends when Stop clears IsConnected or the socket no longer reports
                // connected.
                while (IsConnected && handler.IsConnected().Result)
                {
                    if (handler.Available >= 1)
                    {
                        // The buffer is one byte larger than Available. Only the b bytes actually
                        // received are decoded, e.g. 10 available gives an 11-byte buffer.
                        var bytes = new byte[handler.Available + 1];
                        var b = handler.Receive(bytes);
                        // ASCII decoding turns any byte above 127 into '?'.
                        message += Encoding.ASCII.GetString(bytes, 0, b);
                        handler.DoEvents();
                    }
                    else
                    {
                        // A message is delivered whenever no bytes are waiting. There is no
                        // delimiter, so timing decides whether sends arrive split or merged.
                        if (message != string.Empty)
                        {
                            _mesageReceived.Invoke(message);
                            message = string.Empty;
                        }
                    }
                }
            });

            // A Stop from another thread may shut the socket during a pass of the loop; that ends
            // the read like a closed connection.
            try
            {
                await read;
            }
            catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
            {
            }

            // Notify that the Client Connection has been removed
            _socketClosed.Invoke(this);
        }

        /// <summary>
        ///     Send a JSon Message back to the Client
        /// </summary>
        /// <param name="message">Message to send</param>
        public void Send(string message)
        {
            // Empty messages and stopped clients send nothing.
            if (string.IsNullOrEmpty(message) || Handler == null) return;

            // Send errors are ignored, so the caller gets no signal of failure.
            try
            {
                // Send the message to the client in ASCII
                Handler.Send(Encoding.ASCII.GetBytes(message));
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Properties
        /*-------------------------------------------------------------------*/
        /*  Local Variables                                                  */
        /*-------------------------------------------------------------------*/
        /// <summary>
        ///     Gets the client Handler
        /// </summary>
        public Socket Handler { get; private set; }

        /// <summary>
        ///     Gets or Sets the Connection status of the read
        /// </summary>
        public bool IsConnected { get; private set; }
        #endregion

        #region Variables
        /// <summary>
        /// Function To Call when client message is received
        /// </summary>
        private readonly Action<string> _mesageReceived;

        /// <summary>
        ///     Function to call when a client socket is closed
        /// </summary>
        private readonly Action<ReadConnectedClient> _socketClosed;
        #endregion
    }
    #endregion
}
