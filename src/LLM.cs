/*
 * Sends one user prompt to one of seven chat endpoints and returns the reply as text. Index_LLM
 * picks the same position in API_KEY, API_URL and LLM_Model. DeepSeekHelper rebuilds the shared
 * HttpClientInstance for that choice, so it must run before GetRes or GetResponseAsync, which DEEP
 * ensures. Index 2 sends its own body fields and gets back an event-stream reply; every other
 * index sends a messages array with one user entry. GetResponseAsync turns failures into prefixed
 * strings, whereas GetRes throws on a failed status and builds its result from streamed deltas.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
namespace RENNEREL
{
    class LLM
    {
        static public string Rsp = "";

        // 配置信息
        public static string[] API_KEY = ["YOUR_DEEPSEEK_API_KEY", // 0   DeepSeek官方API
            "YOUR_SILICONFLOW_API_KEY",// 1   硅基流动API
            "YOUR_TENCENT_AGENT_API_KEY", // 2   腾讯混元
            "YOUR_SPARK_API_KEY", // 3   讯飞星火认知
            "YOUR_DEEPSEEK_API_KEY", // 4：DeepSeek R1
            "YOUR_HUNYUAN_API_KEY", // 5   腾讯混元    hunyuan-lite
            "YOUR_SILICONFLOW_API_KEY",// 6   硅基流动    QwQ-32B

            ];
        /// <summary>
        /// Endpoint for each index. It must stay aligned with API_KEY and LLM_Model, which also
        /// hold seven entries each (0–6).
        /// </summary>
        public static string[] API_URL = [
            "https://api.deepseek.com/v1/chat/completions",// 0
            "https://api.siliconflow.cn/v1/chat/completions",// 1
            "https://wss.lke.cloud.tencent.com/v1/qbot/chat/sse",// 2
            "https://spark-api-open.xf-yun.com/v1/chat/completions",// 3
            "https://api.deepseek.com/v1/chat/completions",// 4
            "https://api.hunyuan.cloud.tencent.com/v1/chat/completions",// 5
            "https://api.siliconflow.cn/v1/chat/completions",// 6
            ];
        /// <summary>
        /// Written into the body's model field. Entry 2 is never sent, because index 2 builds a
        /// body without a model field.
        /// </summary>
        public static string[] LLM_Model = [
            "deepseek-chat",//0
            "Qwen/QwQ-32B",//1
            "结构力学智能助手",//2
            "lite",//3
            "deepseek-reasoner",//4
            "hunyuan-lite",//5
            "THUDM/GLM-Z1-32B-0414",//6
            ];

        /// <summary>
        /// Replaced with a new instance on every DeepSeekHelper call and null before the first
        /// call. Sending earlier throws a NullReferenceException, which GetResponseAsync reports as
        /// "General Error: ...".
        /// </summary>
        public static HttpClient HttpClientInstance;

        public static JObject ReQ;

        /// <summary>
        /// tel is sent as both request_id and visitor_biz_id on the index-2 path, and is an empty
        /// string until set.
        /// </summary>
        public static class LoginFm
        {
            public static string tel = "";
        }

        /// <summary>
        /// Defaults to 0. For any value other than 2, DeepSeekHelper reads API_KEY[Index_LLM]
        /// outside a try block, so a value outside 0–6 throws there.
        /// </summary>
        public static int Index_LLM; 

        public static void DeepSeekHelper()
        {
            // Index 2 takes no bearer token. Its headers come only from the dictionary that
            // Main111 builds.
            if (Index_LLM == 2)
            {
                HttpClientInstance = new HttpClient();
                Dictionary<string,string> headers = Main111();
                // 取出所有键值对
                foreach (var header in headers)
                {
                    // TryAddWithoutValidation accepts names and values without format checks, and
                    // its bool result is ignored, so a header that cannot be added is skipped
                    // silently.
                    HttpClientInstance.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            else
            {
                // The previous client is not disposed here; the field simply points to the new
                // one.
                HttpClientInstance = new HttpClient();

                // 统一设置请求头
                HttpClientInstance.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", API_KEY[Index_LLM]);
                // Clearing first keeps the Accept header to the single JSON entry, though on a
                // fresh client it starts empty anyway.
                HttpClientInstance.DefaultRequestHeaders.Accept.Clear();
                HttpClientInstance.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            }
        }
        /// <summary>
        /// Rebuilding the client before each request lets a change to Index_LLM take effect on the
        /// next call. Request and parse errors come back as strings, but DeepSeekHelper can still
        /// throw.
        /// </summary>
        public static async Task<string> DEEP(string prompt)
        {
            DeepSeekHelper();
            return await GetResponseAsync(prompt);
        }
        public static void DEEP00(string prompt)
        {
        }

        //假流式
        public static async Task<string> GetRes( string prompt)
        {
            // 1. 构建请求体
            JObject body = new JObject();
            HttpRequestMessage request;
            // The two body shapes match those built in GetResponseAsync, except that here stream
            // is true.
            if (Index_LLM == 2)
            {
                // 提问API
                body.Add("request_id", LoginFm.tel);
                body.Add("session_id", "a29bae68-cb1c-489d-8097-6be78f136acf");
                body.Add("content", prompt);
                body.Add("bot_app_key", "YOUR_BOT_APP_KEY"); //腾讯大模型应用key
                body.Add("visitor_biz_id", LoginFm.tel);
            }
            else
            {
                body.Add("model", LLM_Model[Index_LLM]);
                // A temperature of 0.3 is fixed for every non-2 index, both here and in
                // GetResponseAsync.
                body.Add("temperature", 0.3);
                body.Add("stream", true); // 切换为流式模式

                JArray messages = new JArray();
                JObject userMessage = new JObject();
                userMessage.Add("role", "user");
                userMessage.Add("content", prompt);
                messages.Add(userMessage);
                body.Add("messages", messages);
            }
            // 2. 创建HTTP请求（重要：使用ResponseHeadersRead）
            request = new HttpRequestMessage(HttpMethod.Post, API_URL[Index_LLM]);
            request.Content = new StringContent(
                JsonConvert.SerializeObject(body),
                Encoding.UTF8,
                "application/json");

            // 3. 设置流式关键参数
            HttpResponseMessage response = await HttpClientInstance.SendAsync(
                request,
                HttpCompletionOption.ResponseHeadersRead // 关键设置
            );

            // Unlike GetResponseAsync, a failed status here throws, with the status code and the
            // response body in the message.
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync();
                throw new HttpRequestException($"API Error: {response.StatusCode} - {error}");
            }

            // 4. 获取流式响应
            Stream responseStream = await response.Content.ReadAsStreamAsync();
            // The using disposes the reader, and with it the response stream, when the method
            // returns.
            using var reader = new StreamReader(responseStream);

            string finalContent = "";
            // 5. 实时读取数据流
            while (!reader.EndOfStream)
            {
                // 读取单行数据（SSE格式）
                var line = await reader.ReadLineAsync();

                // Only Server-Sent Events lines that start with "data: " are parsed; blank lines,
                // event lines and any other lines are skipped.
                if (!string.IsNullOrEmpty(line) && line.StartsWith("data: "))
                {
                    // 提取JSON数据块
                    var jsonData = line.Substring("data: ".Length).Trim();

                    // A payload that is not a JSON object makes JObject.Parse throw a
                    // JsonReaderException, which is a JsonException. It is logged and the loop
                    // goes on to the next line.
                    try
                    {
                        // 解析增量内容
                        JObject chunk = JObject.Parse(jsonData);
                        // Each step is null-conditional, so a chunk without choices or without
                        // delta content yields null and is skipped rather than throwing.
                        string deltaText = chunk["choices"]?[0]?["delta"]?["content"]?.ToString();
                        if (!string.IsNullOrEmpty(deltaText))
                        {
                            // Deltas are appended in arrival order. For example, "Hel" followed by
                            // "lo" gives "Hello".
                            finalContent += deltaText;
                            // The whole accumulated text is rendered on every delta, not just the
                            // new piece, so each page holds everything received so far.
                            string bodyHtml = Markdig.Markdown.ToHtml(finalContent);
                            string pageHtml = @"
                                                <!DOCTYPE html>
                                                <html>
                                                    <head>
                                                        <style>
                                                            body {
                                                                font-family: sans-serif; 
                                                                padding: 10px;
                                                                margin: 10;
                                                            }
                                                            pre {
                                                                background: #f0f0f0; 
                                                                padding: 8px;
                                                            }
                                                        </style>
                                                    </head>
                                                    <body>" + bodyHtml + "</body>\r\n                                                </html>";

                            // The callback is empty, so nothing is shown on the UI thread; the
                            // HTML in pageHtml goes unused.
                            MainThread.BeginInvokeOnMainThread(() => { });

                            // Only the new delta is written, so the console shows the text as it
                            // grows.
                            Console.Write(deltaText); // 实时输出内容
                        }
                    }
                    catch (JsonException ex)
                    {
                        // Only parse errors are caught here. A network failure while reading ends
                        // the method with an exception.
                        Console.WriteLine($"解析错误: {ex.Message}");
                    }
                }
                else { }
            }

            // The whole streamed text is returned, as GetResponseAsync returns its answer.
            return finalContent;
        }
        public static async Task<string> GetResponseAsync(string prompt)
        {
            // 3. 发送请求并处理响应
            try
            {
                // 构建请求体
                JObject body = new JObject();
                // This body must match what GetRes sends for the same index, apart from the stream
                // flag.
                if (Index_LLM == 2)
                {
                    // 提问API
                    body.Add("request_id", LoginFm.tel);
                    body.Add("session_id", "a29bae68-cb1c-489d-8097-6be78f136acf");
                    body.Add("content", prompt);
                    body.Add("bot_app_key", "YOUR_BOT_APP_KEY"); //腾讯大模型应用key
                    body.Add("visitor_biz_id", LoginFm.tel);

                }
                else
                {
                    body.Add("model", LLM_Model[Index_LLM]);
                    body.Add("temperature", 0.3);
                    // stream is false, so the whole reply arrives in one body and is read with
                    // ReadAsStringAsync.
                    body.Add("stream", false);
                    JArray messages = new JArray();
                    JObject userMessage = new JObject();
                    userMessage.Add("role", "user");
                    userMessage.Add("content", prompt);
                    messages.Add(userMessage);
                    body.Add("messages", messages);

                }

                // 创建内容体
                StringContent content = new StringContent(
                    JsonConvert.SerializeObject(body),
                    Encoding.UTF8,
                    "application/json");

                // The call sits inside the outer try, so a network failure becomes "Network Error:
                // ..." and nothing is thrown.
                HttpResponseMessage response = await HttpClientInstance.PostAsync(API_URL[Index_LLM], content);


                // 检查响应状态
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();

                    if (Index_LLM == 2)//腾讯混元Agent
                    {
                        string answer = "";
                        // Splits the body into events on blank lines, accepting either CRLF or LF
                        // line endings.
                        string[] eventblock = json.Split(new[] { "\r\n\r\n", "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string block in eventblock)
                        {
                            string[] lines = block.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                            // The first line of a block is taken as the event name and the second
                            // as its data; any further lines in the block are ignored. Replace
                            // removes every "event:" or "data:", not just a leading one.
                            string eventType = lines.Length > 0 ? lines[0].Replace("event:", "").Trim() : "";
                            string eventData = lines.Length > 1 ? lines[1].Replace("data:", "").Trim() : "";
                            if (!string.IsNullOrEmpty(eventData))
                            {
                                try
                                {
                                    // Every event's data is expected to hold a payload object.
                                    // Without one, dataObj is null and the event is ignored.
                                    var dataObj = JObject.Parse(eventData)["payload"] as JObject;
                                    if (eventType == "reply" && dataObj != null)
                                    {
                                        string replyContent = dataObj["content"]?.ToString();
                                        bool isFinal = dataObj["is_final"]?.ToObject<bool>() ?? false;
                                        // Each reply event overwrites answer, so the last reply in
                                        // the body wins. For example, replies "Hel" and then
                                        // "Hello" give "Hello".
                                        answer = replyContent;
                                    }
                                    else if (eventType == "error" && dataObj != null)
                                    {
                                        // The first error event ends parsing and returns only its
                                        // message, with no disclaimer appended; the result is null
                                        // if the message is missing.
                                        return dataObj["error"]?["message"]?.ToString();
                                    }
                                    else if (eventType == "token_stat" && dataObj != null)
                                    {
                                        object totalToken = dataObj["token_count"];
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MyMsg(1, "解析事件失败: " + ex.Message);
                                }
                            }
                        }
                        // The fixed attribution and disclaimer are appended even when no reply
                        // event arrived and answer is still empty.
                        return answer + "\r\n\r\n    By:结力智教\r\n\r\n本回答内容由商用大语言模型自动生成，不代表SMIA开发团队立场，回答准确性请用户自行甄别\r\n\r\n" + "SMIA团队对用户引用本回答造成的任何后果不承担连带责任。";



                    }
                    else
                    {
                        // 解析JSON响应
                        JObject result = JsonConvert.DeserializeObject<JObject>(json);

                        // 安全访问嵌套属性
                        var choices = result.SelectToken("choices");
                        // A body whose choices are missing or empty yields the literal string
                        // "error" rather than an exception.
                        if (choices == null || !choices.HasValues)
                            return "error";

                        // Index 5 returns the bare content. Indexes 4 and 6 add the
                        // reasoning_content under a heading before the conclusion; all other
                        // indexes add the model name and the disclaimer after the content.
                        if (Index_LLM == 5)
                            return result["choices"]?[0]?["message"]?["content"]?.ToString();
                        else if (Index_LLM == 4 || Index_LLM == 6)
                            return "**推理**：\r\n" + result["choices"]?[0]?["message"]?["reasoning_content"]?.ToString() + "\r\n\r\n**结论**：\r\n" + result["choices"]?[0]?["message"]?["content"]?.ToString() + "\r\n\r\n    By:" + result["model"]?.ToString() + "\r\n\r\n本回答内容由商用大语言模型自动生成，不代表SMIA开发团队立场，回答准确性请用户自行甄别\r\n\r\n" + "SMIA团队对用户引用本回答造成的任何后果不承担连带责任。";
                        else
                            return result["choices"]?[0]?["message"]?["content"]?.ToString() + "\r\n\r\n    By:" + result["model"]?.ToString() + "\r\n\r\n本回答内容由商用大语言模型自动生成，不代表SMIA开发团队立场，回答准确性请用户自行甄别\r\n\r\n" + "SMIA团队对用户引用本回答造成的任何后果不承担连带责任。";
                    }
                }
                else
                {
                    var error = await response.Content.ReadAsStringAsync();
                    // For example, a 401 status returns "API Error (401): " followed by the
                    // response body.
                    return $"API Error ({(int)response.StatusCode}): {error}";
                }
            }
            catch (HttpRequestException httpEx)
            {
                // Catch order matters: the specific types must come before Exception, or they
                // would never be reached.
                return $"Network Error: {httpEx.Message}";
            }
            catch (JsonException jsonEx)
            {
                return $"JSON Error: {jsonEx.Message}";
            }
            catch (Exception ex)
            {
                return $"General Error: {ex.Message}";
            }
        }

        // 响应数据结构
        class ChatResponse
        {
            /// <summary>
            /// Typed shapes for choices[].message.content, the same path that GetResponseAsync
            /// reads from the JObject.
            /// </summary>
            [JsonProperty("choices")]
            public Choice[] Choices { get; set; }
        }

        class Choice
        {
            [JsonProperty("message")]
            public ResponseMessage Message { get; set; }
        }

        class ResponseMessage
        {
            [JsonProperty("content")]
            public string Content { get; set; }
        }

        public static void MyMsg(int type, string message)
        {
        }

        public static Dictionary<string, string> Main111()
        {
            // 构造请求头
            Dictionary<string, string> dic = new Dictionary<string, string>();
            return dic;
        }
    }
}
