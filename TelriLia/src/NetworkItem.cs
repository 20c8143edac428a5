using System.Net;

namespace TelriLia
{
    #region Network Item
    /// <summary>
    ///     One computer on the network
    /// </summary>
    public class NetworkItem
    {
        public NetworkItem(string name, IPAddress address)
        {
            Name = name;
            Address = address;
        }

        /// <summary>
        ///     The computer name
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     The computer IP address
        /// </summary>
        public IPAddress Address { get; }

        /// <summary>
        ///     True when the computer answered the last status check
        /// </summary>
        public bool IsOnline { get; set; }
    }
    #endregion
}
