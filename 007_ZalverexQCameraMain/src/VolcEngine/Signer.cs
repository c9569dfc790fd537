/*
 * Signs and sends one HTTP request to an HMAC-SHA256 authenticated API, returning the response
 * body or an error message instead of throwing. The constructor fixes region, service, scheme,
 * host, path and the key pair. DoRequest builds a canonical request from the method, path, sorted
 * percent-encoded query, four signed headers and body hash, hashes it into a string to sign, and
 * signs that with a key derived by chaining HMACs over date, region, service and "request". The
 * encoding and hashing helpers are public static, so callers can encode body values by the same
 * rules as the signed query.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace VolcEngine
{
    /// <summary>
    /// Signer
    /// </summary>
    public class Signer
    {
        /// <summary>
        /// 上述差异和限制可以总结为：
        /// java,@ URLEncoder工具编码主要是用于生成HTML(x-www-form-urlencoded类型)表单格式的参数，
        /// 其约定是将空格编码成"+"，而将"+"编码成"%2B"；C#,JavaScript,@编码工具（包括新旧JDK中的java.net.URLEncoder和hutool工具的URLUtil.encode）的约定一致，
        /// 都是将空格编码成"%20"，将"+"编码成"%2B"。
        /// 另外，C#,JavaScript,@编码工具可以指定一些不需要编码的字符，而java,@ URLEncoder工具生成的结果中固定的不进行编码的字符集是[a-zA-Z0-9_-.*]；
        /// @java工具的URLUtil.encode(String url)底层也是使用URLEncoder.encode(String content, Charset charset)来实现的，所以也要注意空格和加号两个特殊字符。
        /// 此外，默认情况下会将"~"也编码成"%7E"，而不保留"~"字符，在此需要注意。
        /// </summary>
        private static readonly bool[] URLENCODER = new bool[256];

        /// <summary>
        /// Marks the bytes that SignStringEncoder copies unchanged: ASCII letters, digits and - _ .
        /// ~; every other byte value stays false and is percent-encoded.
        /// </summary>
        static Signer()
        {
            for (int i = 'a'; i <= 'z'; i++)
            {
                URLENCODER[i] = true;
            }
            for (int i = 'A'; i <= 'Z'; i++)
            {
                URLENCODER[i] = true;
            }
            for (int i = '0'; i <= '9'; i++)
            {
                URLENCODER[i] = true;
            }
            URLENCODER['-'] = true;
            URLENCODER['_'] = true;
            URLENCODER['.'] = true;
            URLENCODER['~'] = true;
        }

        /// <summary>
        /// 签名编码之用的哈希数组
        /// </summary>
        private const string CONST_ENCODE = "0123456789ABCDEF";
        /// <summary>
        /// 地区
        /// </summary>
        private readonly string _region;
        /// <summary>
        /// 服务名
        /// </summary>
        private readonly string _service;
        /// <summary>
        /// 安全协议类型
        /// </summary>
        private readonly string _schema;
        /// <summary>
        /// 域名
        /// </summary>
        private readonly string _host;
        /// <summary>
        /// api交互路径，一般情况下是/
        /// </summary>
        private readonly string _path;
        /// <summary>
        /// AK
        /// </summary>
        private readonly string _ak;
        /// <summary>
        /// SK
        /// </summary>
        private readonly string _sk;

        /// <summary>
        /// 获取签名器
        /// </summary>
        /// <param name="region">地区</param>
        /// <param name="service">服务名</param>
        /// <param name="schema">安全协议类型</param>
        /// <param name="host">域名</param>
        /// <param name="path">api交互路径，一般情况下是/</param>
        /// <param name="ak">AK</param>
        /// <param name="sk">SK</param>
        public Signer(string region, string service, string schema, string host, string path, string ak, string sk)
        {
            _region = region;
            _service = service;
            _host = host;
            _schema = schema;
            _path = path;
            _ak = ak;
            _sk = sk;
        }

        /// <summary>
        /// api交互
        /// </summary>
        /// <param name="method">交互方法可取POST,GET</param>
        /// <param name="queryList">参数</param>
        /// <param name="body">体</param>
        /// <param name="date">时间</param>
        /// <param name="action">本次交互的动作</param>
        /// <param name="version">版本</param>
        /// <param name="resultString">交互返回结果</param>
        /// <param name="errorString">错误信息返回</param>
        /// <returns>执行结果</returns>
        public bool DoRequest(string method, Dictionary<string, string> queryList, string body, DateTime date, string action, string version, out string resultString, out string errorString)
        {
            resultString = "";
            errorString = "";
            try
            {
                // The body is hashed as UTF-8, and the same lowercase hex value goes into the
                // canonical request and the X-Content-Sha256 header, so the bytes sent must be the
                // UTF-8 form of this exact string.
                String bodyHash = HashSHA256(Encoding.UTF8.GetBytes(body));

                // A Local or Unspecified Kind is converted from local time; shortTime keeps the
                // first eight characters, the yyyyMMdd part, for the credential scope and key
                // derivation.
                DateTime dt = date.ToUniversalTime();
                String timeFormatString = dt.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
                String shortTime = timeFormatString.Substring(0, 8);

                // API调用使用application/x-www-form-urlencoded的media type，字符集选择utf-8
                String contentType = "application/x-www-form-urlencoded";

                // Lowercase names in the same order as the header lines of the canonical request;
                // the signature covers exactly these headers.
                String signHeader = "host;x-date;x-content-sha256;content-type";

                // Ordinal order sorts by UTF-16 code, so uppercase keys precede lowercase ones; a
                // null queryList is treated as empty, and Action and Version overwrite any entries
                // with those names.
                SortedDictionary<String, String> sortedQueryParams = new SortedDictionary<string, string>(queryList ?? new Dictionary<string, string>(), StringComparer.Ordinal);
                sortedQueryParams["Action"] = action;
                sortedQueryParams["Version"] = version;

                StringBuilder queryBuilder = new StringBuilder();
                foreach (KeyValuePair<String, String> kv in sortedQueryParams)
                {
                    // Keys and values are encoded after sorting, and this one string is used both
                    // in the signature and in the request URL, so the two cannot differ.
                    queryBuilder.Append(SignStringEncoder(kv.Key)).Append("=").Append(SignStringEncoder(kv.Value)).Append("&");
                }

                if (queryBuilder.Length > 0)
                {
                    // Drops the trailing &; Action and Version are always present, so the query is
                    // never empty.
                    queryBuilder.Length--;
                }

                // Layout: method, path, query, one name:value line per signed header, an empty
                // line ending the header block, the signed header list, then the body hash, joined
                // by newlines with none at the end.
                String canonicalRequest = method + "\n"
                                    + _path + "\n"
                                    + queryBuilder.ToString() + "\n"
                                    + "host:" + _host + "\n"
                                    + "x-date:" + timeFormatString + "\n"
                                    + "x-content-sha256:" + bodyHash + "\n"
                                    + "content-type:" + contentType + "\n" + "\n"
                                    + signHeader + "\n"
                                    + bodyHash;

                String hashCanonicalRequest = HashSHA256(Encoding.UTF8.GetBytes(canonicalRequest));

                // The date and region in this scope must match the values given to
                // GenSigningSecretKeyV4, or the signature will not verify.
                String credentialScope = shortTime + "/" + _region + "/" + _service + "/request";
                String stringToSign = "HMAC-SHA256\n" + timeFormatString + "\n" + credentialScope + "\n" + hashCanonicalRequest;
                // The derived key signs the string to sign, and the 32-byte HMAC is written as 64
                // lowercase hex characters.
                String signature = ByteArrayToHexString(HmacSHA256(GenSigningSecretKeyV4(_sk, shortTime, _region, _service), stringToSign));

                String requestURl = _schema + "://" + _host + _path + "?" + queryBuilder.ToString();
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), requestURl);
                    request.Headers.Add("Host", _host);
                    request.Headers.Add("X-Date", timeFormatString);
                    request.Headers.Add("X-Content-Sha256", bodyHash);
                    // Added without validation so the custom HMAC-SHA256 Credential, SignedHeaders
                    // and Signature value is sent exactly as built.
                    request.Headers.TryAddWithoutValidation("Authorization", "HMAC-SHA256" +
                                                                " Credential=" + _ak + "/" + credentialScope +
                                                                ", SignedHeaders=" + signHeader + ", Signature=" + signature);
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    // StringContent sets application/json with a charset; replacing it with a bare
                    // form-urlencoded type makes the sent Content-Type equal the signed
                    // content-type value.
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);

                    // Result blocks the calling thread until the response arrives; task failures
                    // surface as AggregateException and are handled below.
                    using (var response = client.SendAsync(request).Result)
                    using (var content = response.Content)
                    {
                        // Any status other than 200, including other 2xx codes, counts as failure;
                        // the response body becomes errorString and resultString stays empty.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            // 获取返回http状态码，不为200表示交互失败
                            String str = content.ReadAsStringAsync().Result;

                            errorString = str;

                            return false;
                        }

                        // 获取返回JSON字符串
                        String str2 = content.ReadAsStringAsync().Result;

                        resultString = str2;
                        return true;
                    }

                }
            }
            catch (AggregateException ae)
            {
                // Flatten unwraps nested aggregates so each underlying message gets its own
                // CRLF-terminated line.
                foreach (var exception in ae.Flatten().InnerExceptions)
                {
                    errorString += exception.Message + "\r\n";
                }

                return false;
            }
            catch (Exception exception1)
            {
                // Other exceptions, such as a malformed URL or header value, yield a single
                // message line.
                errorString = exception1.Message + "\r\n";
                return false;
            }
        }
        /// <summary>
        /// 签名前请求参数编码
        /// 编码规则如下：
        /// 1. 大小写英文字母、阿拉伯数字与"_ - . ~"四个字符具有特殊意义，不需要使用"%"对Byte值进行URL编码。
        /// 2. 无论何种字符集编码，阿拉伯数字的编码值保持不变。
        /// 3. 无论何种字符字符编码，大小写英文字母的编码值保持不变。
        /// 4. "_ - . ~"这四个字符的编码值保持不变。
        /// 5. " "(空格)的编码值是"%20"，而不是"+"，但"+"(加号)的编码值是"%2B"。
        ///
        /// 其他字符(包括汉字)都需要按照指定字符集进行编码，编码后的每一个byte值前面都加上"%"。
        /// 下表是Example1中参数字段的编码结果
        ///
        /// 类型      |   编码前字符串   |  编码后的Hex值           |	编码后字符串
        /// Action	  |   DescribeFoo	|Action=DescribeFoo	        |Action=DescribeFoo
        /// InstanceId|	i-f6cvam	|InstanceId=i-f6cvam	    |InstanceId=i-f6cvam
        /// Tag.1.Key |	你好a+b_c-d.e	|Tag.1.Key=E4 BD A0 E5 A5 BD 61 2B 62 5F 63 2D 64 2E 65 |Tag.1.Key=%E4%BD%A0%E5%A5%BDa%2Bb_c-d.e
        /// Tag.1.Value |空格	        |Tag.1.Value=20	            | Tag.1.Value=%20
        /// 
        /// 不要采用Java语言自带的URLEncoder
        /// </summary>
        /// <param name="source">要编码的字符串</param>
        /// <returns>编码后的字符串</returns>
        public static String SignStringEncoder(String source)
        {
            // Null and empty input is returned as is, so a null query value adds nothing after its
            // = sign.
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            StringBuilder sb = new StringBuilder();

            // Works on UTF-8 bytes, so a character outside ASCII becomes one %XX group per byte; a
            // space, absent from the table, becomes %20.
            foreach (Byte b in Encoding.UTF8.GetBytes(source))
            {
                if (b < URLENCODER.Length && URLENCODER[b])
                {
                    sb.Append((Char)b);
                }
                else if (b == ' ')
                {
                    sb.Append("%20");
                }
                else
                {
                    sb.Append('%');
                    // Uppercase hex from CONST_ENCODE: '=' is 0x3D, so high nibble 3 and low
                    // nibble D give %3D; '/' (0x2F) gives %2F.
                    sb.Append(CONST_ENCODE[(b >> 4) & 0xF]);
                    sb.Append(CONST_ENCODE[b & 0xF]);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 对字符串进行sha256计算
        /// </summary>
        /// <param name="content">要计算的内容</param>
        /// <returns>计算后获取的字符串</returns>
        public static String HashSHA256(Byte[] content)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                // Returns 64 lowercase hex characters for the 32-byte digest.
                return ByteArrayToHexString(sha256.ComputeHash(content));
            }
        }
        /// <summary>
        /// Hmac256计算
        /// </summary>
        /// <param name="key">计算用密钥</param>
        /// <param name="content">内容</param>
        /// <returns>计算后获取的字节序列</returns>
        public static Byte[] HmacSHA256(Byte[] key, String content)
        {
            using (var hmacSha256 = new System.Security.Cryptography.HMACSHA256(key))
            {
                // The content is encoded as UTF-8 before hashing; the key bytes are used
                // unchanged.
                return hmacSha256.ComputeHash(Encoding.UTF8.GetBytes(content));
            }
        }
        /// <summary>
        /// 本次签名算法的计算方法
        /// </summary>
        /// <param name="secretKey">SK</param>
        /// <param name="date">日期</param>
        /// <param name="region">地区</param>
        /// <param name="service">服务名</param>
        /// <returns>签名</returns>
        public Byte[] GenSigningSecretKeyV4(String secretKey, String date, String region, String service)
        {
            // Each HMAC output keys the next step: the secret key signs the date, that result
            // signs the region, then the service, then the literal request; date must be the
            // yyyyMMdd form also used in the credential scope.
            Byte[] kDate = HmacSHA256(Encoding.UTF8.GetBytes(secretKey), date);
            Byte[] kRegion = HmacSHA256(kDate, region);
            Byte[] kService = HmacSHA256(kRegion, service);
            return HmacSHA256(kService, "request");
        }
        /// <summary>
        /// 将一个字节序列转化成对应的字符串
        /// </summary>
        /// <param name="bytes">字节序列</param>
        /// <returns></returns>
        public static String ByteArrayToHexString(Byte[] bytes)
        {
            // BitConverter gives uppercase pairs separated by dashes, such as AB-0F; removing the
            // dashes and lowercasing gives ab0f.
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }
    }//end class Signer
}
