using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrineRex.DataAccess;
using BrineRex.TCPStack;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class GatewayTests
    {
        [Fact]
        public void ConnectReachesTheDeviceAndAClosedPortEndsInTimeout()
        {
            using (var peer = new GatewayPeer())
            {
                // This client's device ID has no database row; Connect reports the result through
                // its return value and DeviceConnectStatus.
                var client = new TCPClient(1);
                Assert.True(client.Connect("127.0.0.1", peer.Port));
                Assert.Equal("Connected", client.DeviceConnectStatus);
                client.Dispose();
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port; stopping the listener leaves that port with
            // nothing listening on it.
            string closedPort = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            (int saved, int deviceId) = LocalDataAccess.GetInstance().SaveDeviceInfo("closed", "127.0.0.1", closedPort, "admin", "admin");
            TCPClientFactory.GetInstance().AddClient(deviceId, "127.0.0.1", closedPort, "Action: Login\r\n\r\n").Wait();
            Assert.Equal("Timeout", LocalDataAccess.GetInstance().GetDeviceConnectStatusById(deviceId));
            LocalDataAccess.GetInstance().DeleteSelectedDeviceInfo(deviceId);

            // A device whose accept queue is full lets the first Connect time out; the next one starts receiving.
            var slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start(0);
            string slowPort = ((IPEndPoint)slow.LocalEndpoint).Port.ToString();
            var queued = new TcpClient("127.0.0.1", int.Parse(slowPort));
            var late = new TCPClient(1);
            Assert.False(late.Connect("127.0.0.1", slowPort));
            // Accepting the queued connection frees room in the queue, so the second Connect can
            // get through.
            slow.AcceptTcpClient();
            var received = new ManualResetEventSlim();
            late.DataReceivedEvent += (sender, message) => received.Set();
            Assert.True(late.Connect("127.0.0.1", slowPort));
            // A single newline byte from the accepted side should raise DataReceivedEvent within
            // five seconds.
            slow.AcceptTcpClient().GetStream().Write(new byte[] { 10 }, 0, 1);
            Assert.True(received.Wait(5000));
            late.Dispose();
            queued.Dispose();
            slow.Stop();
        }

        [Fact]
        public void SendSMSWritesTheCommandAndRecordsSuccessfulOrFailed()
        {
            using (var peer = new GatewayPeer())
            {
                // Only ID 7 gets a logged-in client in the factory; ID 8, used below, has none.
                peer.LoggedInClient(7);
                string command = "Action: smscommand\r\ncommand: gsm send sms 2 5551 \"%EF%BB%BF %C3%A9%74%C3%A9\" 1\r\n\r\n";
                TCPClientFactory.GetInstance().SendSMS("7-2", "5551", "gateway été", 7, command).Wait();
                Assert.Equal("2, 5551, été", peer.Printed(1).Single());
                TCPClientFactory.GetInstance().SendSMS("8-2", "5552", "gateway été", 8, command).Wait();
            }

            // This content is used only in this test, so Single picks one row for each number.
            var rows = LocalDataAccess.GetInstance().SyncOutSMSToView().Where(row => row.Content == "gateway été").ToList();
            Assert.Equal("Failed", rows.Single(row => row.Sender == "5552").State);
            Assert.Equal("Successful", rows.Single(row => row.Sender == "5551").State);
        }

        [Fact]
        public void SendingToAStoppedDeviceMarksItTimeout()
        {
            int deviceId;
            using (var peer = new GatewayPeer())
            {
                deviceId = LocalDataAccess.GetInstance().SaveDeviceInfo("stopped", "127.0.0.1", peer.Port, "admin", "admin").Item2;
                peer.LoggedInClient(deviceId);
                peer.Gateway.Stop();
                string command = "Action: smscommand\r\ncommand: gsm send sms 1 5551 \"%EF%BB%BF%61\" 1\r\n\r\n";
                TCPClientFactory.GetInstance().SendSMS(deviceId + "-1", "5551", "a", deviceId, command).Wait();
                TCPClientFactory.GetInstance().SendSMS(deviceId + "-1", "5552", "a", deviceId, command).Wait();
            }

            Assert.Equal("Timeout", LocalDataAccess.GetInstance().GetDeviceConnectStatusById(deviceId));
            LocalDataAccess.GetInstance().DeleteSelectedDeviceInfo(deviceId);
        }
    }
}
