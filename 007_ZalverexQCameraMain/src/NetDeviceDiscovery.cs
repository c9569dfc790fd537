/*
 * Keeps a single shared list of network cameras found on the local network and routes control
 * commands to whichever one is marked connected. Two discovery paths feed the list: device-info
 * events raised by the Q100WHelper singleton, and a UDP exchange in which Search broadcasts a text
 * query to port 12345 on every IPv4 broadcast address while a background thread reads replies
 * arriving on port 12346. Both paths marshal their updates onto DispatcherObject, match entries by
 * RTSP URL, and either append a new NetDeviceItem or replace the existing one at the same
 * position. The static ConnectedURL and ConnectedDeviceModel decide which entry is flagged
 * IsConnected, which IP SendCmd targets, and whether a command goes out as a UDP text line or
 * through a Q100WHelper call. DispatcherObject must be assigned before Search runs or helper
 * events arrive, and Exit releases the thread, timer and sockets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private; this means the helper
    /// event subscriptions below are made once per created instance.
    /// </summary>
    public class NetDeviceDiscovery
    {

        /// <summary>
        /// Device-info reports are not applied to the list here; the handler forwards them through
        /// DispatcherObject so that every list change happens on one thread.
        /// </summary>
        private NetDeviceDiscovery()
        {
            Q100WHelper.Q100WHelper.Instance.OnGetDeviceInfo += new Q100WHelper.Q100WHelper.GetDeviceInfoDelegate(Instance_OnGetDeviceInfo);
            Q100WHelper.Q100WHelper.Instance.OnRecvBrightness += new Q100WHelper.Q100WHelper.RecvBrightness(Instance_OnRecvBrightness);
        }

        /// <summary>
        /// A result that Convert.ToInt32 cannot parse, such as "abc" or a number outside the int
        /// range, is swallowed and leaves the previous Brightness (124 by default) in place.
        /// </summary>
        private void Instance_OnRecvBrightness(string result)
        {
            try
            {
                Brightness = Convert.ToInt32(result);
            }
            catch
            {
            }
        }

        private void Instance_OnGetDeviceInfo(Q100WHelper.Q100DeviceInfo deviceInfo)
        {
            string deviceIp = deviceInfo.ipAddress;
            string deviceUrl = $"rtsp://{deviceIp}:554/video1.sdp";
            string deviceName = deviceInfo.devName;
            string deviceAccount = deviceInfo.acctnam;
            string devicePassword = deviceInfo.acctpwd;
            ZalverexDeviceModel Q100W = ZalverexDeviceModel.Q100W;
            // Invoke is synchronous, so the handler returns only after the list has been updated
            // on the dispatcher thread. The lambda's parameter order (ip, url, name, password,
            // account, model) matches the order of the arguments passed at the end of the call.
            DispatcherObject.Invoke(new Action<string, string, string, string, string, ZalverexDeviceModel >((ip, url, machineName,password,accountName, DevicModel) =>
            {
                bool bFind = false;
                int index = -1;
                // Linear search by URL; index ends at the matching position and is only used when
                // bFind is true.
                foreach (var deviceItem in _netDeviceItems)
                {
                    index++;
                    if (deviceItem.URL == url)
                    {
                        bFind = true;
                        break;
                    }
                }
                if (!bFind)
                {
                    // An unnamed device gets a label built from the current count. For example,
                    // with four entries already present the new one becomes "Device005".
                    if (machineName.Length <= 0)
                    {
                        machineName = string.Format("Device{0:D3}", _netDeviceItems.Count + 1);
                    }
                    // IsConnected is fixed at insertion by comparing with ConnectedURL; changing
                    // ConnectedURL later does not touch existing items here.
                    if (url == ConnectedURL)
                    {
                        _netDeviceItems.Add(new NetDeviceItem() { Name = machineName, IP = ip, URL = url, IsConnected = true, Password= password, CryptedPassword=NetDeviceItem.encryptMd5(password), AccountName=accountName, DevicModel = DevicModel });
                    }
                    else
                    {
                        _netDeviceItems.Add(new NetDeviceItem() { Name = machineName, IP = ip, URL = url, IsConnected = false, Password = password, CryptedPassword = NetDeviceItem.encryptMd5(password), AccountName = accountName, DevicModel = DevicModel });
                    }
                }
                else
                {
                    // A known URL gets a fresh NetDeviceItem at the same index rather than a
                    // mutated one, so collection observers see a replacement at that position.
                    if (password.Trim().Length > 0)
                    {
                        _netDeviceItems[index] = new NetDeviceItem() { Name = machineName, IP = ip, URL = url, IsConnected = url == ConnectedURL, Password = password, CryptedPassword = NetDeviceItem.encryptMd5(password), AccountName = accountName, DevicModel = DevicModel };
                    }
                    else
                    {
                        _netDeviceItems[index] = new NetDeviceItem() { Name = machineName, IP = ip, URL = url, IsConnected = url == ConnectedURL, Password = password, CryptedPassword = NetDeviceItem.encryptMd5(password), AccountName = accountName, DevicModel = DevicModel };
                    }
                    
                }
            }),deviceIp,deviceUrl,deviceName, devicePassword, deviceAccount, Q100W);
        }

        /// <summary>
        /// Looks up the cached entry for url and compares password directly with its
        /// CryptedPassword, so the argument must be in the same form as that field. The check
        /// passes when the stored value is blank, equals encryptMd5(""), or equals the argument. An
        /// unknown URL returns false. Entries added by the UDP path hold the device-reported string
        /// as CryptedPassword, so for those the comparison is against that string as received.
        /// </summary>
        public static bool IsPasswordValid(string url,string password)
        {
            bool bVerified = false;
            bool bFind = false;
            int index = -1;
            foreach (var deviceItem in Instance.NetDeviceItems)
            {
                index++;
                if (deviceItem.URL == url)
                {
                    bFind = true;
                    if (deviceItem.CryptedPassword.Trim().Length > 0 &&
                        password != deviceItem.CryptedPassword
                        && !(deviceItem.CryptedPassword == NetDeviceItem.encryptMd5("")))
                    {
                        bVerified = false;
                    }
                    else
                    {
                        bVerified = true;
                    }

                    break;
                }
            }
            if (!bFind)
            {
                bVerified = false;
                return false;
            }
            return bVerified;
        }

        /// <summary>
        /// Key of the device the user is connected to. Entries whose URL equals it are flagged
        /// IsConnected when added or replaced, and ConnectedIP derives the UDP command target from
        /// it.
        /// </summary>
        public static string ConnectedURL { get; set; } = string.Empty;

        public static string ConnectedIP
        {
            get
            {
                string ip = ConnectedURL;
                if(ConnectedDeviceModel == ZalverexDeviceModel.Q300C)
				{
                    ip = ip.Replace("rtsp://", "");
                    ip = ip.Replace("/video0", "");
                }
                else
				{
                    ip = ip.Replace("rtsp://", "");
                    ip = ip.Replace(":554/video1.sdp", "");
                }
                return ip;
            }
        }

        /// <summary>
        /// Chooses both the URL format ConnectedIP strips and which branch of SendCmd(QPC_CMD,
        /// string) runs.
        /// </summary>
        public static ZalverexDeviceModel ConnectedDeviceModel { get; set; }

        /// <summary>
        /// Starting value of RemainSendTime; Search clears the list and schedules a broadcast only
        /// while RemainSendTime equals it.
        /// </summary>
        private const int DefaultSendTime = 6;

        /// <summary>
        /// Lazily creates the instance under _syncObj so that concurrent first calls construct only
        /// one object and subscribe to the helper events once.
        /// </summary>
        public static NetDeviceDiscovery Instance
        {
            get
            {
                lock (_syncObj)
                {
                    if (_instance == null)
                    {
                        _instance = new NetDeviceDiscovery();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Hands out the backing collection itself, so bindings see every add, replace and Clear
        /// made by this class.
        /// </summary>
        public ObservableCollection<NetDeviceItem> NetDeviceItems { get => _netDeviceItems; }


        private static object _syncObj = new object();

        private static NetDeviceDiscovery _instance = null;

        /// <summary>
        /// Entries are keyed by URL; both discovery paths search it linearly before adding or
        /// replacing.
        /// </summary>
        private MTObservableCollection<NetDeviceItem> _netDeviceItems = new MTObservableCollection<NetDeviceItem>();

        private readonly object _lockObj = new object();

        /// <summary>
        /// Bound to port 12346 on all interfaces; the receive thread reads discovery replies from
        /// it.
        /// </summary>
        private UdpClient udpClient = null;
        /// <summary>
        /// Broadcast-enabled socket on an OS-chosen port that sends the discovery query and also
        /// carries SendCmd text to port 12345.
        /// </summary>
        private UdpClient searchClient = null;
        private Thread _recvThread;
        /// <summary>
        /// Loop flag for the receive thread, set by Exit.
        /// </summary>
        private bool _stop;
        /// <summary>
        /// One-shot timer that delays the broadcast; it is set to null after firing so a later
        /// Search builds a new one.
        /// </summary>
        private DispatcherTimer _timer;


        private int RemainSendTime { get; set; } = DefaultSendTime;

        /// <summary>
        /// Last brightness reported through the helper event, 124 until a parseable report arrives.
        /// The brightness command in SendCmd uses its own local value and does not write this
        /// property.
        /// </summary>
        public int Brightness { get; set; } = 124;

        /// <summary>
        /// Dispatcher that owns the device list. All adds and replaces go through its Invoke, so it
        /// must be set before Search or before the helper reports devices.
        /// </summary>
        public Dispatcher DispatcherObject { get; set; }

        private List<string> GetAllBroadcastAddress()
        {
            var broadcastAddresslist = new List<string>();
            NetworkInterface[] fNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in fNetworkInterfaces)
            {
                IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                for (int i = 0; i < adapterProperties.UnicastAddresses.Count; i++)
                {
                    if (adapterProperties.UnicastAddresses[i].Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        var ipAddress = adapterProperties.UnicastAddresses[i].Address.ToString();
                        var ipMask = adapterProperties.UnicastAddresses[i].IPv4Mask.ToString();
                        var ipAddressByte = ipAddress.Split('.');
                        var ipMaskByte = ipMask.Split('.');
                        // Only dotted four-part address and mask strings are used; any other shape
                        // is skipped.
                        if (ipAddressByte.Length == ipMaskByte.Length && ipAddressByte.Length == 4)
                        {
                            // A mask octet of 0 gives 255, and an address octet of 0 under mask
                            // 255 gives 0, which are the same values the OR rule would produce.
                            // Every other octet goes through the OR rule.
                            string addresstmp = "";
                            //1th
                            if (Convert.ToByte(ipMaskByte[0]) == 0)
                            {
                                addresstmp += "255.";
                            }
                            else if (Convert.ToByte(ipAddressByte[0]) == 0 && Convert.ToByte(ipMaskByte[0]) == 255)
                            {
                                addresstmp += "0.";
                            }
                            else
                            {
                                // ~ promotes the byte to int, so & 0xFF keeps only the low eight
                                // bits. For example, address octet 37 with mask octet 240 gives 37
                                // | 15 = 47, and mask 255 leaves the address octet unchanged.
                                addresstmp += (Convert.ToByte(ipAddressByte[0]) | (~Convert.ToByte(ipMaskByte[0]) & 0xFF)).ToString();
                                addresstmp += ".";
                            }
                            //2th
                            if (Convert.ToByte(ipMaskByte[1]) == 0)
                            {
                                addresstmp += "255.";
                            }
                            else if (Convert.ToByte(ipAddressByte[1]) == 0 && Convert.ToByte(ipMaskByte[1]) == 255)
                            {
                                addresstmp += "0.";
                            }
                            else
                            {
                                addresstmp += (Convert.ToByte(ipAddressByte[1]) | (~Convert.ToByte(ipMaskByte[1]) & 0xFF)).ToString();
                                addresstmp += ".";
                            }
                            //3th
                            if (Convert.ToByte(ipMaskByte[2]) == 0)
                            {
                                addresstmp += "255.";
                            }
                            else if (Convert.ToByte(ipAddressByte[2]) == 0 && Convert.ToByte(ipMaskByte[2]) == 255)
                            {
                                addresstmp += "0.";
                            }
                            else
                            {
                                addresstmp += (Convert.ToByte(ipAddressByte[2]) | (~Convert.ToByte(ipMaskByte[2]) & 0xFF)).ToString();
                                addresstmp += ".";
                            }
                            //4th
                            if (Convert.ToByte(ipMaskByte[3]) == 0)
                            {
                                addresstmp += "255";
                            }
                            else if (Convert.ToByte(ipAddressByte[3]) == 0 && Convert.ToByte(ipMaskByte[3]) == 255)
                            {
                                addresstmp += "0";
                            }
                            else
                            {
                                addresstmp += (Convert.ToByte(ipAddressByte[3]) | (~Convert.ToByte(ipMaskByte[3]) & 0xFF)).ToString();
                            }
                            // Each valid address adds one string, so an adapter with two IPv4
                            // addresses contributes two, and duplicates across adapters are kept.
                            broadcastAddresslist.Add(addresstmp);
                        }
                    }
                }
            }
            return broadcastAddresslist;
        }

        /// <summary>
        /// Starts a discovery round and asks Q100WHelper to search. It makes sure the broadcast
        /// socket exists and, when RemainSendTime is at its default, clears the list and arms a 500
        /// ms one-shot timer that sends the query. It then opens the reply socket and starts the
        /// receive thread if it is not already running. Repeat calls reuse the sockets and the
        /// thread.
        /// </summary>
        public void Search()
        {
            Q100WHelper.Q100WHelper.Instance.Search();
            if (searchClient == null)
            {
                // Port 0 lets the OS pick a free local port. EnableBroadcast must be set before
                // sends to broadcast addresses are allowed.
                searchClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                searchClient.EnableBroadcast = true;
            }

            if (RemainSendTime == DefaultSendTime)
            {
                // Entries from earlier rounds, including the connected one, disappear here until
                // they answer again.
                _netDeviceItems.Clear();
                
                if (_timer == null)
                {
                    _timer = new DispatcherTimer();
                    _timer.Interval = TimeSpan.FromMilliseconds(500);
                    // The tick runs on the dispatcher of the thread that created the timer. It
                    // stops the timer first so the query goes out once per arming. Broadcast
                    // addresses are recomputed at send time, so interface changes between rounds
                    // are picked up.
                    _timer.Tick += (s,ev) => 
                    {
                        _timer.Stop();
                        if (searchClient != null)
                        {
                            var tempBroadcastAddresslist = GetAllBroadcastAddress();
                            foreach(var broadcastAdress in tempBroadcastAddresslist)
                            {
                                // A failed send to one broadcast address is ignored so the
                                // remaining addresses are still tried.
                                try
                                {
                                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(broadcastAdress), 12345);
                                    byte[] buf = Encoding.ASCII.GetBytes("GetRTSPAddress\r\n");
                                    searchClient.Send(buf, buf.Length, endPoint);
                                }
                                catch (Exception)
                                {

                                }
                            }
                            
                        }
                        // Clearing the field lets the next Search create and arm a new timer.
                        _timer = null;
                    };
                }
                _timer.Start();
            }

            // anyIP is both the bind endpoint for the reply socket and, captured by the thread,
            // the ref argument that Receive overwrites with each sender's address.
            IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 12346);
            if (udpClient == null)
            {
                udpClient = new UdpClient(anyIP);
            }

            if (_recvThread == null)
            {
                _recvThread = new Thread(new ThreadStart(()=> 
                    {
                        while (!_stop)
                        {
                            if (udpClient != null)
                            {
                                if (udpClient != null)
                                {
                                    try
                                    {
                                        var buf = udpClient.Receive(ref anyIP);

                                        if (buf != null)
                                        {
                                            string deviceIp = anyIP.Address.ToString();
                                            string deviceUrl = $"rtsp://{deviceIp}/video0";
                                            string deviceName = "";
                                            string devicePassword = "";
                                            foreach (var device in _netDeviceItems)
                                            {
                                                if(device.URL == deviceUrl)
                                                {
                                                    break;
                                                }
                                            }
                                            string response = Encoding.ASCII.GetString(buf);
                                            // A reply such as "GetRTSPAddress OK
                                            // Cam1<pwd>abc</pwd>\r\n" yields name Cam1 and
                                            // password abc; without the pwd tags, the whole
                                            // remainder becomes the name and the password stays
                                            // empty. A datagram without the marker still produces
                                            // an entry, with an empty name that is later turned
                                            // into a DeviceNNN label.
                                            if (response.IndexOf("GetRTSPAddress OK ") != -1)
                                            {
                                                response = response.Replace("GetRTSPAddress OK ", "");
                                                response = response.Replace("\r\n", "");
                                                response = response.Trim();
                                                // The lazy groups stop at the first <pwd> and the
                                                // first </pwd>.
                                                Match m = Regex.Match(response, @"(.*?)\<pwd\>(.*?)\<\/pwd\>");
                                                if(m.Success && m.Groups.Count > 2)
                                                {
                                                    deviceName = m.Groups[1].Value;
                                                    devicePassword = m.Groups[2].Value;
                                                }
                                                else
                                                {
                                                    deviceName = response;
                                                    devicePassword = "";
                                                }
                                            }
                                            else
                                            {
                                                response = "";
                                            }
                                            // Invoke blocks this thread until the dispatcher has
                                            // applied the update. Unlike the Q100W path, the
                                            // reported password is stored unchanged as
                                            // CryptedPassword, and AccountName, Password and
                                            // DevicModel are left unset.
                                            DispatcherObject.Invoke(new Action<string, string, string, string>((ip, url,machineName,password) =>
                                            {
                                                bool bFind = false;
                                                int index = -1;
                                                foreach (var deviceItem in _netDeviceItems)
                                                {
                                                    index++;
                                                    if (deviceItem.URL == url)
                                                    {
                                                        bFind = true;
                                                        break;
                                                    }
                                                }
                                                if (!bFind)
                                                {
                                                    if (machineName.Length <= 0)
                                                    {
                                                        machineName = string.Format("Device{0:D3}", _netDeviceItems.Count + 1);
                                                    }

                                                    if (url == ConnectedURL)
                                                    {
                                                        _netDeviceItems.Add(new NetDeviceItem() { Name = machineName, IP = ip, URL = url, IsConnected = true, CryptedPassword = password });
                                                    }
                                                    else
                                                    {
                                                        _netDeviceItems.Add(new NetDeviceItem() { Name = machineName, IP = ip, URL = url, IsConnected = false, CryptedPassword = password });
                                                    }
                                                }
                                                else
                                                {
                                                    // A known URL is replaced at the same index, so its
                                                    // position in the list is kept.
                                                    _netDeviceItems[index] = new NetDeviceItem() { Name = machineName, IP = ip, URL = url, IsConnected = url == ConnectedURL, CryptedPassword = password };

                                                }
                                            }),deviceIp,deviceUrl,deviceName,devicePassword);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        
                                    }
                                }
                            }
                            // The loop waits 300 ms after each datagram or exception, so a failing
                            // socket does not make it spin; replies that arrive meanwhile wait in
                            // the socket's buffer.
                            Thread.Sleep(300);
                        }
                    }
                ));
                // As a background thread, it does not keep the process alive on shutdown.
                _recvThread.IsBackground = true;
                _recvThread.Start();
            }
        }

        /// <summary>
        /// Sends raw ASCII text to UDP port 12345 of ConnectedIP over the broadcast socket. It does
        /// nothing until Search has created that socket, or when no device is connected. A
        /// ConnectedIP that IPAddress.Parse rejects, and any send error, are swallowed.
        /// </summary>
        public void SendCmd(string strCmd)
        {
            if (searchClient == null)
            {
                return;
            }
            if (ConnectedIP.Length > 0)
            {
                byte[] sendBytes = Encoding.ASCII.GetBytes(strCmd);
                try
                {
                    searchClient.Send(sendBytes, sendBytes.Length, new IPEndPoint(IPAddress.Parse(ConnectedIP), 12345));
                }
                catch(Exception)
                {
                    
                }

            }
        }

        /// <summary>
        /// For Q300C these numbers are written into the command line; for example,
        /// QPC_NET_CMD_Mirror goes out as "Net Cmd 5\r\n".
        /// </summary>
        public enum QPC_CMD
        {
            QPC_NET_CMD_ZOOMIN = 1,
            QPC_NET_CMD_ZOOMOUT = 2,
            QPC_NET_CMD_IncFocalLength = 3,
            QPC_NET_CMD_DecFocalLength = 4,
            QPC_NET_CMD_Mirror = 5,
            QPC_NET_CMD_SetBrightness = 6,
            QPC_NET_CMD_SetSharpness = 7,
            QPC_NET_CMD_SetNR = 8,
            QPC_NET_CMD_SetConstrast = 9,
            QPC_NET_CMD_SetSaturation = 10,
            QPC_NET_CMD_Rotate = 11,
            QPC_NET_CMD_AutoFocus = 12,
            QPC_NET_CMD_Light = 13,
        }

        /// <summary>
        /// Maps a command onto the connected model's protocol. For Q300C, only zoom in, zoom out,
        /// autofocus and mirror produce text; other values leave strCmd empty and nothing is sent.
        /// For Q100W, the work is queued on DispatcherObject as async helper calls, so this method
        /// returns before the device is contacted, and value is read only for brightness. Any other
        /// model ignores the call.
        /// </summary>
        public void SendCmd(QPC_CMD eQPCCmd,string value)
        {
            if(ConnectedDeviceModel == ZalverexDeviceModel.Q300C)
			{
                string strCmd = "";
                switch (eQPCCmd)
                {
                    case QPC_CMD.QPC_NET_CMD_ZOOMIN:
                        {
                            strCmd = string.Format("Net Cmd {0}\r\n", (int)QPC_CMD.QPC_NET_CMD_ZOOMIN);
                        }
                        break;
                    case QPC_CMD.QPC_NET_CMD_ZOOMOUT:
                        {
                            strCmd = string.Format("Net Cmd {0}\r\n", (int)QPC_CMD.QPC_NET_CMD_ZOOMOUT);
                        }
                        break;
                    case QPC_CMD.QPC_NET_CMD_IncFocalLength:
                        {

                        }
                        break;
                    case QPC_CMD.QPC_NET_CMD_DecFocalLength:
                        {

                        }
                        break;
                    case QPC_CMD.QPC_NET_CMD_AutoFocus:
                        {
                            strCmd = string.Format("Net Cmd {0}\r\n", (int)QPC_CMD.QPC_NET_CMD_AutoFocus);
                        }
                        break;

                    case QPC_CMD.QPC_NET_CMD_Mirror:
                        {
                            strCmd = string.Format("Net Cmd {0}\r\n", (int)QPC_CMD.QPC_NET_CMD_Mirror);
                        }
                        break;
                }
                // An empty string means the command has no Q300C text form.
                if (strCmd.Length > 0)
                {
                    SendCmd(strCmd);
                }
            }
            else
			{
                if(ConnectedDeviceModel == ZalverexDeviceModel.Q100W)
				{
                    switch (eQPCCmd)
                    {
                        case QPC_CMD.QPC_NET_CMD_Light:
                            {
                                DispatcherObject.InvokeAsync(async () =>
                                {
                                    await Q100WHelper.Q100WHelper.Instance.SendLight();
                                });
                            }
                            break;
                        case QPC_CMD.QPC_NET_CMD_ZOOMIN:
                            {
                                DispatcherObject.InvokeAsync(async () =>
                                {
                                    await Q100WHelper.Q100WHelper.Instance.SendZoomIn();
                                });
                            }
                            break;
                        case QPC_CMD.QPC_NET_CMD_ZOOMOUT:
                            {
                                DispatcherObject.InvokeAsync(async ()=> 
                                {
                                    await Q100WHelper.Q100WHelper.Instance.SendZoomOut();
                                });
                            }
                            break;
                        case QPC_CMD.QPC_NET_CMD_IncFocalLength:
                            {
                            }
                            break;
                        case QPC_CMD.QPC_NET_CMD_DecFocalLength:
                            {
                            }
                            break;
                        case QPC_CMD.QPC_NET_CMD_AutoFocus:
                            {
                                DispatcherObject.InvokeAsync(async () =>
                                {
                                    await Q100WHelper.Q100WHelper.Instance.SendAutoFocus();
                                });
                            }
                            break;

                        case QPC_CMD.QPC_NET_CMD_Mirror:
                            {
                                DispatcherObject.InvokeAsync(async () =>
                                {
                                    // Mirror toggles between FlipHorz and FlipVert; from any other
                                    // state, including a rotation, it goes to FlipHorz. The new
                                    // state is saved on the helper before sending, so the next
                                    // toggle starts from it.
                                    if(Q100WHelper.Q100WHelper.Instance.CurRotationAngle == Q100WHelper.RotationAngle.FlipHorz)
									{
                                        Q100WHelper.Q100WHelper.Instance.CurRotationAngle = Q100WHelper.RotationAngle.FlipVert;
                                    }
                                    else
									{
                                        Q100WHelper.Q100WHelper.Instance.CurRotationAngle = Q100WHelper.RotationAngle.FlipHorz;
                                    }
                                    
                                    await Q100WHelper.Q100WHelper.Instance.SendRotation(Q100WHelper.Q100WHelper.Instance.CurRotationAngle);
                                });
                            }
                            break;
                        case QPC_CMD.QPC_NET_CMD_Rotate:
                            {
                                DispatcherObject.InvokeAsync(async () =>
                                {
                                    // Rotate steps 0 → 90 → 180 → 270 → 0. A state that is none of
                                    // these, such as a flip, resets to 0.
                                    if(Q100WHelper.Q100WHelper.Instance.CurRotationAngle == Q100WHelper.RotationAngle.RotationAngle_0)
									{
                                        Q100WHelper.Q100WHelper.Instance.CurRotationAngle = Q100WHelper.RotationAngle.RotationAngle_90;
                                    }
                                    else if(Q100WHelper.Q100WHelper.Instance.CurRotationAngle == Q100WHelper.RotationAngle.RotationAngle_90)
									{
                                        Q100WHelper.Q100WHelper.Instance.CurRotationAngle = Q100WHelper.RotationAngle.RotationAngle_180;
                                    }
                                    else if (Q100WHelper.Q100WHelper.Instance.CurRotationAngle == Q100WHelper.RotationAngle.RotationAngle_180)
                                    {
                                        Q100WHelper.Q100WHelper.Instance.CurRotationAngle = Q100WHelper.RotationAngle.RotationAngle_270;
                                    }
                                    else if (Q100WHelper.Q100WHelper.Instance.CurRotationAngle == Q100WHelper.RotationAngle.RotationAngle_270)
                                    {
                                        Q100WHelper.Q100WHelper.Instance.CurRotationAngle = Q100WHelper.RotationAngle.RotationAngle_0;
                                    }
                                    else
									{
                                        Q100WHelper.Q100WHelper.Instance.CurRotationAngle = Q100WHelper.RotationAngle.RotationAngle_0;
                                    }
                                    await Q100WHelper.Q100WHelper.Instance.SendRotation(Q100WHelper.Q100WHelper.Instance.CurRotationAngle);
                                });
                            }
                            break;
                        case QPC_CMD.QPC_NET_CMD_SetBrightness:
                            {
                                DispatcherObject.InvokeAsync(async () =>
                                {
                                    try
                                    {
                                        // value must parse as an int. Something like "abc" or an
                                        // empty string makes Convert.ToInt32 throw, and the
                                        // command is dropped. This local hides the Brightness
                                        // property, which stays unchanged.
                                        int Brightness = Convert.ToInt32(value);
                                        await Q100WHelper.Q100WHelper.Instance.SendBrightness(Brightness);
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    
                                });
                            }
                            break;

                    }
                }
			}
            
        }

        /// <summary>
        /// Shuts discovery down in order: the helper search, the receive thread, the timer, then
        /// both sockets. The thread may be blocked inside Receive, so Join waits at most one second
        /// before Abort is called.
        /// </summary>
        public void Exit()
        {
            Q100WHelper.Q100WHelper.Instance.StopSearch();
            if (_recvThread != null)
            {
                _stop = true;
                _recvThread.Join(1000);
                _recvThread.Abort();
            }
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
            if (udpClient != null)
            {
                // Closing releases port 12346 and the broadcast socket's port. Setting the fields
                // to null lets a later Search create new sockets.
                udpClient.Close();
                udpClient = null;
            }
            if (searchClient != null)
            {
                searchClient.Close();
                searchClient = null;
            }
        }
    }
}
