/*
 * Keeps one TCP connection to a gateway device that exchanges "Key: value" text commands ending in
 * a blank line. Connect opens the socket with a 5-second limit and starts one background thread.
 * That thread polls for pending bytes, raises DataReceivedEvent with each chunk and passes the
 * decoded text to MessageHandler. The handler reacts to authentication acceptance by registering
 * the client in TCPClientFactory, marking the device Connected and starting the heartbeat. It also
 * records span listings, Pong replies and received SMS events, which it decodes, reassembles when
 * multi-part, and saves. Login sends credentials and later reads the status the handler wrote to
 * the database. Dispose sets LoopStop, which ends both the read loop and the heartbeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;

namespace BrineRex.TCPStack
{
    #region --Event Args Classes--

    /// <summary>
    /// Carries one received chunk as raw bytes, with the encoding used to read it, the device id,
    /// and the local time stamped at construction.
    /// </summary>
    public class Message
    {
        public byte[] Data { get; private set; }
        /// <summary>
        /// The text is decoded again on every read of this property.
        /// </summary>
        public string MessageString => _encoder.GetString(Data);
        public int DeviceID;
        public DateTime RecvTime;
        private Encoding _encoder = null;

        public Message(byte[] data, Encoding StringEncoder, int deviceID)
        {
            Data = data;
            _encoder = StringEncoder;
            DeviceID = deviceID;
            RecvTime = DateTime.Now;
        }
    }

    #endregion

    public class TCPClient
    {
        public int TCPClientID { get; set; }
        public TcpClient TcpClientInstance => _TcpClientInstance;

        public event EventHandler<Message> DelimiterDataReceivedEvent;
        public event EventHandler<Message> DataReceivedEvent;

        public Encoding StringEncoder { get; set; }
        public Encoding StringDecoder { get; set; }
        /// <summary>
        /// The default of 10 is the ASCII line feed; WriteLine appends it, and the read loop
        /// compares each byte against it.
        /// </summary>
        public byte Delimiter { get; set; }
        /// <summary>
        /// This stop flag is shared by ListenerLoop and HeartBeatDetect; both end once it is true.
        /// </summary>
        public bool LoopStop { get; set; }
        internal int ReadLoopIntervalMs { get; set; }
        /// <summary>
        /// Entries take the form "deviceId-span", one per span named in a "GSM span" reply.
        /// </summary>
        public List<string> spanList = new List<string>();

        /// <summary>
        /// The heartbeat round number, starting at 0, which is sent as the ActionID of each Ping
        /// and must be echoed back in the Pong.
        /// </summary>
        public int PingActionId;
        /// <summary>
        /// HeartBeatDetect clears this before each ping, and MessageHandler sets it when the
        /// matching Pong arrives.
        /// </summary>
        public bool PingStatus;
        /// <summary>
        /// This takes the values "Begining", "Timeout", "Connected", "Verifying" and "Verify
        /// Failed" in the shown code.
        /// </summary>
        public string DeviceConnectStatus;

        private TcpClient _TcpClientInstance = null;

        private List<byte> singleSentence = new List<byte>();
        private Thread _rxThread = null;

        public bool disposedValue = false;

        /// <summary>
        /// Holds the parts of multi-part SMS messages until every part sharing an id has arrived.
        /// </summary>
        public List<RecvSMSModel> RecvList = new List<RecvSMSModel>();

        public TCPClient(int deviceID)
        {
            TCPClientID = deviceID;
            StringEncoder = Encoding.UTF8;
            StringDecoder = Encoding.UTF8;
            ReadLoopIntervalMs = 10;
            Delimiter = 10;
            LoopStop = false;
            DeviceConnectStatus = "Begining";
            PingActionId = 0;
            PingStatus = true;
        }

        public bool Connect(string ServerIP, string ServerPort)
        {
            try
            {
                // An existing socket is reused, and one already connected returns true without
                // starting another receive thread.
                if (TcpClientInstance == null) _TcpClientInstance = new TcpClient();

                if (TcpClientInstance.Connected) return true;

                // A non-numeric port makes Convert.ToInt32 throw, which the catch below reports as
                // Timeout.
                var result = TcpClientInstance.BeginConnect(ServerIP, Convert.ToInt32(ServerPort), null, null);

                // This waits up to 5 seconds for the connect to finish.
                var success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5));
                if (!success)
                {
                    DeviceConnectStatus = "Timeout";
                    // The pending connect is dropped, so a later call starts on a new socket.
                    TcpClientInstance.Close();
                    _TcpClientInstance = null;
                    return false;
                }

                // When the wait finished but the socket is not connected, false is returned with
                // the status left unchanged.
                if (TcpClientInstance.Connected) DeviceConnectStatus = "Connected";
                else return false;

                StartRxThread();

                return true;
            }
            catch (Exception)
            {
                DeviceConnectStatus = "Timeout";
                return false;
            }
        }

        private void StartRxThread()
        {
            // This allows one receive thread per client; ListenerLoop clears the field when it
            // exits.
            if (_rxThread != null) return;
            _rxThread = new Thread(ListenerLoop);
            // As a background thread it does not keep the process alive after the windows close.
            _rxThread.IsBackground = true;
            _rxThread.Start();
        }

        private void ListenerLoop(object state)
        {
            // Exceptions from one pass are swallowed and polling goes on after the delay, so only
            // LoopStop ends the loop.
            while (!LoopStop)
            {
                try
                {
                    RunLoopRecv();
                }
                catch
                {
                }
                Thread.Sleep(ReadLoopIntervalMs);
            }
            _rxThread = null;
        }

        private void RunLoopRecv()
        {
            if (TcpClientInstance == null) return;
            if (!TcpClientInstance.Connected) { return; }

            var delimiter = Delimiter;
            var tcpClient = TcpClientInstance;
            var availableBytes = tcpClient.Available;
            // With nothing pending, this 10 ms sleep plus the loop's own 10 ms gives roughly one
            // idle poll every 20 ms.
            if (availableBytes == 0)
            {
                Thread.Sleep(10);
                return;
            }

            List<byte> buffer = new List<byte>();
            // Everything currently buffered is drained one byte at a time, so one chunk may hold
            // several protocol messages or part of one; the handler only tests the whole text with
            // Contains.
            while (tcpClient.Available > 0 && tcpClient.Connected)
            {
                byte[] oneByte = new byte[1];


                tcpClient.Client.Receive(oneByte, 0, 1, SocketFlags.None);
                buffer.AddRange(oneByte);

                if (oneByte[0] == delimiter)
                {
                    singleSentence.AddRange(oneByte);
                    singleSentence.Clear();
                }
                else
                {
                    singleSentence.AddRange(oneByte);
                }
            }

            if (buffer.Count > 0)
            {
                NotifyEndTransmissionRx(TCPClientID, buffer.ToArray());
                // Wait blocks the receive thread until the handler finishes, so chunks are handled
                // in arrival order; a handler exception surfaces here and is swallowed by
                // ListenerLoop.
                MessageHandler(TCPClientID, StringEncoder.GetString(buffer.ToArray())).Wait();
            }
        }

        /// <summary>
        /// Removes every '%', turns each pair of hex digits into a byte and decodes the bytes; for
        /// example, "%41%42" becomes bytes 0x41 0x42, which decode as "AB". An odd number of digits
        /// makes the last Substring throw.
        /// </summary>
        private static string ConvertHexToString(string hexInput, Encoding encoding)
        {
            hexInput = hexInput.Replace("%", "");
            int numberChars = hexInput.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hexInput.Substring(i, 2), 16);
            return encoding.GetString(bytes);
        }

        /// <summary>
        /// This yields uppercase hex with no separators; for example, "A" in UTF-8 gives "41".
        /// </summary>
        private static string ConvertStringToHex(string strInput, Encoding encoding)
        {
            var bytes = encoding.GetBytes(strInput);
            string hexOutput = BitConverter.ToString(bytes).Replace("-", string.Empty);
            return hexOutput;
        }

        private async Task MessageHandler(int TCPClientID, string msg)
        {
            await Task.Run(() =>
            {
                try
                {
                    //验证账户成功
                    if (msg.Contains("Authentication accepted"))
                    {
                        // TryAdd leaves an existing entry for this device in place. After the
                        // status update, HeartBeatDetect is started without being awaited, so its
                        // loop runs on its own.
                        TCPClientFactory.GetInstance().TCPClientDictionary.TryAdd(TCPClientID, this);
                        SendSMSView.SyncSpansListFromTCPFactory();
                        AddScheduledSMSView.SyncSpansListFromTCPFactory();
                        LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(TCPClientID, "Connected");

                        //开启心跳检测
                        HeartBeatDetect();
                    }
                    if (msg.Contains("GSM span"))
                    {
                        // For "GSM span 1: Up\r\nGSM span 2: Up" on device 7, the split gives "1",
                        // " Up\r\n", "2", " Up". Taking every even index yields "7-1" and "7-2",
                        // which relies on the text starting with "GSM span ".
                        string[] GSMSpan = msg.Split(new string[] { "GSM span ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < GSMSpan.Length; i += 2)
                        {
                            string span = TCPClientID.ToString() + "-" + GSMSpan[i];
                            spanList.Add(span);
                        }
                        SendSMSView.SyncSpansListFromTCPFactory();
                        AddScheduledSMSView.SyncSpansListFromTCPFactory();
                    }
                    //心跳检测
                    if (msg.Contains("Ping"))
                    {
                        // Only the Pong carrying the current round's ActionID counts; with
                        // PingActionId 3 it must contain "ActionID: 3\r\nPing: Pong\r\n\r\n".
                        if (msg.Contains(string.Format("ActionID: {0}\r\nPing: Pong\r\n\r\n", this.PingActionId)))
                            PingStatus = true;
                    }
                    //收到短信
                    if (msg.Contains("Event: ReceivedSMS"))
                    {
                        msg = msg.Replace("\r\n", "");
                        msg = msg.Replace("+", " ");
                        // After line breaks are removed and '+' becomes a space, the labels split
                        // the event so that [1] is the command id, [2] the span, [3] the sender,
                        // [4] the receive time, [5] the index, [6] the total, [7] the Smsc and [8]
                        // the content. This only holds when every label appears in this order with
                        // a non-empty value.
                        string[] splitRecv = msg.Split(new string[] { "smscommandID:", "GsmSpan:", "Sender:", "Recvtime:", "Index:", "Total:", "Smsc:", "Content:", "--END SMS EVENT" }, StringSplitOptions.RemoveEmptyEntries);
                        int id = 0;
                        int.TryParse(splitRecv[1], out id);
                        splitRecv[3] = splitRecv[3].Replace("\r\n", "");
                        splitRecv[4].Trim();
                        // Convert.ToDateTime parses with the current culture, and a bad value
                        // throws out of the handler.
                        DateTime recvTime = Convert.ToDateTime(splitRecv[4]);
                        int total = 1;
                        // A failed TryParse sets total to 0, not 1, so such a message takes the
                        // single-part branch below.
                        int.TryParse(splitRecv[6], out total);
                        int index = 1;
                        int.TryParse(splitRecv[5], out index);

                        //处理短信编码转换

                        string tempHex = string.Empty;
                        // Content marked with "%EF%BB%BF" is treated as percent-encoded UTF-8: the
                        // marker is dropped and the remaining text is decoded.
                        if (splitRecv[8].Contains("%EF%BB%BF"))
                        {
                            splitRecv[8] = splitRecv[8].Replace("%EF%BB%BF", "");

                            // This builds a string of hex bytes: each "%XX" triplet is copied, and
                            // every other character is replaced by its UTF-8 bytes behind a '%'.
                            // For example, "%41b" becomes "%41%62", which decodes as "Ab".
                            for (int c = 0; c < splitRecv[8].Length; c++)
                            {
                                if (splitRecv[8][c] == '%')
                                {
                                    tempHex += splitRecv[8].Substring(c, 3);
                                    c += 2;
                                    continue;
                                }
                                else
                                {
                                    var ss = splitRecv[8][c].ToString();
                                    var cc = ConvertStringToHex(ss, Encoding.UTF8);
                                    cc = "%" + cc;
                                    tempHex += cc;
                                }
                            }
                            splitRecv[8] = ConvertHexToString(tempHex, Encoding.UTF8);
                        }
                        if (total > 1)
                        {
                            // The new part is stored first, so the scan below counts it together
                            // with the earlier parts of the same id.
                            RecvList.Add(new RecvSMSModel(id, total, index, splitRecv[8]));

                            int runningCount = 0;
                            string concatContent = string.Empty;

                            List<RecvSMSModel> temp = new List<RecvSMSModel>();
                            List<int> removeLists = new List<int>();

                            foreach (var item in RecvList)
                            {
                                if (item.id == id)
                                {
                                    temp.Add(new RecvSMSModel(item.id, item.total, item.index, item.content));
                                    runningCount++;
                                    removeLists.Add(RecvList.FindIndex(item2 => item2.Equals(item)));
                                }
                                // The message is complete when the count of parts with this id
                                // reaches the total; for a total of 3, the third arrival
                                // concatenates the parts in index order 1, 2, 3.
                                if (item.id == id && runningCount == item.total)
                                {
                                    for (int i = 1; i <= item.total; i++)
                                    {
                                        foreach (RecvSMSModel item2 in temp)
                                        {
                                            if (item2.index == i) concatContent += item2.content;
                                        }
                                    }

                                    // Indexes are removed from highest to lowest so that each
                                    // RemoveAt leaves the positions still to be removed unshifted.
                                    removeLists.Sort((int x, int y) => -x.CompareTo(y));
                                    foreach (int i in removeLists)
                                    {
                                        RecvList.RemoveAt(i);
                                    }
                                    splitRecv[2] = splitRecv[2].Trim();
                                    // The port is stored as "deviceId-span", the same form as the
                                    // spanList entries.
                                    splitRecv[2] = TCPClientID.ToString() + "-" + splitRecv[2];
                                    LocalDataAccess.GetInstance().SaveInSMSInfo(splitRecv[2], splitRecv[3], concatContent, "false", recvTime);

                                    break;
                                }

                            }

                        }
                        else
                        {
                            splitRecv[2] = splitRecv[2].Trim();
                            splitRecv[2] = TCPClientID.ToString() + "-" + splitRecv[2];
                            LocalDataAccess.GetInstance().SaveInSMSInfo(splitRecv[2], splitRecv[3], splitRecv[8], "false", recvTime);
                        }
                    }
                }
                catch (Exception)
                {
                    // Rethrowing faults the task, which the Wait in RunLoopRecv then surfaces.
                    throw;
                }
            });
        }

        /// <summary>
        /// Pings every 60 seconds (3 seconds waiting for the Pong plus 57 idle). A missing Pong
        /// marks the device Timeout and removes the client from the factory, which disposes it; the
        /// round number resets to 0.
        /// </summary>
        private async Task HeartBeatDetect()
        {
            while (!LoopStop)
            {
                try
                {
                    string amiCommand = string.Format("ActionID: {0}\r\nAction: Ping\r\n\r\n", PingActionId);
                    // Cleared before sending; the receive handler sets it back when the matching
                    // Pong arrives.
                    PingStatus = false;
                    Write(amiCommand);
                    await Task.Delay(TimeSpan.FromSeconds(3));
                    if (!PingStatus)
                    {
                        LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(TCPClientID, "Timeout");
                        TCPClientFactory.GetInstance().RemoveClient(TCPClientID);
                        PingActionId = 0;
                        break;
                    }
                    // The next round expects a Pong for the incremented id, for example 0, 1, 2
                    // and so on.
                    PingActionId += 1;
                    await Task.Delay(TimeSpan.FromSeconds(57));

                }
                catch
                {
                    LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(TCPClientID, "Timeout");
                    TCPClientFactory.GetInstance().RemoveClient(TCPClientID);
                    PingActionId = 0;
                    break;
                }
            }
        }

        private void NotifyDelimiterMessageRx(int deviceID, byte[] msg)
        {
            if (DelimiterDataReceivedEvent != null)
            {
                var e = new Message(msg, StringEncoder, deviceID);
                DelimiterDataReceivedEvent(this, e);
            }
        }

        /// <summary>
        /// This runs on the receive thread and hands subscribers the whole chunk, not one delimited
        /// line.
        /// </summary>
        private void NotifyEndTransmissionRx(int deviceID, byte[] msg)
        {
            if (DataReceivedEvent != null)
            {
                var e = new Message(msg, StringEncoder, deviceID);
                DataReceivedEvent(this, e);
            }
        }

        public void Write(byte[] data)
        {
            // The instance is null before Connect or after Dispose has cleared it.
            if (TcpClientInstance == null) { throw new Exception("Cannot send data to a null TcpClient (check to see if Connect was called)"); }

            TcpClientInstance.GetStream().Write(data, 0, data.Length);
        }

        /// <summary>
        /// A failed write marks the device Timeout, removes this client from the factory and
        /// disposes it, so callers see no exception.
        /// </summary>
        public void Write(string data)
        {
            if (data == null) return;
            try
            {
                Write(StringEncoder.GetBytes(data));
            }
            catch
            {
                LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(this.TCPClientID, "Timeout");
                TCPClientFactory.GetInstance().RemoveClient(this.TCPClientID);
                Dispose();
            }
        }

        public void WriteLine(string data)
        {
            if (string.IsNullOrEmpty(data)) return;

            // The last char is compared numerically with the delimiter byte, so "abc\n" is sent as
            // is and "abc" gets "\n" appended.
            if (data.LastOrDefault() != Delimiter)
            {
                //append the delimiter
                Write(data + StringEncoder.GetString(new byte[] { Delimiter }));
            }
            else Write(data);
        }

        /// <summary>
        /// Sends the credentials, waits 3 seconds, then reads the status that MessageHandler may
        /// have written. "Connected" means authentication was accepted, so the spans are requested;
        /// a status still at "Verifying" means it was not, so verification fails. Any other status
        /// is left unchanged.
        /// </summary>
        public async Task Login(string loginInfo, int deviceID)
        {
            Write(loginInfo);
            await Task.Delay(TimeSpan.FromSeconds(3)).ConfigureAwait(false);

            if (LocalDataAccess.GetInstance().GetDeviceConnectStatusById(deviceID) == "Connected")
            {
                DeviceConnectStatus = "Connected";
                string smsCommand = "Action: smscommand\r\ncommand: gsm show spans\r\n\r\n";
                Write(smsCommand);
            }
            else if (LocalDataAccess.GetInstance().GetDeviceConnectStatusById(deviceID) == "Verifying")
            {
                LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(deviceID, "Verify Failed");
                DeviceConnectStatus = "Verify Failed";
            }
        }

        /// <summary>
        /// Runs its body once, guarded by disposedValue. It sets LoopStop so the receive loop and
        /// heartbeat end, then tries to send a logoff and close the socket, ignoring any error.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The flag is set first because a failing Write below calls RemoveClient and
                // Dispose again, and that nested call must return at once.
                disposedValue = true;
                if (disposing)
                {
                }

                LoopStop = true;
                if (TcpClientInstance != null)
                {
                    try
                    {
                        Write("Action: Logoff\r\n");
                        TcpClientInstance.Close();
                    }
                    catch
                    {
                    }
                    _TcpClientInstance = null;
                }
            }
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
        }
    }
}
