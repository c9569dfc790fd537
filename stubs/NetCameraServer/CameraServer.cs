// Stand-in for the network document camera, as NetDeviceDiscovery and Q100WHelper call it. It
// streams no video (no RTSP). It answers:
// - UDP 3455, "<discover ... action=ping_request>": a <discover> reply with ip_address, devname,
//   acctnam and acctpwd, sent back to the asking port (Q100WHelper.Search).
// - UDP 12345, "GetRTSPAddress": "GetRTSPAddress OK <name><pwd>base64 MD5 of the password</pwd>"
//   to port 12346 of the asker (NetDeviceDiscovery.Search); "Net Cmd <n>" commands (SendCmd) are
//   printed.
// - HTTP /cgi-ctrl/user/*.cgi with Basic authentication: brightness read (cgiV4lCtl) and write
//   (cgiIoctlPropietary id 9963776); rotate, zoom (cgiIoctlDcCtrl), auto focus and fill light are
//   accepted. Other paths get 404.
// It keeps the brightness it is given and prints every command it gets. HTTP listens on 127.0.0.1;
// the two UDP ports take datagrams on any local address, so the program's subnet broadcasts reach
// them.
// Run: NetCameraServer.exe [httpPort] [user] [password]. The program builds rtsp://<ip>:554 and
// http://<ip>/ from one address, so for the program start it on port 80 and store
// LastNetDeviceIP = 127.0.0.1 (Config.ini [Config-<user>]); discovery advertises 127.0.0.1.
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
        private readonly string _user;
        private readonly string _password;
        private const string Name = "Camera001";
        // Requests are handled one at a time, in the accept loop.
        private int _brightness = 124;

        public CameraServer(int httpPort, string user, string password)
        {
            _user = user;
            _password = password;
            _listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
        }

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
            string reply = "<discover ver=mz1.0 action=ping_response>\r\n<ip_address>127.0.0.1</ip_address>\r\n<devname>" + Name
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
                if (url.StartsWith("/cgi-ctrl/user/cgiV4lCtl.cgi"))
                    body = "<ZALVEREX><60295424>" + _brightness + "</60295424></ZALVEREX>";
                else if (url.StartsWith("/cgi-ctrl/user/cgiIoctlPropietary.cgi?id=9963776,value="))
                    _brightness = int.Parse(url.Substring(url.LastIndexOf('=') + 1));
                else if (!url.StartsWith("/cgi-ctrl/user/cgiIoctlPropietary.cgi?") && !url.StartsWith("/cgi-ctrl/user/rotate.cgi?-angle=")
                    && !url.StartsWith("/cgi-ctrl/user/cgiIoctlDcCtrl.cgi?") && !url.StartsWith("/cgi-ctrl/user/adjustfilllight.cgi")
                    && !url.StartsWith("/cgi-ctrl/user/auto.cgi"))
                {
                    status = 404;
                    body = "Not Found";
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
                Console.WriteLine("Camera stand-in: HTTP on 127.0.0.1:" + port + " (the program needs port 80), UDP 3455 and 12345; Ctrl+C stops it.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
