// Stand-in for the network document camera, as NetDeviceDiscovery and Q100WHelper call it. It
// streams no video (no RTSP). It answers:
// - UDP 3455, "<discover ... action=ping_request>": a <discover> reply with ip_address, devname,
//   acctnam and acctpwd, sent back to the asking port (Q100WHelper.Search).
// - UDP 12345, "GetRTSPAddress": "GetRTSPAddress OK <name><pwd>base64 MD5 of the password</pwd>"
//   to port 12346 of the asker (NetDeviceDiscovery.Search); "Net Cmd <n>" commands (SendCmd).
// - HTTP /cgi-ctrl/user/*.cgi with Basic authentication: brightness read (cgiV4lCtl) and write
//   (cgiIoctlPropietary id 9963776), rotate, zoom (cgiIoctlDcCtrl), auto focus, fill light.
// It keeps brightness, angle, zoom and light as state and prints every command it gets.
// Run: NetCameraServer.exe [httpPort] [user] [password]. The program reaches it through the camera
// address it stores (Config.ini [Config-<user>] LastNetDeviceIP): "127.0.0.1", or
// "127.0.0.1:<httpPort>" when httpPort is not 80; discovery advertises that same address.
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StandIns
{
    public class CameraServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly UdpClient _discoverClient = new UdpClient(new IPEndPoint(IPAddress.Any, 3455));
        private readonly UdpClient _commandClient = new UdpClient(new IPEndPoint(IPAddress.Any, 12345));
        private readonly string _address;
        private readonly string _user;
        private readonly string _password;
        private readonly object _lock = new object();

        public CameraServer(int httpPort, string user, string password)
        {
            _user = user;
            _password = password;
            _address = httpPort == 80 ? "127.0.0.1" : "127.0.0.1:" + httpPort;
            _listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
        }

        public string Name { get; set; } = "Camera001";
        public int Brightness { get; private set; } = 124;
        public int Angle { get; private set; }
        public int Zoom { get; private set; }
        public bool Light { get; private set; }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { break; }
                    Handle(context);
                }
            });
            Task.Run(() => Receive(_discoverClient, OnDiscover));
            Task.Run(() => Receive(_commandClient, OnCommand));
        }

        public void Dispose()
        {
            _listener.Close();
            _discoverClient.Close();
            _commandClient.Close();
        }

        private static void Receive(UdpClient client, Action<IPEndPoint, string> handler)
        {
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] bytes;
                try { bytes = client.Receive(ref remote); }
                catch (SocketException) { break; }
                catch (ObjectDisposedException) { break; }
                handler(remote, Encoding.ASCII.GetString(bytes));
            }
        }

        private void OnDiscover(IPEndPoint remote, string text)
        {
            if (!text.Contains("action=ping_request"))
                return;
            Console.WriteLine("discover from " + remote);
            string reply = "<discover ver=mz1.0 action=ping_response>\r\n<ip_address>" + _address + "</ip_address>\r\n<devname>" + Name
                + "</devname>\r\n<acctnam>" + _user + "</acctnam>\r\n<acctpwd>" + _password + "</acctpwd>\r\n</discover>\r\n\r\n";
            byte[] bytes = Encoding.ASCII.GetBytes(reply);
            _discoverClient.Send(bytes, bytes.Length, remote);
        }

        private void OnCommand(IPEndPoint remote, string text)
        {
            Console.WriteLine("udp from " + remote + ": " + text.Trim());
            if (text.StartsWith("GetRTSPAddress"))
            {
                string pwd = Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(_password)));
                byte[] bytes = Encoding.ASCII.GetBytes("GetRTSPAddress OK " + Name + "<pwd>" + pwd + "</pwd>\r\n");
                _commandClient.Send(bytes, bytes.Length, new IPEndPoint(remote.Address, 12346));
            }
            else if (text.StartsWith("Net Cmd "))
            {
                int cmd;
                int.TryParse(text.Substring(8).Split('\\', '\r')[0], out cmd);
                lock (_lock)
                {
                    if (cmd == 1) Zoom++;
                    else if (cmd == 2) Zoom--;
                    else if (cmd == 5) Angle = Angle == 5 ? 4 : 5;
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string url = context.Request.RawUrl;
            Console.WriteLine("http " + url);
            string expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(_user + ":" + _password));
            int status = 200;
            string body = "OK";
            if (context.Request.Headers["Authorization"] != expected)
            {
                status = 401;
                body = "Unauthorized";
            }
            else
            {
                lock (_lock)
                {
                    if (url.StartsWith("/cgi-ctrl/user/cgiV4lCtl.cgi"))
                        body = "<?xml version=\"1.0\"?><ZALVEREX><60295424>" + Brightness + "</60295424></ZALVEREX>";
                    else if (url.StartsWith("/cgi-ctrl/user/cgiIoctlPropietary.cgi?id=9963776,value="))
                        Brightness = int.Parse(url.Substring(url.LastIndexOf('=') + 1));
                    else if (url.StartsWith("/cgi-ctrl/user/cgiIoctlPropietary.cgi?"))
                        body = "OK";
                    else if (url.StartsWith("/cgi-ctrl/user/rotate.cgi?-angle="))
                        Angle = int.Parse(url.Substring(url.LastIndexOf('=') + 1));
                    else if (url.StartsWith("/cgi-ctrl/user/cgiIoctlDcCtrl.cgi?id=1179648"))
                        Zoom++;
                    else if (url.StartsWith("/cgi-ctrl/user/cgiIoctlDcCtrl.cgi?id=1245184"))
                        Zoom--;
                    else if (url.StartsWith("/cgi-ctrl/user/adjustfilllight.cgi"))
                        Light = !Light;
                    else if (!url.StartsWith("/cgi-ctrl/user/auto.cgi"))
                    {
                        status = 404;
                        body = "Not Found";
                    }
                }
            }
            byte[] bytes = Encoding.ASCII.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = "text/plain";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 80;
            using (var server = new CameraServer(port, args.Length > 1 ? args[1] : "admin", args.Length > 2 ? args[2] : "9999"))
            {
                server.Start();
                Console.WriteLine("Camera stand-in: HTTP on 127.0.0.1:" + port + ", UDP 3455 and 12345; Ctrl+C stops it.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
