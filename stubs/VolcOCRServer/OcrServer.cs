// Stand-in server for the VolcEngine OCR service, as VolcEngine/VolcOCRUser and Signer call it:
// POST /?Action=OCRNormal&Version=2020-08-26 with a form body holding image_base64, signed with
// HMAC-SHA256 (Authorization "HMAC-SHA256 Credential=AK/date/region/service/request,
// SignedHeaders=..., Signature=..."). It checks the key id, the body hash and the signature with
// its own secret key, decodes the image and recognises it with RapidOcrNet (PaddleOCR PP-OCRv5
// models as ONNX, the package's Latin-script set): a good request gets each line's text and the four
// corners of its box ({"data":{"line_texts":["..."],"polygons":[[[x,y],[x,y],[x,y],[x,y]]]}}). A bad
// one, or a body that is not a picture, gets {"ResponseMetadata":{"Error":{"Code":...,"Message":...}}}.
// Run: VolcOCRServer.exe [port] [AK] [SK]; point App.config's VolcOCR_Url at http://127.0.0.1:<port>
// and set VolcOCRUser.AK/SK to the same keys.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RapidOcrNet;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StandIns
{
    public class OcrServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _ak;
        private readonly string _sk;
        private readonly RapidOcr _ocr = new RapidOcr();

        public OcrServer(int port, string ak, string sk)
        {
            _ak = ak;
            _sk = sk;
            _ocr.InitModels();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Url = "http://127.0.0.1:" + port;
        }

        public string Url { get; private set; }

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
                    var ignored = Task.Run(() => Handle(context));
                }
            });
        }

        public void Dispose()
        {
            _listener.Close();
            _ocr.Dispose();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string[] urlParts = request.RawUrl.Split(new[] { '?' }, 2);
            string query = urlParts.Length > 1 ? urlParts[1] : "";
            Dictionary<string, string> queryParams = ParseForm(query);
            string error = CheckSignature(request, urlParts[0], query, body);
            if (error != null)
            {
                Reply(context.Response, 401, Error("SignatureDoesNotMatch", error));
                return;
            }
            if (Get(queryParams, "Action") != "OCRNormal" || Get(queryParams, "Version") != "2020-08-26")
            {
                Reply(context.Response, 404, Error("InvalidActionOrVersion", "Unknown action " + Get(queryParams, "Action") + " " + Get(queryParams, "Version")));
                return;
            }
            OcrResult result;
            try
            {
                byte[] image = Convert.FromBase64String(Get(ParseForm(Encoding.UTF8.GetString(body)), "image_base64"));
                if (image.Length == 0) throw new FormatException("empty image");
                using (SKBitmap bitmap = SKBitmap.Decode(image) ?? throw new FormatException("no picture decoded"))
                {
                    lock (_ocr) result = _ocr.Detect(bitmap, RapidOcrOptions.Default);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException) // SKBitmap.Decode: no codec for the bytes
            {
                Reply(context.Response, 400, Error("InvalidImage", "image_base64 is not a picture: " + ex.Message));
                return;
            }
            var lines = new JArray(result.TextBlocks.Select(b => b.Text));
            var polygons = new JArray(result.TextBlocks.Select(b => new JArray(b.BoxPoints.Select(p => new JArray(p.X, p.Y)))));
            // A success reply carries only data.line_texts and data.polygons, where the service's
            // own reply also holds ResponseMetadata, code and message beside data.
            Reply(context.Response, 200, new JObject { ["data"] = new JObject { ["line_texts"] = lines, ["polygons"] = polygons } });
        }

        // Rebuilds the canonical request from what arrived, as Signer builds it, and returns why
        // the signature does not match, or null when it does.
        private string CheckSignature(HttpListenerRequest request, string path, string query, byte[] body)
        {
            string auth = request.Headers["Authorization"] ?? "";
            var fields = auth.Replace("HMAC-SHA256 ", "").Split(',').Select(f => f.Trim().Split(new[] { '=' }, 2))
                .Where(kv => kv.Length == 2).ToDictionary(kv => kv[0], kv => kv[1]);
            string[] credential = Get(fields, "Credential").Split(new[] { '/' }, 2);
            if (!auth.StartsWith("HMAC-SHA256 ") || credential.Length < 2)
                return "Authorization header is missing or malformed.";
            if (credential[0] != _ak)
                return "Unknown access key " + credential[0] + ".";
            string bodyHash = Hex(SHA256.Create().ComputeHash(body));
            if (request.Headers["X-Content-Sha256"] != bodyHash)
                return "X-Content-Sha256 does not match the body.";
            string signedHeaders = Get(fields, "SignedHeaders");
            string canonical = request.HttpMethod + "\n" + path + "\n" + query + "\n"
                + string.Concat(signedHeaders.Split(';').Select(h => h + ":" + (h == "content-type" ? request.ContentType : request.Headers[h]) + "\n"))
                + "\n" + signedHeaders + "\n" + bodyHash;
            string scope = credential[1];
            string[] scopeParts = scope.Split('/');
            string stringToSign = "HMAC-SHA256\n" + request.Headers["X-Date"] + "\n" + scope + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonical)));
            byte[] key = Encoding.UTF8.GetBytes(_sk);
            foreach (string part in new[] { scopeParts[0], scopeParts.ElementAtOrDefault(1), scopeParts.ElementAtOrDefault(2), "request" })
            {
                key = new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(part ?? ""));
            }
            if (Get(fields, "Signature") != Hex(new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(stringToSign))))
                return "The request signature does not match.";
            return null;
        }

        private static Dictionary<string, string> ParseForm(string form)
        {
            var result = new Dictionary<string, string>();
            foreach (string pair in form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                result[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            return result;
        }

        private static string Get(Dictionary<string, string> map, string key)
        {
            return map.TryGetValue(key, out string value) ? value : "";
        }

        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        private static JObject Error(string code, string message)
        {
            return new JObject { ["ResponseMetadata"] = new JObject { ["Error"] = new JObject { ["Code"] = code, ["Message"] = message } } };
        }

        private static void Reply(HttpListenerResponse response, int status, JObject body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8020;
            // The package's models are read from models/v5 under the current folder: the program's own.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (var server = new OcrServer(port, args.Length > 1 ? args[1] : "", args.Length > 2 ? args[2] : ""))
            {
                server.Start();
                Console.WriteLine("OCR stand-in at " + server.Url + "; Ctrl+C stops it.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
