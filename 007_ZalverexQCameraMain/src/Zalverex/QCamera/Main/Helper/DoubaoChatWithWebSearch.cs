using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Zalverex.QCamera.Main.Helper
{
    /// <summary>
    /// Endpoint, key and model of the Doubao chat service, read from the appSettings of App.config.
    /// </summary>
    public class DoubaoChatConfig
    {
        public string ApiUrl { get; set; } = ConfigurationManager.AppSettings["Doubao_ApiUrl"];
        public string ApiKey { get; set; } = ConfigurationManager.AppSettings["Doubao_ApiKey"] ?? "";
        public string Model { get; set; } = ConfigurationManager.AppSettings["Doubao_Model"] ?? "";
    }

    /// <summary>
    /// Client of the Doubao responses API with the web search tool. Streamed replies arrive as the
    /// "event:" / "data:" lines that VolcEngine.ResponsesApiResult parses.
    /// </summary>
    public class DoubaoChatWithWebSearch
    {
        private static readonly HttpClient _client = new HttpClient();

        // Id of the last streamed response; a function call output continues that response.
        private string _lastResponseId = "";

        public DoubaoChatConfig Config { get; } = new DoubaoChatConfig();

        /// <summary>
        /// Request for a question with up to three pictures, given as file paths and sent as
        /// base64 data URLs.
        /// </summary>
        public string GetWebSearchJsonStringForHttpClient(string strPrompt, List<string> imagePaths)
        {
            JArray content = new JArray(new JObject { ["type"] = "input_text", ["text"] = strPrompt });
            foreach (string path in imagePaths)
            {
                string ext = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
                string mime = ext == "jpg" ? "image/jpeg" : "image/" + ext;
                content.Add(new JObject { ["type"] = "input_image", ["image_url"] = "data:" + mime + ";base64," + Convert.ToBase64String(File.ReadAllBytes(path)) });
            }
            JObject req = new JObject
            {
                ["model"] = Config.Model,
                ["stream"] = true,
                ["tools"] = new JArray(new JObject { ["type"] = "web_search" }),
                ["input"] = new JArray(new JObject { ["role"] = "user", ["content"] = content })
            };
            return req.ToString(Formatting.None);
        }

        /// <summary>
        /// Answers the model's function call call_id so that the last response goes on with the
        /// web search tool. The reply is not streamed.
        /// </summary>
        public string GetCallWebSearchJsonString(string call_id)
        {
            JObject req = new JObject
            {
                ["model"] = Config.Model,
                ["stream"] = false,
                ["previous_response_id"] = _lastResponseId,
                ["tools"] = new JArray(new JObject { ["type"] = "web_search" }),
                ["input"] = new JArray(new JObject { ["type"] = "function_call_output", ["call_id"] = call_id, ["output"] = "" })
            };
            return req.ToString(Formatting.None);
        }

        private HttpRequestMessage NewRequest(string strJson)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Config.ApiUrl);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Config.ApiKey);
            request.Content = new StringContent(strJson, Encoding.UTF8, "application/json");
            return request;
        }

        /// <summary>
        /// Sends a non-streamed request and returns the output text of the reply, or the error.
        /// Blocks the calling thread, which may be the UI thread.
        /// </summary>
        public string SendRequest(string strJson, CancellationToken token)
        {
            try
            {
                return Task.Run(async () =>
                {
                    using (var response = await _client.SendAsync(NewRequest(strJson), token).ConfigureAwait(false))
                    {
                        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            return "Error:" + (int)response.StatusCode + " " + body;
                        }
                        StringBuilder text = new StringBuilder();
                        foreach (JToken item in (JArray)JObject.Parse(body)["output"] ?? new JArray())
                        {
                            foreach (JToken part in (JArray)item["content"] ?? new JArray())
                            {
                                if ((string)part["type"] == "output_text")
                                {
                                    text.Append((string)part["text"]);
                                }
                            }
                        }
                        return text.ToString();
                    }
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                return "Error:" + ex.Message;
            }
        }

        /// <summary>
        /// Sends a streamed request and hands each non-empty line of the reply to chunkCallback.
        /// Failures, including cancellation, go to errorCallback.
        /// </summary>
        public async Task SendRequestAsync(string strJson, Action<string> chunkCallback, Action<string> errorCallback, CancellationToken token)
        {
            try
            {
                using (var response = await _client.SendAsync(NewRequest(strJson), HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                using (token.Register(() => response.Dispose()))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        errorCallback?.Invoke("Error:" + (int)response.StatusCode + " " + await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        return;
                    }
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync().ConfigureAwait(false), Encoding.UTF8))
                    {
                        string line;
                        while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                        {
                            if (line.Length == 0)
                            {
                                continue;
                            }
                            if (line.StartsWith("data:") && line.Contains("\"response.created\""))
                            {
                                _lastResponseId = (string)JObject.Parse(line.Substring(5))["response"]?["id"] ?? "";
                            }
                            chunkCallback?.Invoke(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorCallback?.Invoke(token.IsCancellationRequested ? "Canceled" : "Error:" + ex.Message);
            }
        }
    }
}
