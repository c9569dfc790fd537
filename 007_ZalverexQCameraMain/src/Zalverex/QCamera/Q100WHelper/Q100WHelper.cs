/*
 * Discovers cameras by UDP broadcast and sends commands to one camera as HTTP GET requests with
 * Basic authentication, all through one shared instance. Search opens a UDP socket, starts a
 * background thread that passes each received datagram to Parse, and after 500 ms broadcasts a
 * discover ping to every address from MyNetHelper. Parse rewrites the loosely formed reply into
 * XML, then either raises OnGetDeviceInfo or updates CurrentBrightness and raises
 * OnRecvBrightness. Command methods put a path in TargetUrl, send it to TargetIPAddress and report
 * failures through OnResultError. StopSearch closes the socket and waits for the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml;
using System.Windows.Threading;
using System.Threading;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Zalverex.QCamera.Main;
namespace Zalverex.QCamera.Q100WHelper
{
    public class Q100WHelper
    {
        static Q100WHelper s_instance = null;
        static readonly object _lock = new object();

        public static Q100WHelper Instance
        {
            get
            {
                // The lock is taken on every read, so two threads asking at once still get the
                // same instance.
                lock (_lock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new Q100WHelper();
                    }
                }
                return s_instance;
            }
        }
        private Q100WHelper()
        {
            _bStopReceive = false;
        }

        /// <summary>
        /// Shared by sending and receiving. Null means no search is running, and Search creates it
        /// again when needed.
        /// </summary>
        private UdpClient searchClient = null;
        /// <summary>
        /// Holds 124 until a brightness reply is parsed.
        /// </summary>
        public int CurrentBrightness { get; set; } = 124;

        private DispatcherTimer _timer;
        private Thread _recvThread;
        private bool _bStopReceive;
        public delegate void GetDeviceInfoDelegate(Q100DeviceInfo deviceInfo);
        public event GetDeviceInfoDelegate OnGetDeviceInfo;

        public delegate void ResultError(string result);
        public event ResultError OnResultError;

        public delegate void RecvBrightness(string result);
        public event RecvBrightness OnRecvBrightness;

        public string AccessName { get; set; } = "admin";
        public string AccessPassword { get; set; } = "9999";
        /// <summary>
        /// Normalises a device reply into XML, then branches on the root element's name. Any
        /// exception is swallowed and true is returned either way, so a malformed datagram does not
        /// end the receive loop in Search.
        /// </summary>
        public bool Parse(string xmldoc)
        {
            try
            {
                var settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    CheckCharacters = false,
                    IgnoreProcessingInstructions = true,
                    IgnoreWhitespace = true
                };
                // The rewrites run innermost first. Unquoted attribute values get quotes
                // (ver=mz1.0 becomes ver="mz1.0"). One fixed token is swapped for another. The XML
                // declaration's version is forced to 1.0. A tag name followed by a second word is
                // joined with an underscore (<from Mac> becomes <from_Mac>). Every tag name gets
                // the prefix item_, which also makes numeric tag names legal. Trailing NUL
                // characters are trimmed last, so <discover ...> ends up as <item_discover ...>.
                using (XmlReader xmlReader = XmlReader.Create(new System.IO.StringReader(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(xmldoc, @"(\w+)=([^\s>]+)", "$1=\"$2\""), @"6029545O", "60295450"), @"<\?xml\s+version=""[^""]+""", @"<?xml version=""1.0"""), @"<(/?)\s*(\w+)\s+(\w+)([\s/>])", @"<$1$2_$3$4"), @"<(/?)([\w]+)", "<$1item_$2").TrimEnd('\0')), settings))
                {
                    XmlDocument xmldom = new XmlDocument();
                    xmldom.Load(xmlReader);
                    string rootName = "";
                    if (xmldom.DocumentElement != null)
                    {
                        rootName = xmldom.DocumentElement.Name;
                    }
                    // Only the two root names below are handled; any other reply is parsed and
                    // then ignored.
                    if (rootName == "item_discover")
                    {
                        string addr = xmldom.SelectSingleNode("//item_ip_address")?.InnerText;
                        string name = xmldom.SelectSingleNode("//item_devname")?.InnerText;
                        string account = xmldom.SelectSingleNode("//item_acctnam")?.InnerText;
                        string pwd = xmldom.SelectSingleNode("//item_acctpwd")?.InnerText;
                        var info = new Q100DeviceInfo();
                        info.ipAddress = addr;
                        info.devName = name;
                        info.acctnam = account;
                        info.acctpwd = pwd;
                        OnGetDeviceInfo?.Invoke(info);
                    }
                    else if (rootName == "item_ZALVEREX")
                    {
                        // A missing element gives null, which Convert.ToInt32 turns into 0. Text
                        // that is not an integer throws and leaves CurrentBrightness unchanged.
                        // The event fires in both cases with the raw text.
                        string result = xmldom.SelectSingleNode("//item_60295424")?.InnerText;
                        try
                        {
                            CurrentBrightness = Convert.ToInt32(result);
                        }
                        catch (Exception)
                        {

                        }
                        OnRecvBrightness?.Invoke(result);
                    }
                }
            }
            catch (Exception)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Calling Search while a socket exists reuses that socket and its thread and only
        /// schedules another broadcast.
        /// </summary>
        public void Search()
        {
            if (searchClient == null)
            {
                // Binds to any local address on a port the system chooses; replies to the
                // broadcast come back to this port.
                searchClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                // The thread keeps its own reference, so it still holds this socket after
                // StopSearch sets searchClient to null.
                UdpClient recvClient = searchClient;
                _bStopReceive = false;

                //new thread to receive
                _recvThread = new Thread(() =>
                {
                    // 接收数据
                    IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                    while (true)
                    {
                        if (_bStopReceive)
                        {
                            break;
                        }
                        try
                        {
                            // Blocks until a datagram arrives. Closing the socket in StopSearch
                            // makes this throw, which is what ends the loop, because the stop flag
                            // is only checked between datagrams.
                            byte[] receivedBytes = recvClient.Receive(ref remoteEndPoint);

                            string responseData = Encoding.ASCII.GetString(receivedBytes);
                            if (!Parse(responseData))
                                break;
                        }
                        catch (SocketException)
                        {
                            break;
                        }
                        catch (ObjectDisposedException)
                        {
                            break;
                        }


                    }

                    // Raised on the receive thread whenever the loop exits, including after a
                    // normal StopSearch.
                    OnResultError?.Invoke("SearchThread exit。。。");
                });
                _recvThread.Start();
            }

            searchClient.EnableBroadcast = true;
            //搜索时间
            if (_timer == null)
            {
                // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so the
                // broadcast is sent on the thread that called Search.
                _timer = new DispatcherTimer();
                _timer.Interval = TimeSpan.FromMilliseconds(500);
                _timer.Tick += (sender, eventArgs) =>
                {
                    // Each tick sends one round and then clears _timer, so each Search call
                    // produces a single broadcast, not a repeating one.
                    _timer.Stop();
                    if (searchClient != null)
                    {
                        List<MyNetHelper.NetInterfaceInfo> clist = MyNetHelper.GetAllBroadcastAddress();
                        foreach (MyNetHelper.NetInterfaceInfo info in clist)
                        {
                            try
                            {
                                // Sends to port 3455 on each broadcast address, and the ping
                                // carries the MAC of the adapter it goes out on. A failure on one
                                // address is swallowed so the remaining adapters are still tried.
                                IPEndPoint broadPoint = new IPEndPoint(IPAddress.Parse(info.BroadcastAdresss), 3455);
                                byte[] data = Encoding.ASCII.GetBytes(string.Format("<discover ver=mz1.0 action=ping_request>\r\n" +
                                "<from Mac>{0}</from Mac>\r\n" +
                                "</discover>\r\n\r\n", info.MacAddress));
                                searchClient.Send(data, data.Length, broadPoint);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    _timer = null;
                };

            }

            _timer.Start();

        }

        public void StopSearch()
        {
            if (searchClient != null)
            {
                // The socket is closed before Join so that the blocked Receive throws and the
                // thread can exit. Joining first would wait on a Receive that never returns if no
                // datagram arrives.
                searchClient.Close();
                searchClient = null;
            }
            _bStopReceive = true;
            if (_recvThread != null)
            {
                _recvThread.Join();
            }
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }

        private string GetAuthentication()
        {
            // Builds the Basic credential from AccessName and AccessPassword. For example, name a
            // and password b give a:b and the header value Basic YTpi.
            string combine = string.Format("{0}:{1}", AccessName,AccessPassword);
            return "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(combine));
        }

        public string TargetIPAddress { get; set; }
        public string TargetUrl { get; set; }
        // /cgi-ctrl/user/rotate.cg?-angle=0  , 1 , 2, 3,  4垂直翻转 ,5 水平翻转

        public RotationAngle CurRotationAngle { get; set; }

        public async Task SendLight()
        {
            const string liglt = "/cgi-ctrl/user/adjustfilllight.cgi";
            TargetUrl = liglt;
            // The awaited result carries either Content or Error. Only Error is checked here, so a
            // successful reply body is discarded.
            MyHttpResponseResult result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            if(result.Error != null)
            {
                Console.WriteLine("请求失败: " + result.Error.Message);
                OnResultError?.Invoke("请求失败: " + result.Error.Message);
            }
        }

        public async Task GetBrightness()
        {
            TargetUrl = "/cgi-ctrl/user/cgiV4lCtl.cgi";
            // On success the reply goes to Parse, so the brightness arrives through
            // CurrentBrightness and OnRecvBrightness rather than as a return value.
            MyHttpResponseResult result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            if (result.Error != null)
            {
                OnResultError?.Invoke("请求失败: " + result.Error.Message);
            }
            else
            {
                Parse(result.Content);
            }
        }

        /// <summary>
        /// 自动聚焦
        /// </summary>
        public async Task SendAutoFocus()
        {
            const string auto = "/cgi-ctrl/user/auto.cgi";
            TargetUrl = auto;
            MyHttpResponseResult result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            if (result.Error != null)
            {
                Console.WriteLine("请求失败: " + result.Error.Message);
                OnResultError?.Invoke("请求失败: " + result.Error.Message);
            }
        }
        public async Task SendRotation(RotationAngle ra)
        {
            // The base path is kept when ra matches none of the cases below, so the request then
            // goes out without an angle.
            TargetUrl = "/cgi-ctrl/user/rotate.cgi";
            if(ra == RotationAngle.RotationAngle_0)
            {
                TargetUrl = "/cgi-ctrl/user/rotate.cgi?-angle=0";
            }
            else if(ra == RotationAngle.RotationAngle_90)
            {
                TargetUrl = "/cgi-ctrl/user/rotate.cgi?-angle=1";
            }
            else if(ra == RotationAngle.RotationAngle_180)
            {
                TargetUrl = "/cgi-ctrl/user/rotate.cgi?-angle=2";
            }
            else if (ra == RotationAngle.RotationAngle_270)
            {
                TargetUrl = "/cgi-ctrl/user/rotate.cgi?-angle=3";
            }
            else if (ra == RotationAngle.FlipVert)
            {
                TargetUrl = "/cgi-ctrl/user/rotate.cgi?-angle=4";
            }
            else if (ra == RotationAngle.FlipHorz)
            {
                TargetUrl = "/cgi-ctrl/user/rotate.cgi?-angle=5";
            }
            MyHttpResponseResult result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            if (result.Error != null)
            {
                Console.WriteLine("请求失败: " + result.Error.Message);
                OnResultError?.Invoke("请求失败: " + result.Error.Message);
            }
            else
            {
                // The stored angle changes only when the request returned no error.
                CurRotationAngle = ra;
            }
        }

        /// <summary>
        /// 放大
        /// </summary>
        public async Task SendZoomIn()
        {
            TargetUrl = "/cgi-ctrl/user/cgiIoctlDcCtrl.cgi?id=1179648,value=131090";
            MyHttpResponseResult result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            if (result.Error != null)
            {
                Console.WriteLine("请求失败: " + result.Error.Message);
                OnResultError?.Invoke("请求失败: " + result.Error.Message);
            }
        }

        /// <summary>
        /// 缩小
        /// </summary>
        public async Task SendZoomOut()
        {
            TargetUrl = "/cgi-ctrl/user/cgiIoctlDcCtrl.cgi?id=1245184,value=131091";
            MyHttpResponseResult result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            if (result.Error != null)
            {
                Console.WriteLine("请求失败: " + result.Error.Message);
                OnResultError?.Invoke("请求失败: " + result.Error.Message);
            }
        }
        

        public async Task SendBrightness(int val)
        {
            // Two requests are sent in order: a fixed one first, then one carrying the value. The
            // first request's result is overwritten, so only a failure of the second is reported.
            TargetUrl = "/cgi-ctrl/user/cgiIoctlPropietary.cgi?id=9963808,value=0";
            var result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            TargetUrl = string.Format("/cgi-ctrl/user/cgiIoctlPropietary.cgi?id=9963776,value={0}",val);
            result = await MyHttpHelper.SendHttpGetRequest(TargetIPAddress, TargetUrl, GetAuthentication());
            if (result.Error != null)
            {
                Console.WriteLine("请求失败: " + result.Error.Message);
                OnResultError?.Invoke("请求失败: " + result.Error.Message);
            }
        }
    }
}
