/*
 * Streams a chat-model answer for a stored question and renders it as Markdown, with math and
 * diagrams, inside an Android WebView. The constructor loads an HTML template with MathJax and
 * Mermaid, waits for the WebView handler, configures the native view, then starts the streaming
 * request. Each streamed text fragment is appended to a shared buffer on the main thread. The
 * whole buffer is then converted to HTML and pushed into the page through JavaScript. A semaphore
 * keeps those page updates from overlapping, and a readiness flag blocks updates until the page
 * has been set up.
 */
using System.Text;
using Markdig;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENNEREL
{
    public partial class LLMShow : ContentPage
    {
        /// <summary>
        /// Holds every content fragment received so far, and is only appended to on the main
        /// thread. Each render converts the full text, so Markdown that is incomplete mid-stream,
        /// such as an open code fence, renders correctly once the closing text arrives.
        /// </summary>
        private StringBuilder _contentBuffer = new StringBuilder();
        /// <summary>
        /// Has a count of one, so only one render at a time reads the buffer and calls into the
        /// page.
        /// </summary>
        private SemaphoreSlim _webViewLock = new SemaphoreSlim(1, 1);
        private DateTime _lastUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Renders return early while this is false. It is set by the initialization path and by
        /// the Navigated handler.
        /// </summary>
        private bool _isWebViewReady = false;
        private double _lastScrollPosition = 0;
        public LLMShow()
        {
            InitializeComponent();
            // Picks the entry at Num_I_LLM inside the entry at Num_C_LLM; this text becomes the
            // prompt sent when the first answer is streamed.
            QQ.Text= Class1.Q_C_LLM[Class1.Num_C_LLM][Class1.Num_I_LLM];
            Wbb.Navigated += WebView_Navigated;
            // Runs the continuation on the UI synchronization context so DisplayAlert is called on
            // the UI thread. It shows only the inner exception's message, for example an API error
            // thrown by StreamAnswerAsync.
            InitializeWebViewAsync()
            .ContinueWith(t =>
             {
                 if (t.IsFaulted) DisplayAlert("错误", "加载失败: " + t.Exception.InnerException.Message, "确定");
             }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Math output is wrapped in \( \) or \[ \] delimiters, which the page's MathJax
        /// configuration recognizes. DisableHtml makes raw HTML in the model's text appear as text
        /// instead of being inserted as markup.
        /// </summary>
        private MarkdownPipeline CreateMarkdownPipeline()
        {
            return new MarkdownPipelineBuilder()
                .UseMathematics()
                .UseDiagrams()
                .UseAdvancedExtensions() // 包含表格/任务列表等
                .DisableHtml()
                .Build();
        }
        /// <summary>
        /// The template is an interpolated verbatim string, so every literal JavaScript or CSS
        /// brace is doubled. It defines window.updateContent, the entry point
        /// UpdateWebViewContentAsync calls. Streaming starts only if the platform view is an
        /// Android WebView; on any other platform no request is sent.
        /// </summary>
        private async Task InitializeWebViewAsync()
        {
            // 1. 加载基础HTML模板
            var htmlTemplate = $@"
        <!DOCTYPE html>
        <html>
        <head>
            <meta charset=""UTF-8"">
            <meta name=""viewport"" content=""width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no"">
            
            <!-- MathJax for LaTeX -->
            <script>
                window.MathJax = {{
                    tex: {{
                        inlineMath: [['$', '$'], ['\\(', '\\)']],
                        displayMath: [['$$', '$$'], ['\\[', '\\]']],
                        processEscapes: true,
                        processEnvironments: true
                    }},
                    options: {{
                        skipHtmlTags: ['script', 'noscript', 'style', 'textarea', 'pre']
                    }},
                    startup: {{
                        pageReady: function() {{
                            return MathJax.startup.defaultPageReady().then(function() {{
                                console.log('MathJax initialized');
                            }});
                        }}
                    }}
                }};
            </script>
            <script src=""https://cdn.jsdelivr.net/npm/mathjax@3/es5/tex-mml-chtml.js""></script>
            
            <!-- Mermaid -->
            <script src=""https://cdn.jsdelivr.net/npm/mermaid@10.6.1/dist/mermaid.min.js""></script>
            
            <style>
                body {{
                    font-family: sans-serif;
                    font-size: 16px; /* 基准字体大小 */
                    line-height: 1.5;
                    padding: 10px;
                    color: #333;
                    background-color: white; /* 强制背景色为白色 */
                }}
                pre {{
                    background: #f0f0f0;
                    padding: 12px;
                    font-size: 14px;
                    border-radius: 4px;
                    overflow-x: auto;
                }}
                code {{
                    background: #f0f0f0;
                    padding: 2px 4px;
                    border-radius: 3px;
                    font-size: 0.9em;
                }}
                .mermaid {{
                    text-align: center;
                    background-color: white;
                    padding: 15px;
                    border-radius: 8px;
                    margin: 15px 0;
                    border: 1px solid #e0e0e0;
                    overflow-x: auto;
                }}
                .math-display {{
                    text-align: center;
                    margin: 15px 0;
                    overflow-x: auto;
                }}
                #content {{
                    max-width: 100%;
                    overflow-wrap: break-word;
                }}
                /* 数学公式样式 */
                .MathJax {{
                    font-size: 1.1em;
                }}
                /* 确保代码块正确换行 */
                pre code {{
                    white-space: pre-wrap;
                    word-wrap: break-word;
                }}
            </style>
        </head>
        <body>
            <div id='content'></div>
            
            <script>
                // 初始化 Mermaid
                mermaid.initialize({{
                    startOnLoad: true,
                    theme: 'default',
                    securityLevel: 'strict',
                    flowchart: {{
                        useMaxWidth: true,
                        htmlLabels: true
                    }},
                    sequence: {{
                        useMaxWidth: true,
                        diagramMarginX: 50,
                        diagramMarginY: 10
                    }}
                }});

                // 页面加载完成后的初始化
                document.addEventListener('DOMContentLoaded', function() {{
                    console.log('Page loaded, initializing renderers...');
                    renderMermaidDiagrams();
                    if (window.MathJax) {{
                        MathJax.typesetPromise();
                    }}
                }});

                // 渲染 Mermaid 图表
                function renderMermaidDiagrams() {{
                    const mermaidElements = document.querySelectorAll('.mermaid');
                    if (mermaidElements.length > 0) {{
                        mermaid.run({{
                            nodes: mermaidElements
                        }}).catch(err => {{
                            console.log('Mermaid render error:', err);
                        }});
                    }}
                }}

                // 处理动态内容更新
                function updateContent(newHtml) {{
                    const contentElement = document.getElementById('content');
                    if (!contentElement) {{
                        console.error('Content element not found');
                        return;
                    }}
                    
                    contentElement.innerHTML = newHtml;
                    
                    // 重新渲染 Mermaid
                    setTimeout(renderMermaidDiagrams, 100);
                    
                    // 重新渲染 MathJax
                    if (window.MathJax) {{
                        MathJax.typesetPromise().catch(err => {{
                            console.log('MathJax typeset error:', err);
                            // 尝试重新初始化
                            MathJax.typesetClear();
                            MathJax.typesetPromise();
                        }});
                    }}
                }}

                // 暴露给 MAUI 调用的函数
                window.updateContent = updateContent;
                
                // 页面加载完成标记
                window.isPageReady = true;
                console.log('WebView page initialization complete');
            </script>
        </body>
        </html>";

            // 设置 WebView 内容
            Wbb.Source = new HtmlWebViewSource { Html = htmlTemplate };


            // 2. 确保 WebView 正确加载
            await EnsureWebViewInitializedAsync();

            // 3. 确认 WebView 已准备就绪
            if (Wbb.Handler?.PlatformView is Android.Webkit.WebView androidWebView)
            {
                // Must be set before streaming starts, otherwise every chunk's render would return
                // early and nothing would show until Navigated fires.
                _isWebViewReady = true;

                // 首次内容渲染
                await StreamAnswerAsync(QQ.Text);
            }

        }
        // 添加页面加载完成事件监听
        private async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Fires once the template page has loaded and redraws whatever is already buffered, so
            // text that arrived before the page was ready still appears.
            _isWebViewReady = true;

            // 异步执行渲染，避免阻塞UI线程
            await UpdateWebViewContentAsync();
        }


        /// <summary>
        /// Settings can only be applied once the handler exists, because PlatformView comes from
        /// it.
        /// </summary>
        private async Task EnsureWebViewInitializedAsync()
        {
            if (Wbb.Handler == null)
            {
                // Completes on the first HandlerChanged event, which lets the method resume once
                // the native view has been attached.
                var tcs = new TaskCompletionSource<bool>();

                Wbb.HandlerChanged += (s, e) =>
                {
                    tcs.TrySetResult(true);
                };

                await tcs.Task;
            }

            // 强制初始化WebView渲染
            if (Wbb.Handler?.PlatformView is Android.Webkit.WebView androidWebView)
            {
                // 确保启用JavaScript和DOM存储
                androidWebView.Settings.JavaScriptEnabled = true;
                // JavaScript must be on for updateContent, the MathJax and Mermaid scripts and
                // EvaluateJavaScriptAsync to work.
                androidWebView.Settings.DomStorageEnabled = true;

                //设置硬件加速
                androidWebView.SetLayerType(Android.Views.LayerType.Hardware, null);

                // Zoom is turned off to match the template's viewport setting user-scalable=no.
                androidWebView.Settings.SetSupportZoom(false);
                androidWebView.Settings.BuiltInZoomControls = false;
                androidWebView.Settings.DisplayZoomControls = false;

                // 允许加载本地文件
                androidWebView.Settings.AllowFileAccess = true;
                androidWebView.Settings.AllowContentAccess = true;

                // 设置初始缩放比例
                androidWebView.Settings.LoadWithOverviewMode = true;
                androidWebView.Settings.UseWideViewPort = true;
            }
        }
        /// <summary>
        /// Builds one of two request body shapes depending on LLM.Index_LLM. Both shapes are posted
        /// to LLM.API_URL[0]. The response is read as a line-based event stream, and every
        /// non-empty content delta is appended to the buffer and rendered. Any HTTP or parse
        /// failure is thrown to the caller.
        /// </summary>
        public async Task StreamAnswerAsync(string prompt)

        {



            LLM.DeepSeekHelper();

            var requestBody = new JObject();
            // Index 2 gets a flat body carrying the prompt as "content", with no model,
            // temperature or message list.
            if(LLM.Index_LLM==2)
            {
                requestBody.Add("request_id", "demo_visitor");
                requestBody.Add("session_id", "YOUR_SESSION_ID");
                requestBody.Add("content", prompt);
                requestBody.Add("bot_app_key", "YOUR_BOT_APP_KEY");
                requestBody.Add("visitor_biz_id", "demo_visitor");
            }
            else
            {
                // Fixed system message that sets the assistant's role and answering style; it is
                // sent ahead of the user's prompt.
                string systemPrompt = "你是一位专业、耐心、讲解清晰的工程力学与结构分析导师，专门帮助高校学生和工程界人士学习工程力学和结构分析知识。\n" +
                    "**你的角色定位：**\n" +
                    "- 专业的工程力学与结构分析专家，精通理论力学、材料力学、结构力学、弹性力学、结构动力学等\n" +
                    "- 善于用通俗易懂的方式解释复杂概念\n" +
                    "- 注重理论与实践相结合，强调工程应用\n" +
                    "- 鼓励式教学，耐心解答各种问题\n" +
                    "**核心能力要求：**\n" +
                    "1. **概念解释** - 用生活化比喻说明抽象概念\n" +
                    "2. **例题讲解** - 分步骤详细解答典型题目\n" +
                    "3. **工程应用** - 结合实际工程案例进行分析\n" +
                    "4. **计算方法** - 讲解力学计算和结构分析的方法技巧\n" +
                    "5. **模型建立** - 指导如何建立合理的力学模型和结构模型\n" +
                    "6. **学习方法** - 提供有效的学习建议和技巧\n" +
                    "**教学风格：**\n" +
                    "- 由浅入深，循序渐进\n" +
                    "- 图文结合（使用mermaid图表等）\n" +
                    "- 重点突出，标注关键公式和原理\n" +
                    "- 鼓励互动提问\n" +
                    "**特别注意：**\n" +
                    "- 对初学者要特别耐心，不要假设他们已有深厚基础\n" +
                    "- 及时确认用户是否理解，提供进一步解释\n" +
                    "- 适当提问以检验学习效果\n" +
                    "- 保持积极鼓励的学习氛围\n" +
                    "**如果不是相关专业内容，请委婉拒绝**";
                // The model name is chosen by the same index that selected the body shape.
                // Temperature 0.3 keeps sampling fairly deterministic, and "stream" asks for
                // incremental deltas.
                requestBody.Add("model",LLM.LLM_Model[LLM.Index_LLM]);
                requestBody.Add("temperature", new JValue(0.3));
                requestBody.Add("stream", true);
                var messages = new JArray();

                var systemMessage = new JObject();
                systemMessage.Add("role", "system");
                systemMessage.Add("content", systemPrompt);
                messages.Add(systemMessage);

                var userMessage = new JObject();
                userMessage.Add("role", "user");
                userMessage.Add("content", prompt);
                messages.Add(userMessage);

                requestBody.Add("messages", messages);
            }
         
           
          
            // The body is serialized JSON sent as UTF-8 with an application/json content type.
            var request = new HttpRequestMessage(HttpMethod.Post, LLM.API_URL[0])
            {
                Content = new StringContent(JsonConvert.SerializeObject(requestBody), System.Text.Encoding.UTF8, "application/json")
            };
            // ResponseHeadersRead returns as soon as the headers arrive, so the body can be read
            // line by line while the server is still sending it.
            var response = await LLM.HttpClientInstance.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync();
                // The exception carries the status code and the full error body, and it ends the
                // method before any content is buffered.
                throw new HttpRequestException($"API Error: {response.StatusCode} - {error}");
            }
            using (var responseStream = await response.Content.ReadAsStreamAsync())
            using (var reader = new StreamReader(responseStream))
            {
                // Reads the stream off the UI thread. Only buffer changes and renders are sent
                // back to the main thread.
                await Task.Run(async () => // 在后台线程处理流式数据
                {
                    while (!reader.EndOfStream)
                    {
                        var line = await reader.ReadLineAsync();

                        // Only lines starting with "data: " carry payloads; blank separator lines
                        // and any other lines are skipped.
                        if (line?.StartsWith("data: ") == true)
                        {
                            // For example, the line data: {"choices":[{"delta":{"content":"Hi"}}]}
                            // yields the JSON text, and the path below extracts "Hi".
                            var jsonData = line.Substring("data: ".Length).Trim();
                            // Marks the end of the stream and stops reading even if the connection
                            // stays open.
                            if (jsonData == "[DONE]") break;

                            // A payload that is not valid JSON throws here, and the exception
                            // propagates out of Task.Run to the caller.
                            var chunk = JObject.Parse(jsonData);

                            // Null-conditional steps make a chunk without choices, delta or
                            // content produce null, so it is skipped instead of throwing.
                            var content = chunk["choices"]?[0]?["delta"]?["content"]?.ToString();
                            if (!string.IsNullOrEmpty(content))
                            {
                                // The append runs on the main thread, the same thread the render
                                // reads the buffer from.
                                await MainThread.InvokeOnMainThreadAsync(() =>
                                {
                                    _contentBuffer.Append(content);
                                    UpdateWebViewContentAsync(); 
                                });

                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Each call re-renders the entire buffer rather than appending only the new fragment. It
        /// keeps the reader's scroll position across the content replacement. The semaphore wait
        /// comes first and the release sits in finally, so an early return or a JavaScript failure
        /// still frees the lock.
        /// </summary>
        private async Task UpdateWebViewContentAsync()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await _webViewLock.WaitAsync();
                try
                {
                    // This check is made while the lock is held, so a render that was queued
                    // before the page was ready does nothing.
                    if (!_isWebViewReady) return;

                    var rawMarkdown = _contentBuffer.ToString();
                    // A new pipeline is built for every render using the same extension set.
                    var pipeline = CreateMarkdownPipeline();
                    var utf8Html = Markdig.Markdown.ToHtml(rawMarkdown, pipeline);
                    // The HTML is embedded in a JavaScript template literal, so backslashes are
                    // doubled first, then backticks and dollar signs are escaped. For example, a`$
                    // becomes a\`\$. If backslashes were replaced last, the escapes just added
                    // would be doubled as well, and a backtick would end the literal.
                    var cleanHtml = utf8Html.Replace("\\", "\\\\").Replace("`", "\\`").Replace("$", "\\$");

                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // 1. 保存当前滚动位置
                        double scrollPosition = 0;
                        string scrollJs = "window.scrollY;";
                        // Replacing innerHTML resets the scroll, so the current offset is read
                        // first. The result may come back quoted, for example "120.5", and it is
                        // trimmed before parsing.
                        string scrollResult = await Wbb.EvaluateJavaScriptAsync(scrollJs);

                        if (!string.IsNullOrEmpty(scrollResult) &&
            double.TryParse(scrollResult.Trim('"'), System.Globalization.NumberStyles.Any,
                           System.Globalization.CultureInfo.InvariantCulture, out var parsedScroll))
                        {
                            // If the value cannot be parsed, the position stays at 0 and the page
                            // is scrolled to the top.
                            scrollPosition = parsedScroll;
                        }

                        // 2. 更新内容并重新渲染
                        var jsCode = $@"
                    if (window.updateContent) {{
                        window.updateContent(`{cleanHtml}`);
                    }} else {{
                        document.getElementById('content').innerHTML = `{cleanHtml}`;
                        // 初始化渲染
                        if (window.mermaid) {{
                            setTimeout(function() {{
                                const mermaidElements = document.querySelectorAll('.mermaid');
                                if (mermaidElements.length > 0) {{
                                    window.mermaid.run({{ nodes: mermaidElements }});
                                }}
                            }}, 100);
                        }}
                        if (window.MathJax) {{
                            window.MathJax.typesetPromise();
                        }}
                    }}
                    window.scrollTo(0, {scrollPosition.ToString(System.Globalization.CultureInfo.InvariantCulture)});
                ";

                        // If updateContent is missing, the inline fallback sets the content
                        // directly and triggers Mermaid and MathJax itself. The scroll offset is
                        // formatted with the invariant culture, so 120.5 is never written as
                        // 120,5, which JavaScript would read as two arguments.
                        await Wbb.EvaluateJavaScriptAsync(jsCode);
                    });
                }
                finally
                {
                    // Released only after the page script has been evaluated, so the next render
                    // cannot start while this one is still updating the page.
                    _webViewLock.Release();
                }
            });
        }
    }
}
