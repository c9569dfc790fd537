using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PaddleOCRSharp;
using StandIns;
using VolcEngine;
using Xunit;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Main.Helper;

namespace QCamera.Tests
{
    // The chat and OCR clients against their stand-in servers (stubs/DoubaoChatServer,
    // stubs/VolcOCRServer), hosted here on free loopback ports.
    public class ServiceTests
    {
        [Fact]
        public async Task ChatStreamsTheReplyAndAnswersAFunctionCallOnTheSameResponse()
        {
            using (var server = new ChatServer(MainTests.FreePort(), "key1"))
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                server.Start();
                var chat = new DoubaoChatWithWebSearch();
                chat.Config.ApiUrl = server.Url;
                chat.Config.ApiKey = "key1";
                string shown = "";
                Action<ResponsesApiResult.E_Status, string> onStatus = (status, text) => shown += text;
                var errors = new List<string>();
                ResponsesApiResult.OnStatusChanged += onStatus;
                try
                {
                    await chat.SendRequestAsync(chat.GetWebSearchJsonStringForHttpClient("hello camera", new List<string>()),
                        line => ResponsesApiResult.Parse(line), errors.Add, cts.Token);
                }
                finally
                {
                    ResponsesApiResult.OnStatusChanged -= onStatus;
                }
                Assert.Empty(errors);
                Assert.Contains("hello camera", shown);
                Assert.Equal(ResponsesApiResult.E_Status.Status_AllCompleted, ResponsesApiResult.Status);
                // The follow-up must name the streamed response, or the server refuses it.
                Assert.Equal("call_1:", chat.SendRequest(chat.GetCallWebSearchJsonString("call_1"), cts.Token));
            }
        }

        [Fact]
        public async Task ChatWithAWrongKeyReportsTheRefusal()
        {
            using (var server = new ChatServer(MainTests.FreePort(), "key1"))
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                server.Start();
                var chat = new DoubaoChatWithWebSearch();
                chat.Config.ApiUrl = server.Url;
                chat.Config.ApiKey = "other";
                var lines = new List<string>();
                var errors = new List<string>();
                await chat.SendRequestAsync(chat.GetWebSearchJsonStringForHttpClient("hi", new List<string>()), lines.Add, errors.Add, cts.Token);
                Assert.Empty(lines);
                Assert.StartsWith("Error:401", Assert.Single(errors));
            }
        }

        static string Recognise(string sk)
        {
            string picture = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var done = new TaskCompletionSource<string>();
            VolcOCRUser.AK = "ak1";
            VolcOCRUser.SK = sk;
            VolcOCRUser.OCR_Recog(picture, result => done.TrySetResult(result), error => done.TrySetResult(error));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)));
            return done.Task.Result;
        }

        [Fact]
        public void OcrRequestIsSignedSoThatTheServerAcceptsItOnlyWithTheRightSecret()
        {
            using (var server = new OcrServer(MainTests.FreePort(), "ak1", "sk1"))
            {
                server.Start();
                VolcOCRUser.OCR_URL = server.Url;

                OcrResultParam blocks;
                Assert.Equal("", VolcOCRUser.ParseResult(Recognise("sk1"), out blocks));
                Assert.Empty(blocks.TextBlocks);
                Assert.Equal("Error Message:The request signature does not match.", Recognise("sk2"));
            }
        }

        [Fact]
        public void PaddleOcrRunnerOutputGivesTextBlocksWithTheirBoxes()
        {
            string output = "{\"TextBlocks\":[{\"Text\":\"Zoom\",\"BoxPoints\":[{\"X\":10,\"Y\":5},{\"X\":60,\"Y\":5},{\"X\":60,\"Y\":20},{\"X\":10,\"Y\":20}]},"
                + "{\"Text\":\"文档\",\"BoxPoints\":[]}]}";
            OcrResultParam result;
            Assert.Equal("Zoom\r\n文档\r\n", PaddleOCRRunHelper.ParseResult(output, out result));
            Assert.Equal(2, result.TextBlocks.Count);
            Assert.Equal(4, result.TextBlocks[0].BoxPoints.Count);
            Assert.Equal(60f, result.TextBlocks[0].BoxPoints[2].X);
            Assert.Equal(20f, result.TextBlocks[0].BoxPoints[2].Y);
        }
    }
}
