using System;

namespace TelriLia
{
    /// <summary>
    ///     Tells whether the list of computers changed at a network check
    /// </summary>
    public class NetworkArg : EventArgs
    {
        public NetworkArg(bool listChanged)
        {
            ListChanged = listChanged;
        }

        public bool ListChanged { get; }
    }
}
