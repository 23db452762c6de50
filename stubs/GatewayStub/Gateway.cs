// Stand-in for the GSM gateway device that BrineRex manages: a plain server on the device's
// manager port, written from what TCPClient and the view models send and parse. It checks the
// login, lists its spans, answers pings, prints each SMS it is asked to send and delivers
// received SMS to the logged-in clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GatewayStub
{
    public class Gateway
    {
        /// <summary>
        /// Characters of text one received-SMS part carries; a longer text goes in several parts.
        /// </summary>
        public const int PartLength = 67;

        private readonly TcpListener listener;
        private readonly string username;
        private readonly string secret;
        private readonly int spans;
        private readonly TextWriter output;
        private readonly List<Session> loggedIn = new List<Session>();
        private int nextSmsId;

        public Gateway(int port, string username, string secret, int spans, TextWriter output)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.username = username;
            this.secret = secret;
            this.spans = spans;
            this.output = TextWriter.Synchronized(output);
        }

        /// <summary>
        /// The port it listens on; a free one when it was started with port 0.
        /// </summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            listener.Stop();
            lock (loggedIn)
            {
                foreach (Session session in loggedIn) session.Client.Close();
                loggedIn.Clear();
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(new Session(client)));
            }
        }

        /// <summary>
        /// Reads header lines up to each blank line and answers the message they make.
        /// </summary>
        private void Serve(Session session)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                var reader = new StreamReader(session.Client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Equals("Action: Logoff", StringComparison.OrdinalIgnoreCase)) break;
                    if (line.Length > 0)
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                        continue;
                    }
                    if (headers.Count > 0) Answer(session, headers);
                    headers.Clear();
                }
            }
            catch (Exception)
            {
            }
            lock (loggedIn) loggedIn.Remove(session);
            session.Client.Close();
        }

        private void Answer(Session session, Dictionary<string, string> headers)
        {
            headers.TryGetValue("Action", out string action);
            if ("Login".Equals(action, StringComparison.OrdinalIgnoreCase))
            {
                headers.TryGetValue("Username", out string user);
                headers.TryGetValue("Secret", out string given);
                if (user == username && given == secret)
                {
                    lock (loggedIn) if (!loggedIn.Contains(session)) loggedIn.Add(session);
                    session.Write("Response: Success\r\nMessage: Authentication accepted\r\n\r\n");
                }
                else
                {
                    session.Write("Response: Error\r\nMessage: Authentication failed\r\n\r\n");
                }
                return;
            }
            if (!IsLoggedIn(session)) return;
            if ("Ping".Equals(action, StringComparison.OrdinalIgnoreCase))
            {
                headers.TryGetValue("ActionID", out string actionId);
                session.Write("ActionID: " + actionId + "\r\nPing: Pong\r\n\r\n");
            }
            else if ("smscommand".Equals(action, StringComparison.OrdinalIgnoreCase) && headers.TryGetValue("command", out string command))
            {
                RunCommand(session, command);
            }
        }

        private bool IsLoggedIn(Session session)
        {
            lock (loggedIn) return loggedIn.Contains(session);
        }

        private void RunCommand(Session session, string command)
        {
            if (command == "gsm show spans")
            {
                // The list starts right at the first line: the client splits on "GSM span " and ":".
                var list = new StringBuilder();
                for (int span = 1; span <= spans; span++) list.Append("GSM span " + span + ": Up, Active\r\n");
                session.Write(list.Append("\r\n").ToString());
                return;
            }
            const string send = "gsm send sms ";
            if (!command.StartsWith(send)) return;
            // <span> <number> "%EF%BB%BF %XX%XX..." 1
            string[] parts = command.Substring(send.Length).Split(new[] { ' ' }, 3);
            if (parts.Length < 3) return;
            string body = parts[2];
            int open = body.IndexOf('"');
            int close = body.LastIndexOf('"');
            if (open < 0 || close <= open) return;
            string text = PercentDecode(body.Substring(open + 1, close - open - 1).Replace("%EF%BB%BF", "").Trim());
            output.WriteLine(parts[0] + ", " + parts[1] + ", " + text);
        }

        /// <summary>
        /// Delivers an SMS from sender on span to every logged-in client, as one received-SMS event
        /// per part of at most PartLength characters; the parts share one id.
        /// </summary>
        public void Deliver(string span, string sender, string text)
        {
            int id = Interlocked.Increment(ref nextSmsId);
            int total = Math.Max(1, (text.Length + PartLength - 1) / PartLength);
            string recvTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            List<Session> sessions;
            lock (loggedIn) sessions = new List<Session>(loggedIn);
            for (int index = 1; index <= total; index++)
            {
                int start = (index - 1) * PartLength;
                string part = text.Substring(start, Math.Min(PartLength, text.Length - start));
                // Values follow their labels directly: the client splits on the labels and keeps
                // what stands between them.
                string message = "Event: ReceivedSMS\r\nsmscommandID:" + id + "\r\nGsmSpan:" + span +
                    "\r\nSender:" + sender + "\r\nRecvtime:" + recvTime + "\r\nIndex:" + index +
                    "\r\nTotal:" + total + "\r\nSmsc:0\r\nContent:%EF%BB%BF" + PercentEncode(part) +
                    "\r\n--END SMS EVENT--\r\n\r\n";
                foreach (Session session in sessions)
                {
                    try
                    {
                        session.Write(message);
                    }
                    catch (Exception)
                    {
                    }
                }
                // The client takes each burst of bytes as one message, so parts go apart.
                if (index < total) Thread.Sleep(300);
            }
        }

        public static string PercentEncode(string text)
        {
            var encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(text)) encoded.Append('%').Append(b.ToString("X2"));
            return encoded.ToString();
        }

        public static string PercentDecode(string hex)
        {
            var bytes = new List<byte>();
            for (int i = 0; i + 2 < hex.Length && hex[i] == '%'; i += 3) bytes.Add(Convert.ToByte(hex.Substring(i + 1, 2), 16));
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private class Session
        {
            public Session(TcpClient client)
            {
                Client = client;
            }

            public TcpClient Client { get; }

            /// <summary>
            /// One write a message, so the client reads it as one burst.
            /// </summary>
            public void Write(string message)
            {
                byte[] data = Encoding.UTF8.GetBytes(message);
                lock (this) Client.GetStream().Write(data, 0, data.Length);
            }
        }
    }
}
