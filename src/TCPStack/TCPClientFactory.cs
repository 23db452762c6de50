/*
 * Keeps the process-wide registry of gateway connections, keyed by device id. AddClient connects
 * and logs in a new TCPClient on a worker thread, and tryingList stops two attempts for the same
 * device from running together. A client enters the dictionary only when its own handler sees the
 * gateway accept authentication. RemoveClient takes a client out, refreshes the span lists and
 * disposes it. SendSMS writes a prepared command to a connected client and records the outgoing
 * message as Successful or Failed.
 */
using Quartz;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.View;

namespace BrineRex.TCPStack
{
    public class TCPClientFactory : NotifyBase
    {
        private ConcurrentDictionary<int, TCPClient> _TCPClientDictionary;
        public ConcurrentDictionary<int, TCPClient> TCPClientDictionary
        {
            get
            {
                return _TCPClientDictionary;
            }
            set { _TCPClientDictionary = value; }
        }

        /// <summary>
        /// Holds the ids of devices with a connection attempt in progress, read and changed only
        /// under a lock on the list itself.
        /// </summary>
        public List<int> tryingList = new List<int>();

        public TCPClientFactory()
        {
            TCPClientDictionary = new ConcurrentDictionary<int, TCPClient>();
        }
        private static TCPClientFactory instance = null;
        /// <summary>
        /// The instance is created on the first call and shared afterwards.
        /// </summary>
        public static TCPClientFactory GetInstance()
        {
            return instance ?? (instance = new TCPClientFactory());
        }
        public async Task AddClient(int deviceID, string deviceIP, string devicePort, string loginInfo)
        {
            await Task.Run(() =>
            {
                //如果连接正在连接中,不需要重新连接
                lock (tryingList)
                {
                    foreach (int item in tryingList)
                    {
                        // A device already being tried makes this call return without doing
                        // anything.
                        if (item == deviceID) return;
                    }
                    tryingList.Add(deviceID);
                }
                TCPClient t = new TCPClient(deviceID);
                if (t.Connect(deviceIP, devicePort))
                {
                    // Verifying is the status that Login later turns into "Verify Failed" unless
                    // the client's handler has set Connected by then.
                    LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(deviceID, "Verifying");
                    t.DeviceConnectStatus = "Verifying";
                    // Login is not awaited, so the id leaves tryingList as soon as Connect has
                    // finished, before the login result is known.
                    t.Login(loginInfo, deviceID);
                }
                else
                {
                    LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(deviceID, "Timeout");
                    t.DeviceConnectStatus = "Timeout";
                }
                lock (tryingList) tryingList.Remove(deviceID);
            });
        }

        public async Task RemoveClient(int deviceId)
        {
            await Task.Run(() =>
            {
                TCPClient t;
                foreach (KeyValuePair<int, TCPClient> item in TCPClientDictionary)
                {
                    if (item.Key == deviceId)
                    {
                        // Removing while enumerating is allowed for ConcurrentDictionary, so the
                        // loop may continue past the removed key.
                        GetInstance().TCPClientDictionary.TryRemove(deviceId, out t);
                        SendSMSView.SyncSpansListFromTCPFactory();
                        AddScheduledSMSView.SyncSpansListFromTCPFactory();

                        // Dispose sends a logoff, closes the socket and stops this client's
                        // receive loop and heartbeat.
                        t.Dispose();
                    }
                }
            });
        }
        /// <summary>
        /// 发送单条短信
        /// </summary>
        /// <param name="port"></param>
        /// <param name="receiver"></param>
        /// <param name="content"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public async Task SendSMS(string port, string receiver, string content, int deviceId, string sms)
        {
            await Task.Run(() =>
            {
                TCPClient tempTCPClient;
                bool flag = false;
                foreach (KeyValuePair<int, TCPClient> item in TCPClientDictionary)
                {
                    if (item.Key == deviceId)
                    {
                        flag = true;
                        tempTCPClient = item.Value;
                        // Only a client whose status is Connected is written to; otherwise the
                        // message is recorded as Failed.
                        if (tempTCPClient.DeviceConnectStatus == "Connected")
                        {
                            try
                            {
                                tempTCPClient.Write(sms);
                                LocalDataAccess.GetInstance().SaveOutSMSInfo(port, receiver, content, "Successful");
                            }
                            catch
                            {
                                LocalDataAccess.GetInstance().SaveOutSMSInfo(port, receiver, content, "Failed");
                            }
                        }
                        else
                        {
                            LocalDataAccess.GetInstance().SaveOutSMSInfo(port, receiver, content, "Failed");
                        }
                    }
                }
                // No client registered for the device also records the message as Failed.
                if (!flag)
                {
                    LocalDataAccess.GetInstance().SaveOutSMSInfo(port, receiver, content, "Failed");
                }
            });

        }
    }
}
