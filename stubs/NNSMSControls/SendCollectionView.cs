// Stand-in for the maker's NNSMSControls library: the window that sends a collection of SMS packets.
// No SMS leaves the machine: "sending" a packet records its number and message, shown in this window
// and, for the number, in MobileListView.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TelriLia.Packets;

namespace NNSMSControls.Views
{
    public class SendCollectionView : Window
    {
        readonly DataGrid _packets = new DataGrid { IsReadOnly = true };
        readonly ObservableCollection<string> _sent = new ObservableCollection<string>();

        public SendCollectionView()
        {
            Title = "Send SMS";
            Width = 600;
            Height = 400;
            var panel = new DockPanel();
            var sent = new ListBox { ItemsSource = _sent, Height = 120 };
            DockPanel.SetDock(sent, Dock.Bottom);
            panel.Children.Add(sent);
            panel.Children.Add(_packets);
            Content = panel;
        }

        /// <summary>
        /// Lists the packets; for each one ticked Send, beforeSend runs on the UI thread (it sets
        /// the packet's Message), then the number and message are recorded as sent.
        /// </summary>
        public Task SendSMS(IEnumerable<SMSPacket> packets, Action<SMSPacket> beforeSend)
        {
            var list = packets.ToList();
            return Dispatcher.InvokeAsync(() =>
            {
                _packets.ItemsSource = list;
                foreach (var packet in list.Where(x => x.SendMesage))
                {
                    beforeSend(packet);
                    _sent.Add(packet.PhoneNumber + ": " + packet.Message);
                    MobileListView.Add(packet.PhoneNumber);
                    packet.SentMesage = true;
                }
                _packets.Items.Refresh();
            }).Task;
        }
    }
}
