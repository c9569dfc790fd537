using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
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
    // The chat and OCR clients against their stand-in servers on free loopback ports:
    // stubs/DoubaoChatServer hosted here, stubs/VolcOCRServer (net10.0) started with dotnet, as is
    // the OCR runner stubs/PaddleOCRRunner, on a picture of a printed word.
    public class ServiceTests
    {
        [Fact]
        public async Task ChatStreamsTheReplyAndAnswersAFunctionCallOnTheSameResponse()
        {
            // The stand-in's default key against the key and model the program ships.
            using (var server = new ChatServer(MainTests.FreePort(), ""))
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                server.Start();
                var chat = new DoubaoChatWithWebSearch();
                chat.Config.ApiUrl = server.Url;
                string shown = "";
                // Each status event appends its text, so shown ends up holding the whole streamed
                // reply.
                Action<ResponsesApiResult.E_Status, string> onStatus = (status, text) => shown += text;
                var errors = new List<string>();
                // The event is static, so the handler must be removed in the finally below, or it
                // would outlive this test.
                ResponsesApiResult.OnStatusChanged += onStatus;
                try
                {
                    // Each streamed line goes to ResponsesApiResult.Parse, and any error string is
                    // collected for the assertion below.
                    await chat.SendRequestAsync(chat.GetWebSearchJsonStringForHttpClient("hello camera", new List<string>()),
                        line => ResponsesApiResult.Parse(line), errors.Add, cts.Token);
                }
                finally
                {
                    ResponsesApiResult.OnStatusChanged -= onStatus;
                }
                Assert.Empty(errors);
                Assert.Contains("hello camera", shown);
                // Status is static state left by the last parsed line, so it is read only after
                // the stream has ended.
                Assert.Equal(ResponsesApiResult.E_Status.Status_AllCompleted, ResponsesApiResult.Status);
                // The follow-up must name the streamed response, or the server refuses it.
                Assert.Equal("call_1:", chat.SendRequest(chat.GetCallWebSearchJsonString("call_1"), cts.Token));
            }
        }

        [Fact]
        public async Task ChatWithAWrongKeyReportsTheRefusal()
        {
            // The server accepts only key1, while the client is given "other", so the request
            // should fail with 401.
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
                // Assert.Single returns the one reported error, and no line may have been streamed
                // before it.
                Assert.StartsWith("Error:401", Assert.Single(errors));
            }
        }

        // A picture of one printed English word, as the camera would give it.
        static string WordPicture()
        {
            // A fresh Guid name keeps pictures from different tests and runs apart.
            string picture = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bitmap = new Bitmap(400, 120))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 40))
            {
                graphics.Clear(Color.White);
                graphics.DrawString("Camera", font, Brushes.Black, 20, 20);
                bitmap.Save(picture, ImageFormat.Png);
            }
            return picture;
        }

        // A net10.0 program copied beside the tests, started with dotnet as its apphost may not run here.
        static Process StartDotnet(string dll, string args)
        {
            // The dll path is quoted so that spaces in the base directory survive. Standard output
            // is redirected so that callers can read the ready line or the result.
            return Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll) + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
        }

        static string Recognise(string picture, string sk)
        {
            // Both the result and the error callback complete the same task, and TrySetResult
            // ignores any call after the first.
            var done = new TaskCompletionSource<string>();
            VolcOCRUser.AK = "ak1";
            VolcOCRUser.SK = sk;
            VolcOCRUser.OCR_Recog(picture, result => done.TrySetResult(result), error => done.TrySetResult(error));
            // This fails the test if neither callback arrives within 30 seconds.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)));
            return done.Task.Result;
        }

        [Fact]
        public void OcrRequestIsSignedSoThatTheServerReadsThePictureOnlyWithTheRightSecret()
        {
            int port = MainTests.FreePort();
            // The server is started with the port, access key and secret it will accept.
            using (Process server = StartDotnet(Path.Combine("VolcOCRServer", "VolcOCRServer.dll"), port + " ak1 sk1"))
            {
                try
                {
                    // This blocks until the first printed line, so no request is sent before the
                    // server listens.
                    server.StandardOutput.ReadLine(); // "OCR stand-in at ...": it listens
                    VolcOCRUser.OCR_URL = "http://127.0.0.1:" + port;
                    string picture = WordPicture();

                    OcrResultParam blocks;
                    // ParseResult returns the text with a trailing "\n" and fills blocks with one
                    // block whose box has four corners.
                    Assert.Equal("Camera\n", VolcOCRUser.ParseResult(Recognise(picture, "sk1"), out blocks));
                    Assert.Equal(4, Assert.Single(blocks.TextBlocks).BoxPoints.Count);
                    // The same picture signed with the wrong secret comes back as the server's
                    // refusal message, handed to the error callback.
                    Assert.Equal("Error Message:The request signature does not match.", Recognise(picture, "sk2"));
                }
                finally
                {
                    // Killing the server in finally stops it from outliving the test when an
                    // assertion fails.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void OcrOfAMissingPictureReportsAnError()
        {
            // Recognise resolves on either callback, so this only requires some non-empty text
            // back.
            Assert.NotEmpty(Recognise(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png"), "sk1"));
        }

        [Fact]
        public void PaddleOcrRunnerOutputGivesTheWordWithItsBox()
        {
            string picture = WordPicture();
            string output;
            // The arguments are the input picture, the language, and the path for a marked copy.
            using (Process runner = StartDotnet(Path.Combine("PaddleOCRRunner", "PaddleOCRRunner.dll"), "\"" + picture + "\" English \"" + picture + ".marked.png\""))
            {
                // Reading to the end before WaitForExit keeps a full output pipe from stalling the
                // runner.
                output = runner.StandardOutput.ReadToEnd();
                runner.WaitForExit();
            }
            OcrResultParam result;
            // This helper ends the word with "\r\n", where the Volc parser uses "\n".
            Assert.Equal("Camera\r\n", PaddleOCRRunHelper.ParseResult(output, out result));
            Assert.Equal(4, Assert.Single(result.TextBlocks).BoxPoints.Count);
            Assert.True(File.Exists(picture + ".marked.png"));
        }
    }
}
