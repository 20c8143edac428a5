/*
 * Checks the TCP reader over a real loopback connection. It should hand each received message to
 * one callback, then pass itself to a second callback when the peer closes, and drop its handler
 * once stopped. It also sends a DataTable packet through JSON and checks that the column types,
 * the values and a null cell all come back.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using TelriLia;
using TelriLia.Packets;
using Xunit;

namespace Tests
{
    public class TelriLiaTests
    {
        [Fact]
        public void ReadConnectedClientDeliversEachSendAndReportsClosing()
        {
            // Binding to port 0 lets the system pick any free loopback port.
            var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The current context is saved so the finally block can restore it.
            var context = SynchronizationContext.Current;
            try
            {
                listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                listener.Listen(1);
                client.Connect(listener.LocalEndPoint);
                // Blocking collections let the test wait, with a timeout, for callbacks that run
                // on other threads.
                var messages = new BlockingCollection<string>();
                var closed = new BlockingCollection<ReadConnectedClient>();
                // The reader gets the accepted server-side socket; messages.Add receives each
                // message text and closed.Add receives the reader itself.
                var reader = new ReadConnectedClient(listener.Accept(), messages.Add, closed.Add);
                // The closed callback follows an await, so it runs on the thread pool here.
                SynchronizationContext.SetSynchronizationContext(null);
                reader.Start();

                string message;
                // Each send is waited for before the next, so TCP cannot join the two into one
                // read of "firstsecond".
                client.Send(System.Text.Encoding.ASCII.GetBytes("first"));
                Assert.True(messages.TryTake(out message, 5000));
                Assert.Equal("first", message);
                client.Send(System.Text.Encoding.ASCII.GetBytes("second"));
                Assert.True(messages.TryTake(out message, 5000));
                Assert.Equal("second", message);

                // Shutting down and closing the client ends the reader's receive loop, which
                // should raise the closed callback.
                client.Shutdown(SocketShutdown.Both);
                client.Close();
                ReadConnectedClient gone;
                Assert.True(closed.TryTake(out gone, 5000));
                Assert.Same(reader, gone);
                // Stop releases the reader's socket, leaving Handler null.
                reader.Stop();
                Assert.Null(reader.Handler);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                client.Dispose();
                listener.Dispose();
            }
        }

        [Fact]
        public void DataTableItemCarriesTableThroughJson()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("RegNumber", typeof(string));
            table.Columns.Add("MOTdate", typeof(DateTime));
            table.Rows.Add(1, "AB12 CDE", new DateTime(2024, 5, 3));
            // The second row holds a null cell and a different date, to check both come back.
            table.Rows.Add(2, DBNull.Value, new DateTime(2023, 1, 31));
            var item = new DataTableItem("VehicleDetails");
            item.SetTable(table);

            // A table with no name is sent as a named copy; the caller's table keeps no name.
            Assert.Equal("", table.TableName);
            // ToString gives the item's JSON, and Json.NET builds a new item from it as a receiver
            // would.
            var received = JsonConvert.DeserializeObject<DataTableItem>(item.ToString());
            var copy = received.GetTable();

            Assert.Equal("VehicleDetails", received.Key);
            // Column types survive the trip, not only the values.
            Assert.Equal(typeof(int), copy.Columns["ID"].DataType);
            Assert.Equal(typeof(DateTime), copy.Columns["MOTdate"].DataType);
            Assert.Equal(2, copy.Rows.Count);
            Assert.Equal("AB12 CDE", copy.Rows[0]["RegNumber"]);
            // A null cell comes back as DBNull.Value.
            Assert.Equal(DBNull.Value, copy.Rows[1]["RegNumber"]);
            Assert.Equal(new DateTime(2023, 1, 31), copy.Rows[1]["MOTdate"]);
        }
    }
}
