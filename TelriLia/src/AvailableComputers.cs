using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TelriLia
{
    #region Available Computers
    /// <summary>
    ///     The computers known on the network: this machine and the computers added to the list.
    ///     No address range is scanned. Entries may be null.
    /// </summary>
    public class AvailableComputers : List<NetworkItem>
    {
        /// <summary>
        ///     Milliseconds a computer has to answer a status check
        /// </summary>
        private const int PingTimeout = 1000;

        public AvailableComputers()
        {
            Add(LocalIP);
        }

        /// <summary>
        ///     Forget the added computers, keeping this machine
        /// </summary>
        public void ClearList()
        {
            Clear();
            Add(LocalIP);
        }

        /// <summary>
        ///     Ping each known computer and record whether it answered
        /// </summary>
        public void GetStatus()
        {
            NetworkItem[] items;
            // The list is read under the lock NetworkList takes to change it
            lock (this)
            {
                items = this.Where(x => x != null).ToArray();
            }
            using (var ping = new Ping())
            {
                foreach (var item in items)
                {
                    try
                    {
                        item.IsOnline = ping.Send(item.Address, PingTimeout).Status == IPStatus.Success;
                    }
                    catch (PingException)
                    {
                        item.IsOnline = false;
                    }
                }
            }
        }

        /// <summary>
        ///     This machine: its name and first IPv4 address on a working network card, else the
        ///     loopback address
        /// </summary>
        public static NetworkItem LocalIP
        {
            get
            {
                var address = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                    .Select(x => x.Address)
                    .FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
                return new NetworkItem(Dns.GetHostName(), address ?? IPAddress.Loopback);
            }
        }
    }
    #endregion
}
