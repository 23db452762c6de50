using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrineRex.TCPStack;
using GatewayStub;

namespace BrineRex.Tests
{
    /// <summary>
    /// The gateway stand-in on a free loopback port, with what it prints kept for the test.
    /// </summary>
    public sealed class GatewayPeer : IDisposable
    {
        private readonly StringWriter printed = new StringWriter();

        public GatewayPeer()
        {
            Gateway = new Gateway(0, "admin", "admin", 2, printed);
            Gateway.Start();
        }

        public Gateway Gateway { get; }

        public string Port => Gateway.Port.ToString();

        /// <summary>
        /// A client logged in to the stand-in and put into TCPClientFactory under deviceId, as the
        /// receive handler does once the device accepts the login.
        /// </summary>
        public TCPClient LoggedInClient(int deviceId)
        {
            var client = new TCPClient(deviceId);
            if (!client.Connect("127.0.0.1", Port)) throw new InvalidOperationException(client.DeviceConnectStatus);
            client.Write("Action: Login\r\nUsername: admin\r\nSecret: admin\r\n\r\n");
            Thread.Sleep(300);
            TCPClientFactory.GetInstance().TCPClientDictionary[deviceId] = client;
            return client;
        }

        /// <summary>
        /// The lines the stand-in printed, once there are at least count of them or time is up.
        /// </summary>
        public string[] Printed(int count, int seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            string[] lines;
            while ((lines = printed.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)).Length < count
                && clock.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(50);
            }
            return lines;
        }

        public void Dispose()
        {
            foreach (var client in TCPClientFactory.GetInstance().TCPClientDictionary.Values) client.Dispose();
            TCPClientFactory.GetInstance().TCPClientDictionary.Clear();
            Gateway.Stop();
        }
    }
}
