using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using StandIns;
using Xunit;
using Zalverex.JalteVio.BLL;
using Zalverex.JalteVio.Common;
using Zalverex.QCamera.Main;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Q100WHelper;

namespace QCamera.Tests
{
    // Q100WHelper is one instance per process; these tests change its state one after another.
    [Collection("Common statics")]
    public class MainTests
    {
        [Fact]
        public void ShippedEnglishFileGivesTheProgramsStrings()
        {
            ResService.LoadLanguageFile("English");
            Assert.Equal("Cancel", ResService.GetString("CANCLE"));
            Assert.Equal("Time Stamp", ResService.GetString("TIME_STAMP"));
        }

        [Fact]
        public void MessengerDeliversToTheActionsOfTheMessageType()
        {
            var messenger = new Messenger();
            var got = new List<string>();
            // Two recipients for string are both called, in the order they registered. The int
            // action is not called for a string, and the double finds no action at all.
            messenger.Register<string>(this, s => got.Add("a:" + s));
            messenger.Register<string>(got, s => got.Add("b:" + s));
            messenger.Register<int>(this, i => got.Add("int"));
            messenger.Send("x");
            messenger.Send(1.5);
            Assert.Equal(new[] { "a:x", "b:x" }, got);
        }

        [Fact]
        public void DiscoveryReplyRaisesDeviceInfo()
        {
            Q100DeviceInfo info = null;
            Q100WHelper.GetDeviceInfoDelegate handler = i => info = i;
            Q100WHelper.Instance.OnGetDeviceInfo += handler;
            try
            {
                // Parse must accept this discovery reply even though it is not well-formed XML,
                // and the handler must receive the values from it.
                Assert.True(Q100WHelper.Instance.Parse("<?xml version=2.0 ?>\r\n<discover ver=mz1.0 action=ping_reply>" +
                    "<ip address>192.0.2.7</ip address><devname>Desk</devname><acctnam>admin</acctnam></discover>\0\0"));
            }
            finally
            {
                Q100WHelper.Instance.OnGetDeviceInfo -= handler;
            }
            Assert.Equal("192.0.2.7", info.ipAddress);
            Assert.Equal("Desk", info.devName);
            Assert.Equal("admin", info.acctnam);
            // The reply carries no password element, so acctpwd stays null.
            Assert.Null(info.acctpwd);
        }

        [Fact]
        public void BrightnessReplySetsBrightnessAndBadReplyKeepsIt()
        {
            // A numeric value in the reply sets CurrentBrightness to 87.
            Q100WHelper.Instance.Parse("<ZALVEREX><60295424>87</60295424></ZALVEREX>");
            Assert.Equal(87, Q100WHelper.Instance.CurrentBrightness);
            // A non-numeric value and text that is not XML are both accepted (Parse returns true),
            // and the brightness stays 87.
            Assert.True(Q100WHelper.Instance.Parse("<ZALVEREX><60295424>bright</60295424></ZALVEREX>"));
            Assert.True(Q100WHelper.Instance.Parse("<<not xml"));
            Assert.Equal(87, Q100WHelper.Instance.CurrentBrightness);
        }

        [Fact]
        public async Task RotationIsSentWithBasicAuthAndKeptOnSuccess()
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                Q100WHelper helper = Q100WHelper.Instance;
                helper.TargetIPAddress = "127.0.0.1:" + port;
                helper.AccessName = "admin";
                helper.AccessPassword = "pw";
                // The request is started before GetContextAsync, but the listener is already
                // running, so the request waits for it.
                Task send = helper.SendRotation(RotationAngle.RotationAngle_90);
                Task<HttpListenerContext> received = listener.GetContextAsync();
                // The 30-second delay makes the test fail instead of hanging if no request
                // arrives.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(TimeSpan.FromSeconds(30))));
                HttpListenerContext context = await received;
                // RotationAngle_90 is sent as -angle=1.
                Assert.Equal("/cgi-ctrl/user/rotate.cgi?-angle=1", context.Request.RawUrl);
                // The header must carry AccessName and AccessPassword as Basic credentials.
                Assert.Equal("Basic YWRtaW46cHc=", context.Request.Headers["Authorization"]);
                // Closing the response lets SendRotation finish, and only then is the new angle
                // kept.
                context.Response.Close();
                await send;
                Assert.Equal(RotationAngle.RotationAngle_90, helper.CurRotationAngle);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public async Task FailedRotationIsReportedAndNotKept()
        {
            Q100WHelper helper = Q100WHelper.Instance;
            // Nothing listens on this port, so the request fails to connect.
            helper.TargetIPAddress = "127.0.0.1:" + FreePort();
            // The angle is reset first so that the test can see it was not changed.
            helper.CurRotationAngle = RotationAngle.RotationAngle_0;
            string error = null;
            Q100WHelper.ResultError handler = e => error = e;
            helper.OnResultError += handler;
            try
            {
                // The awaited send does not throw; the failure is reported only through
                // OnResultError.
                await helper.SendRotation(RotationAngle.FlipHorz);
            }
            finally
            {
                helper.OnResultError -= handler;
            }
            Assert.NotNull(error);
            Assert.Equal(RotationAngle.RotationAngle_0, helper.CurRotationAngle);
        }

        [Fact]
        public async Task BrightnessSetOnTheCameraStandInReadsBack()
        {
            int port = FreePort();
            using (var server = new CameraServer(port, "admin", "pw"))
            {
                server.Start();
                Q100WHelper helper = Q100WHelper.Instance;
                helper.TargetIPAddress = "127.0.0.1:" + port;
                helper.AccessName = "admin";
                helper.AccessPassword = "pw";
                await helper.SendBrightness(57);
                await helper.GetBrightness();
                Assert.Equal(57, helper.CurrentBrightness);
            }
        }

        // The model goes in as a number: to serialize an enum case, xunit reads the attributes of
        // the enum's assembly, and Main.exe's ThemeInfo needs PresentationFramework, which Mono
        // lacks, so cases with a Main enum are dropped from discovery.
        [Theory]
        [InlineData((int)ZalverexDeviceModel.Q300C, "rtsp://192.0.2.9/video0")]
        [InlineData((int)ZalverexDeviceModel.Q100W, "rtsp://192.0.2.9:554/video1.sdp")]
        public void ConnectedIpComesFromTheModelsStreamAddress(int model, string url)
        {
            NetDeviceDiscovery.ConnectedDeviceModel = (ZalverexDeviceModel)model;
            NetDeviceDiscovery.ConnectedURL = url;
            // The IP is taken from the URL whether or not it carries a port.
            Assert.Equal("192.0.2.9", NetDeviceDiscovery.ConnectedIP);
        }

        [Fact]
        public void CommandWithAConvertedParameterRunsOnceAndItsFailureIsSeen()
        {
            var got = new List<int>();
            var command = new RelayCommand<int>(n => { got.Add(n); if (n == 7) throw new InvalidOperationException(); });
            // Execute converts the string "7" to the int 7, runs the action exactly once, and lets
            // its exception reach the caller.
            Assert.Throws<InvalidOperationException>(() => command.Execute("7"));
            Assert.Equal(new[] { 7 }, got);
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick a free port; the probe is stopped so that the test can
            // bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
