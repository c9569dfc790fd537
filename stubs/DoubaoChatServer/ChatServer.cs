// Stand-in server for the Doubao chat service (responses API), as Helper/DoubaoChatWithWebSearch
// calls it. It is no language model: it answers with the user's own text. A streamed request
// gets the reply as "event:"/"data:" lines (response.created ... output_text.delta ...
// response.completed, then "data: [DONE]"); a plain request gets one JSON response. A request
// without the right "Bearer" key gets 401; a function call output or previous_response_id that
// names no response it issued gets 400.
// Run: DoubaoChatServer.exe [port] [apiKey]; point App.config's Doubao_ApiUrl at
// http://127.0.0.1:<port>/api/v3/responses and Doubao_ApiKey at the key. The default key is empty,
// as the shipped Doubao_ApiKey is: it takes a bare "Bearer" and refuses any other key.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StandIns
{
    public class ChatServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _apiKey;
        private readonly ConcurrentDictionary<string, bool> _responseIds = new ConcurrentDictionary<string, bool>();
        private int _lastId;

        public ChatServer(int port, string apiKey)
        {
            _apiKey = apiKey;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Url = "http://127.0.0.1:" + port + "/api/v3/responses";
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
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                // An empty key arrives as "Bearer" alone, the header's trailing space trimmed.
                if ((context.Request.Headers["Authorization"] ?? "").Trim() != ("Bearer " + _apiKey).Trim())
                {
                    Reply(response, 401, Error("AuthenticationError", "The API key is missing or wrong."));
                    return;
                }
                JObject req;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    req = JObject.Parse(reader.ReadToEnd());
                }
                // A function call output continues the response that made the call.
                string previousId = (string)req["previous_response_id"] ?? "";
                bool continues = req["input"] is JArray items && items.Any(i => (string)i["type"] == "function_call_output");
                if ((continues || previousId.Length > 0) && !_responseIds.ContainsKey(previousId))
                {
                    Reply(response, 400, Error("InvalidParameter", "previous_response_id " + previousId + " not found."));
                    return;
                }
                string id = "resp_" + Interlocked.Increment(ref _lastId);
                _responseIds[id] = true;
                // The model and tools fields are never read here, so no model is chosen and no web
                // search runs, unlike the service, which answers with the named model and can use
                // the web search tool.
                string text = ReplyText(req["input"] as JArray ?? new JArray());
                if ((bool?)req["stream"] == true)
                {
                    Stream(response, id, text);
                }
                else
                {
                    var output = new JArray(new JObject
                    {
                        ["type"] = "message",
                        ["role"] = "assistant",
                        ["content"] = new JArray(new JObject { ["type"] = "output_text", ["text"] = text })
                    });
                    // This reply carries only id, status and output, while the service's responses
                    // also carry fields such as model and usage.
                    Reply(response, 200, new JObject { ["id"] = id, ["status"] = "completed", ["output"] = output });
                }
            }
            catch (Exception ex)
            {
                try { Reply(response, 400, Error("InvalidRequest", ex.Message)); } catch (Exception) { }
            }
        }

        // The user's texts, one line each, then "[n image(s)]" for attached pictures; a function
        // call output is echoed as "call_id: output".
        private static string ReplyText(JArray input)
        {
            var lines = new StringBuilder();
            foreach (JToken item in input)
            {
                if ((string)item["type"] == "function_call_output")
                {
                    lines.AppendLine((string)item["call_id"] + ": " + (string)item["output"]);
                    continue;
                }
                JToken content = item["content"];
                if (content is JValue)
                {
                    lines.AppendLine((string)content);
                    continue;
                }
                int images = 0;
                foreach (JToken part in content ?? new JArray())
                {
                    if ((string)part["type"] == "input_text") lines.AppendLine((string)part["text"]);
                    else if ((string)part["type"] == "input_image") images++;
                }
                if (images > 0) lines.AppendLine("[" + images + " image(s)]");
            }
            return lines.ToString().TrimEnd();
        }

        private static void Stream(HttpListenerResponse response, string id, string text)
        {
            response.StatusCode = 200;
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            using (var writer = new StreamWriter(response.OutputStream, new UTF8Encoding(false)))
            {
                Action<string, JObject> send = (name, fields) =>
                {
                    var data = new JObject { ["type"] = name };
                    data.Merge(fields);
                    writer.Write("event: " + name + "\n" + "data: " + data.ToString(Formatting.None) + "\n\n");
                    writer.Flush();
                };
                send("response.created", new JObject { ["response"] = new JObject { ["id"] = id, ["status"] = "in_progress" } });
                send("response.in_progress", new JObject { ["response"] = new JObject { ["id"] = id, ["status"] = "in_progress" } });
                send("response.output_item.added", new JObject { ["item"] = new JObject { ["type"] = "message", ["role"] = "assistant" } });
                send("response.content_part.added", new JObject());
                // The text is cut at spaces into deltas, each word after the first keeping its
                // leading space; the service sends deltas of its own length as it generates them.
                foreach (string word in text.Split(' ').Select((w, i) => i == 0 ? w : " " + w))
                {
                    send("response.output_text.delta", new JObject { ["delta"] = word });
                }
                send("response.output_text.done", new JObject { ["text"] = text });
                send("response.content_part.done", new JObject());
                send("response.output_item.done", new JObject { ["item"] = new JObject { ["type"] = "message", ["role"] = "assistant" } });
                send("response.completed", new JObject { ["response"] = new JObject { ["id"] = id, ["status"] = "completed" } });
                writer.Write("data: [DONE]\n\n");
            }
        }

        private static JObject Error(string code, string message)
        {
            return new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };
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
            int port = args.Length > 0 ? int.Parse(args[0]) : 8010;
            using (var server = new ChatServer(port, args.Length > 1 ? args[1] : ""))
            {
                server.Start();
                Console.WriteLine("Chat stand-in at " + server.Url + "; Ctrl+C stops it.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
