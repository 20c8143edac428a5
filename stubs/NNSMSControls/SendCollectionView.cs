// Stand-in for the maker's NNSMSControls library: the window that sends a collection of SMS packets.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using TelriLia.Packets;

namespace NNSMSControls.Views
{
    public class SendCollectionView : Window
    {
        public Task SendSMS(IEnumerable<SMSPacket> packets, Action<SMSPacket> beforeSend)
        {
            return Task.FromResult(0);
        }
    }
}
