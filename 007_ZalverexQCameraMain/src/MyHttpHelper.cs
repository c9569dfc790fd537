/*
 * Sends one HTTP GET request and returns the outcome as a MyHttpResponseResult. On a response it
 * holds the status code and body text; if sending or reading throws, it holds the exception
 * instead. Each call builds and disposes its own client and request, so calls share no state.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// After a failed send, Error is set while StatusCode keeps its default value 0 and Content
    /// stays null.
    /// </summary>
    public class MyHttpResponseResult
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public System.Net.HttpStatusCode StatusCode { get; set; }
        /// <summary>
        /// 返回的内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public Exception Error { get; set; }
    }

    /// <summary>
    /// Http Helper
    /// </summary>
    class MyHttpHelper
    {
        /// <summary>
        /// Send Http Request With Get Method
        /// </summary>
        public static async Task<MyHttpResponseResult> SendHttpGetRequest(string host, string path, string authorizationHeader = null)
        {
            MyHttpResponseResult result = new MyHttpResponseResult();
            // A new HttpClient is created for every call and is disposed when the request completes.
            HttpClient client = new HttpClient();
            // The host and path are joined as-is after the scheme, so path needs its leading
            // slash. Exceptions from this line and the header lines occur before the try, so they
            // reach the caller instead of being stored in Error.
            Uri requestUri = new Uri("http://" + host + path);

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);

            httpRequestMessage.Headers.Add("Host", host);
            httpRequestMessage.Headers.Add("Cache-Control", "no-cache");
            httpRequestMessage.Headers.Add("Accept", "application/json, text/plain, */*");
            if (!string.IsNullOrEmpty(authorizationHeader))
            {
                httpRequestMessage.Headers.Add("Authorization", authorizationHeader);
            }

            try
            {
                #region 读取返回结果
                // Non-success status codes do not throw; they are recorded with their body like
                // any other response.
                using (HttpResponseMessage response = await client.SendAsync(httpRequestMessage))
                {
                    result.StatusCode = response.StatusCode;
                    result.Content = await response.Content.ReadAsStringAsync();
                }
                #endregion
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }
            finally
            {
                httpRequestMessage.Dispose();
                client.Dispose();
            }

            return result;
        }
    }
}
