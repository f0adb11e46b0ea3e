/*
 * Runs a question page that posts the typed question, with earlier turns, to a chat endpoint and
 * shows the streamed answer as Markdown, LaTeX and Mermaid diagrams in an Android WebView.
 * OnAskAIClicked drives each turn: it reloads the page shell, runs StreamAnswerAsync on a worker
 * thread, and records the turn in Multi_talk only after the answer completes. Every streamed
 * fragment goes into _contentBuffer, and UpdateWebViewContentAsync re-renders the whole buffer and
 * injects it through ExecuteJavaScriptAsync. _isWebViewReady, set on navigation, gates page
 * scripts, and one CancellationTokenSource per question lets the stop button and leaving the page
 * end a stream.
 */
using System.Text;
using Markdig;
using Newtonsoft.Json.Linq;


namespace RENNEREL;

public partial class LLM_Free : ContentPage
{
    /// <summary>
    /// Hard limit on question length in UTF-16 characters. OnEditorTextChanged cuts anything
    /// longer, so a paste that gives 520 characters is cut back to 500.
    /// </summary>
    private const int MaxChars = 500;
    /// <summary>
    /// Set to true by every Navigated event of AIWebView through the handler attached in
    /// InitializeWebViewAsync. Nothing in this class sets it back to false, so after the first load
    /// it stays true across the reloads done for each question.
    /// </summary>
    private bool _isWebViewReady = false;
    /// <summary>
    /// One source per question. OnAskAIClicked cancels the previous one and creates a new one, and
    /// the stop prompt and OnDisappearing cancel it. Its token flows into the HTTP send, the stream
    /// reads and every WebView update.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// Accumulates the streamed answer fragments. It is cleared at the start of each question and
    /// rendered in full on every update, and its final text becomes the assistant message saved
    /// into Multi_talk. Each Append is followed by an awaited update, so main-thread reads never
    /// overlap worker-thread appends.
    /// </summary>
    private StringBuilder _contentBuffer = new StringBuilder();
    /// <summary>
    /// True while a stream is running. While it is set, the ask button acts as a stop button and
    /// the editor stays disabled.
    /// </summary>
    private bool _isProcessing = false;
    /// <summary>
    /// Conversation history as role/content objects in send order (user, assistant, user, ...),
    /// without the system message. StreamAnswerAsync places it between the system message and the
    /// new question, and OnAskAIClicked drops it whole once its JSON exceeds 40 KB.
    /// </summary>
    private JArray Multi_talk;
    /// <summary>
    /// Single-permit semaphore, so only one content-update script runs at a time.
    /// UpdateWebViewContentAsync acquires it inside its main-thread callback.
    /// </summary>
    private SemaphoreSlim _webViewLock = new SemaphoreSlim(1, 1); // 添加线程锁
    /// <summary>
    /// Sets the title from Class1 state, hooks editor events and starts loading the WebView without
    /// awaiting it. For the one Class1.tel value tested here the title is fixed. Otherwise the
    /// course name at _selectedCourseIndex is used, with 0 as the default index.
    /// </summary>
    public LLM_Free()
	{
		InitializeComponent();
        //--课程名标题设置----
        if (Class1.tel == "13900000000")
        {
            U_type.Text = "积极心理治疗AI助手";
        }
        else 
        {
            // -1 means no course has been chosen yet. It has to become a real index because the
            // same index later selects the system prompt in StreamAnswerAsync.
            if (Class1._selectedCourseIndex == -1)
            {
                Class1._selectedCourseIndex = 0;
            }
            U_type.Text = Class1._courseNames[Class1._selectedCourseIndex] + "AI智问";
        }
        //---------------

        InputEditor.TextChanged += OnEditorTextChanged; // 监听文本变化
        CharCountLabel.IsVisible = true; // 显示字符计数
        Multi_talk = new JArray(); //多轮会话的初始化
        // InitializeWebView is async void, so the constructor returns while the page is still
        // loading. OnAskAIClicked therefore waits on _isWebViewReady before it uses the page.
        InitializeWebView();
    }

    /// <summary>
    /// Fire-and-forget wrapper that lets the constructor start the asynchronous load. Being async
    /// void, any exception from the awaited task is raised on the synchronization context rather
    /// than returned to a caller.
    /// </summary>
    private async void InitializeWebView()
    {
        await InitializeWebViewAsync();
    }

    /// <summary>
    /// Loads the page shell and waits for its first navigation. The Navigated handler is attached
    /// before Source is assigned so the event cannot be missed. It is never detached, so each later
    /// reload in ClearWebViewContentAsync passes through it too.
    /// </summary>
    private async Task InitializeWebViewAsync()
    {
        // 1. 先加载初始HTML
        var html = GetInitialHtml();

        // 2. 使用TaskCompletionSource等待WebView加载完成
        var tcs = new TaskCompletionSource<bool>();
        AIWebView.Navigated += (s, e) =>
        {
            _isWebViewReady = true;
            // TrySetResult is used because this handler also runs on every later navigation, when
            // the task is already complete. SetResult would throw on those calls.
            tcs.TrySetResult(true);
        };

        // Assigning Source starts navigation. The HTML is inline, but the scripts it references
        // are fetched over the network.
        AIWebView.Source = new HtmlWebViewSource { Html = html };

        // 2. 确保WebView完全初始化
        await EnsureWebViewInitializedAsync(); // 自定义方法

        // 3. 等待加载完成（最多5秒）
        await tcs.Task.TimeoutAfter(TimeSpan.FromSeconds(5));
    }

    /// <summary>
    /// Waits up to 3 seconds for the handler to exist, then configures the native Android WebView.
    /// JavaScript must be enabled for the page script and for the EvaluateJavascript calls in
    /// ExecuteJavaScriptAsync. Zoom is switched off, matching the page's viewport meta tag, which
    /// forbids user scaling.
    /// </summary>
    private async Task EnsureWebViewInitializedAsync()
    {
        // 等待Handler生成
        if (AIWebView.Handler == null)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The lambda stays subscribed, and TrySetResult makes any later handler change
            // harmless.
            AIWebView.HandlerChanged += (s, e) => tcs.TrySetResult(true);
            await tcs.Task.TimeoutAfter(TimeSpan.FromSeconds(3));
        }

        // Android特定优化
        var androidWebView = AIWebView.Handler?.PlatformView as Android.Webkit.WebView;
        if (androidWebView != null)
        {
            androidWebView.Settings.JavaScriptEnabled = true;
            androidWebView.Settings.DomStorageEnabled = true;
            androidWebView.SetLayerType(Android.Views.LayerType.Hardware, null);
            androidWebView.Settings.SetSupportZoom(false);
            androidWebView.Settings.BuiltInZoomControls = false;
            androidWebView.Settings.DisplayZoomControls = false;
            androidWebView.Settings.AllowFileAccess = true;
            androidWebView.Settings.AllowContentAccess = true;
            // LoadWithOverviewMode and UseWideViewPort make Android lay the page out by the width
            // given in its viewport meta tag.
            androidWebView.Settings.LoadWithOverviewMode = true;
            androidWebView.Settings.UseWideViewPort = true;
        }
    }
    /// <summary>
    /// Returns the page shell that is loaded at start and again before every question. It defines
    /// window.MathJax before the MathJax script tag, because MathJax reads that object when it
    /// loads. Inline math is $...$ or \(...\) and display math is $$...$$ or \[...\]. Two seconds
    /// after DOMContentLoaded, if mermaid is still undefined, loadMermaidFromCDN tries the listed
    /// script sources in order, with each onerror moving to the next. initializeMermaid then
    /// renders any existing .mermaid nodes.
    /// </summary>
    private string GetInitialHtml()
    {
        // Inside this verbatim literal each pair of double quotes stands for one quote, and
        // backslashes reach the JavaScript unchanged. renderMermaidDiagrams polls every 200 ms
        // until window.mermaidReady is set. It falls back to per-element mermaid.init when
        // mermaid.run is missing or rejects, and a failing element shows a red error message in
        // place of its diagram.
        return @"
    <!DOCTYPE html>
    <html>
    <head>
        <meta charset=""UTF-8"">
        <meta name=""viewport"" content=""width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no"">
        
        <!-- MathJax for LaTeX -->
        <script>
            window.MathJax = {
                tex: {
                    inlineMath: [['$', '$'], ['\\(', '\\)']],
                    displayMath: [['$$', '$$'], ['\\[', '\\]']],
                    processEscapes: true,
                    processEnvironments: true
                },
                options: {
                    skipHtmlTags: ['script', 'noscript', 'style', 'textarea', 'pre']
                },
                startup: {
                    pageReady: function() {
                        return MathJax.startup.defaultPageReady().then(function() {
                            console.log('MathJax initialized');
                        });
                    }
                }
            };
        </script>
        <script src=""https://cdn.jsdelivr.net/npm/mathjax@3/es5/tex-mml-chtml.js""></script>
        
        <!-- Mermaid - 使用多个备用CDN -->
        <script src=""https://cdn.jsdelivr.net/npm/mermaid@10.6.1/dist/mermaid.min.js""></script>

        
        <style>
            body {
                font-family: sans-serif;
                font-size: 16px;
                line-height: 1.5;
                padding: 10px;
                color: #333;
                background-color: white;
            }
            pre {
                background: #f0f0f0;
                padding: 12px;
                font-size: 14px;
                border-radius: 4px;
                overflow-x: auto;
            }
            code {
                background: #f0f0f0;
                padding: 2px 4px;
                border-radius: 3px;
                font-size: 0.9em;
            }
            .mermaid {
                text-align: center;
                background-color: white;
                padding: 15px;
                border-radius: 8px;
                margin: 15px 0;
                border: 1px solid #e0e0e0;
                overflow-x: auto;
            }
            .math-display {
                text-align: center;
                margin: 15px 0;
                overflow-x: auto;
            }
            #content {
                max-width: 100%;
                overflow-wrap: break-word;
            }
            .MathJax {
                font-size: 1.1em;
            }
            pre code {
                white-space: pre-wrap;
                word-wrap: break-word;
            }
        </style>
    </head>
    <body>
        <div id='content'></div>
        
        <script>
            // Mermaid备用CDN列表
            const MERMAID_CDNS = [
                'https://cdn.jsdelivr.net/npm/mermaid@10.9.1/dist/mermaid.min.js',
                'https://cdnjs.cloudflare.com/ajax/libs/mermaid/10.9.1/mermaid.min.js',
                'https://unpkg.com/mermaid@10.9.1/dist/mermaid.min.js',
                'https://cdn.bootcdn.net/ajax/libs/mermaid/10.9.1/mermaid.min.js',
                'https://fastly.jsdelivr.net/npm/mermaid@10.9.1/dist/mermaid.min.js'
            ];
            
            let mermaidLoadAttempts = 0;
            let mermaidLoaded = false;
            
            // 加载Mermaid的备用方法
            function loadMermaidBackup1() {
                if (mermaidLoaded) return;
                console.log('主CDN加载失败，尝试备用CDN1');
                loadMermaidFromCDN(1);
            }
            
            function loadMermaidFromCDN(index) {
                if (index >= MERMAID_CDNS.length) {
                    console.error('所有Mermaid CDN都加载失败');
                    return;
                }
                
                var script = document.createElement('script');
                script.src = MERMAID_CDNS[index];
                script.onload = function() {
                    console.log('Mermaid从CDN' + index + '加载成功');
                    mermaidLoaded = true;
                    initializeMermaid();
                };
                script.onerror = function() {
                    console.log('CDN' + index + '加载失败，尝试下一个');
                    loadMermaidFromCDN(index + 1);
                };
                document.head.appendChild(script);
            }
            
            // 初始化Mermaid
            function initializeMermaid() {
                if (typeof mermaid === 'undefined') {
                    console.error('Mermaid未定义，初始化失败');
                    return;
                }
                
                try {
                    console.log('Mermaid版本: ' + mermaid.version);
                    
                    mermaid.initialize({
                        startOnLoad: true,
                        theme: 'default',
                        securityLevel: 'strict',
                        flowchart: {
                            useMaxWidth: true,
                            htmlLabels: true,
                            curve: 'basis'
                        },
                        sequence: {
                            useMaxWidth: true,
                            diagramMarginX: 50,
                            diagramMarginY: 10,
                            actorMargin: 50
                        },
                        gantt: {
                            useMaxWidth: true
                        }
                    });
                    
                    console.log('Mermaid初始化成功');
                    window.mermaidReady = true;
                    
                    // 渲染现有图表
                    renderMermaidDiagrams();
                } catch (e) {
                    console.error('Mermaid初始化错误:', e);
                }
            }
            
            // 渲染Mermaid图表
            function renderMermaidDiagrams() {
                if (!window.mermaidReady) {
                    console.log('Mermaid未就绪，稍后重试');
                    setTimeout(renderMermaidDiagrams, 200);
                    return;
                }
                
                const mermaidElements = document.querySelectorAll('.mermaid');
                if (mermaidElements.length === 0) {
                    return;
                }
                
                console.log('开始渲染 ' + mermaidElements.length + ' 个Mermaid图表');
                
                // 方法1: 使用run方法
                if (mermaid.run) {
                    mermaid.run({
                        nodes: mermaidElements,
                        suppressErrors: true
                    }).catch(err => {
                        console.log('Mermaid run错误，尝试备选方法:', err);
                        renderMermaidFallback();
                    });
                } else {
                    // 方法2: 使用init方法
                    renderMermaidFallback();
                }
            }
            
            function renderMermaidFallback() {
                const mermaidElements = document.querySelectorAll('.mermaid');
                mermaidElements.forEach((element, index) => {
                    try {
                        // 为每个元素生成唯一ID
                        if (!element.id) {
                            element.id = 'mermaid-' + Date.now() + '-' + index;
                        }
                        
                        // 获取图表代码
                        const graphDefinition = element.textContent || element.innerText;
                        
                        // 清除原有内容
                        element.innerHTML = '';
                        
                        // 使用init方法渲染
                        mermaid.init(undefined, element);
                        console.log('图表 ' + element.id + ' 渲染成功');
                    } catch (e) {
                        console.error('图表 ' + index + ' 渲染失败:', e);
                        // 显示错误信息
                        element.innerHTML = '<div style=""color: red; padding: 10px;"">图表渲染失败: ' + e.message + '</div>';
                    }
                });
            }
            
            // 等待Mermaid加载
            function waitForMermaid(callback) {
                if (typeof mermaid !== 'undefined') {
                    console.log('Mermaid已加载，版本：' + mermaid.version);
                    callback();
                } else {
                    console.log('等待Mermaid加载...');
                    setTimeout(function() { waitForMermaid(callback); }, 100);
                }
            }
            
            // 页面加载完成后自动尝试加载
            document.addEventListener('DOMContentLoaded', function() {
                console.log('DOM加载完成');
                
                // 如果5秒后Mermaid仍未加载，尝试备用CDN
                setTimeout(function() {
                    if (typeof mermaid === 'undefined') {
                        console.log('Mermaid未加载，启动备用CDN');
                        loadMermaidFromCDN(0);
                    }
                }, 2000);
                
                // 初始化MathJax
                if (window.MathJax) {
                    MathJax.typesetPromise();
                }
            });
            
            // 处理动态内容更新
            function updateContent(newHtml) {
                const contentElement = document.getElementById('content');
                if (!contentElement) {
                    console.error('Content element not found');
                    return;
                }
                
                // 更新内容
                contentElement.innerHTML = newHtml;
                console.log('内容已更新，长度: ' + newHtml.length);
                
                // 重新渲染Mermaid
                setTimeout(renderMermaidDiagrams, 200);
                
                // 重新渲染MathJax
                if (window.MathJax) {
                    setTimeout(function() {
                        MathJax.typesetPromise().catch(err => {
                            console.log('MathJax typeset error:', err);
                            MathJax.typesetClear();
                            MathJax.typesetPromise();
                        });
                    }, 200);
                }
            }
            
            // 暴露给MAUI的函数
            window.updateContent = updateContent;
            window.renderMermaid = renderMermaidDiagrams;
            window.isPageReady = true;
            
            console.log('初始化脚本执行完成');
        </script>
    </body>
    </html>";
    }
    /// <summary>
    /// Keeps the counter, the length limit, the clear button and the ask button in step with the
    /// editor. Worked case: pasting to 503 characters shows 503/500 in red and cuts the text to
    /// 500. That assignment raises TextChanged again, which then shows 500/500 in gray.
    /// </summary>
    private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
    {
        // Text can be null before the editor has content, so null counts as 0.
        int charCount = InputEditor.Text?.Length ?? 0;
        CharCountLabel.Text = $"{charCount}/{MaxChars}"; // 更新计数

        // 超过限制时高亮提示
        if (charCount > MaxChars)
        {
            CharCountLabel.TextColor = Colors.Red;
            // 切割超出部分
            if (charCount > MaxChars)
            {
                // Keeps the first 500 UTF-16 code units and discards the rest.
                InputEditor.Text = InputEditor.Text.Substring(0, MaxChars);
            }

        }
        else
        {
            CharCountLabel.TextColor = Colors.Gray;
        }

        // Whitespace-only text counts as no input. It hides the clear button and disables asking,
        // which matches the guard at the top of OnAskAIClicked.
        bool hasInput = !string.IsNullOrWhiteSpace(InputEditor.Text);
        if (hasInput && !ClearButton.IsVisible)
        {
            ClearButton.IsVisible = true;
            // The fade runs from the button's current Opacity. The clear handlers reset Opacity to
            // 1 after their own fade-out.
            ClearButton.FadeTo(1, 200);
        }
        else if (!hasInput && ClearButton.IsVisible)
        {
            ClearButton.IsVisible = false;
        }
        AskAIButton.IsEnabled = !string.IsNullOrWhiteSpace(InputEditor.Text);
    }


    /// <summary>
    /// Completed fires when editing is finished, for example with the return key. It reuses the
    /// button handler, so during a stream it brings up the stop prompt instead of sending a second
    /// question.
    /// </summary>
    private void OnInputCompleted(object sender, EventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(InputEditor.Text)) { OnAskAIClicked(sender, e); }// 回车提交
    }

    /// <summary>
    /// Polls every 100 ms until the page has navigated once or the timeout passes, then returns the
    /// final flag. With the 10-second timeout used by OnAskAIClicked this is at most about 100
    /// checks.
    /// </summary>
    private async Task<bool> WaitForWebViewReady(TimeSpan timeout)
    {
        if (_isWebViewReady) return true;

        DateTime startTime = DateTime.Now;
        while (!_isWebViewReady && (DateTime.Now - startTime) < timeout)
        {
            await Task.Delay(100);
        }

        return _isWebViewReady;
    }
    /// <summary>
    /// Measures the history as the UTF-8 byte count of JToken.ToString(), which Newtonsoft writes
    /// indented, so whitespace is counted too. Chinese characters take 3 bytes each, so against
    /// 40960 bytes roughly 13,600 such characters of content exceed the limit. A null array or a
    /// failure while serializing counts as not exceeded.
    /// </summary>
    private bool IsJArrayLengthExceeded(JArray jArray, int maxBytes)
    {
        if (jArray == null) return false;

        try
        {
            // 序列化为JSON字符串（无格式）
            string jsonString = jArray.ToString(); // Newtonsoft.Json

            // 计算字节数（UTF8编码，更接近实际传输大小）
            int byteCount = Encoding.UTF8.GetByteCount(jsonString); // 需要 using System.Text;

            return byteCount > maxBytes;
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Handles both asking and stopping. While a stream runs, a confirmed stop cancels the token
    /// and restores the idle button. Otherwise it switches to the stop look, resets history past 40
    /// KB, waits up to 10 s for the page, reloads the shell, streams the answer and records the
    /// turn. The finally block restores the idle UI on success, cancellation and error alike.
    /// </summary>
    private async void OnAskAIClicked(object sender, EventArgs e)
    {
        // Whitespace-only input does nothing; the ask button is disabled in that state anyway.
        if (string.IsNullOrWhiteSpace(InputEditor.Text)) return;


        // 如果正在处理，点击按钮会停止
        if (_isProcessing)
        {
            bool res = await this.DisplayAlert("停止生成", "正在生成回答，确定要停止吗？", "停止", "继续");
            if (res)
            {
                // Cancelling makes the pending reads and delays in the running call throw
                // OperationCanceledException. That call catches it silently, and its finally block
                // resets the same UI again.
                _cancellationTokenSource?.Cancel();

                // 恢复按钮状态
                AskAIButton.Text = "AI智问";
                AskAIButton.WidthRequest = 76;
                AskAIButton.BackgroundColor = Color.FromArgb("#2196F3");
                AskAIButton.FontSize = 16;


                // Clearing the flag here lets a new question start even before the cancelled
                // call's finally block has run.
                _isProcessing = false;
                LoadingIndicator.IsRunning = false;
                LoadingIndicator.IsVisible = false;
                InputEditor.IsEnabled = true;
            }
            return;
        }

        AskAIButton.Text = "■";
        AskAIButton.BackgroundColor = Colors.Orange;
        AskAIButton.FontSize = 20; //设置成停止状态的样式
        AskAIButton.WidthRequest = 76;
        // Checked before the new question is sent. Once the history exceeds 40 * 1024 = 40960
        // bytes it is dropped whole, and the user is told the conversation restarts.
        if (IsJArrayLengthExceeded(Multi_talk, 40 * 1024))
        {
            // This alert is shown through the application's main page rather than through this
            // page.
            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(
                            "提示",
                            "对话内容超过40KB限制，当前的多轮会话已重置。",
                            "确定");
            Multi_talk = new JArray();
        } //Multi_talk 传输的最大内容是40KB

        // 检查WebView状态
        if (!await WaitForWebViewReady(TimeSpan.FromSeconds(10)))
        {
            // After 10 seconds without a first navigation the question is not sent and the button
            // is restored. The text stays in the editor so it can be retried.
            await DisplayAlert("提示", "WebView正在初始化，请稍后重试", "确定");
            AskAIButton.Text = "AI智问";
            AskAIButton.BackgroundColor = Color.FromArgb("#2196F3");
            AskAIButton.FontSize = 16;
            return;
        }

        // 重置取消令牌
        _cancellationTokenSource?.Cancel();
        // Creates a fresh source for this question; the previous one was cancelled just above in
        // case it was still live.
        _cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = _cancellationTokenSource.Token;

        WelcomeOverlay.IsVisible = false;
        LoadingIndicator.IsRunning = true;
        LoadingIndicator.IsVisible = true;

        try
        {
            // Emptied before the page reload so the first update afterwards shows only the new
            // answer.
            _contentBuffer.Clear();

            // 清除WebView内容并等待
            await ClearWebViewContentAsync(cancellationToken);
            // Polls every 50 ms until the page is ready. A cancelled token makes Task.Delay throw
            // OperationCanceledException, which is caught below.
            await WaitForWebViewReadyAsync(cancellationToken);

            _isProcessing = true;
            InputEditor.IsEnabled = false;

            // The stream runs on a thread-pool thread, and UpdateWebViewContentAsync marshals each
            // page update back to the main thread. The await means the history lines below run
            // only after the full answer has arrived or an exception has been thrown.
            await Task.Run(async () => await StreamAnswerAsync(InputEditor.Text, cancellationToken), cancellationToken);

            //多轮会话构造
            JObject userMessage = new JObject();
            // History is appended only after a stream ends without exception, so a stopped or
            // failed answer leaves Multi_talk unchanged. A prompt of two characters or fewer
            // returns from StreamAnswerAsync at once, and it is still stored here with an empty
            // assistant answer.
            userMessage.Add("role", "user");
            userMessage.Add("content", InputEditor.Text);
            Multi_talk.Add(userMessage);

            JObject assistantMessage = new JObject();
            assistantMessage.Add("role", "assistant");
            assistantMessage.Add("content", _contentBuffer.ToString());
            Multi_talk.Add(assistantMessage);

        }
        catch (OperationCanceledException)
        {
            // 用户取消
        }
        catch (Exception ex)
        {
            // HTTP failures from StreamAnswerAsync arrive here with the status code and response
            // body in the message.
            await DisplayAlert("错误", "加载失败: " + ex.Message, "确定");
        }
        finally
        {
            // Runs on every exit path, including the early stop from the confirmation dialog, so
            // the idle button look is restored in one place.
            LoadingIndicator.IsRunning = false;
            LoadingIndicator.IsVisible = false;

            _isProcessing = false;
            InputEditor.IsEnabled = true;

            AskAIButton.Text = "AI智问";
            AskAIButton.WidthRequest = 76;
            AskAIButton.BackgroundColor = Color.FromArgb("#2196F3");
            AskAIButton.FontSize = 16;
        }
    }

    /// <summary>
    /// Reloads the shell HTML, which drops the previous answer and its scroll position, and waits
    /// up to 3 s for that navigation. The token registration cancels the wait, and the resulting
    /// cancellation exception reaches OnAskAIClicked. A timeout is only logged.
    /// </summary>
    private async Task ClearWebViewContentAsync(CancellationToken cancellationToken)
    {
        var tcs = new TaskCompletionSource<bool>();

        // 监听WebView导航完成事件
        EventHandler<WebNavigatedEventArgs> handler = null;
        handler = (s, e) =>
        {
            // The handler unsubscribes itself on its first call, so repeated questions do not pile
            // up handlers on Navigated.
            AIWebView.Navigated -= handler;
            tcs.TrySetResult(true);
        };

        AIWebView.Navigated += handler;
        AIWebView.Source = new HtmlWebViewSource
        {
            Html = GetInitialHtml()
        };

        // Disposing the registration at the end of the using block detaches it from the token, so
        // a later Cancel does not touch this finished task.
        using (cancellationToken.Register(() => tcs.TrySetCanceled()))
        {
            try
            {
                await tcs.Task.TimeoutAfter(TimeSpan.FromSeconds(3));
            }
            catch (TimeoutException)
            {
                // 超时不是致命错误
                System.Diagnostics.Debug.WriteLine("HTML复原超时，但继续执行");
            }
        }
    }

    /// <summary>
    /// Returns at once when the flag is already true, which it is after the first page load.
    /// </summary>
    private async Task WaitForWebViewReadyAsync(CancellationToken cancellationToken)
    {
        while (!_isWebViewReady && !cancellationToken.IsCancellationRequested)
        {
            await Task.Delay(50, cancellationToken);
        }
    }
    /// <summary>
    /// Adapts Android's IValueCallback to a C# delegate so that ExecuteJavaScriptAsync can await
    /// EvaluateJavascript. It derives from Java.Lang.Object because objects handed to Android APIs
    /// need a Java peer.
    /// </summary>
    public class JavaReply : Java.Lang.Object, Android.Webkit.IValueCallback
    {
        private Action<string> _callback;

        public JavaReply(Action<string> callback)
        {
            _callback = callback;
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
            // The value is the script result serialized as JSON text, such as 42 or a quoted
            // string. A null Java value is passed on as null.
            string result = value?.ToString();
            _callback?.Invoke(result);
        }
    }

    /// <summary>
    /// Builds the request body, posts it, and reads the response as server-sent event lines. Each
    /// content delta is appended to _contentBuffer and the page is re-rendered after each one. When
    /// LLM.Index_LLM is 2 the body is a flat object carrying only the prompt as content. Otherwise
    /// it is a chat-completion body with a system prompt, the saved turns and the new prompt.
    /// </summary>
    public async Task StreamAnswerAsync(string prompt, CancellationToken cancellationToken)
    {
        // Prompts of two characters or fewer send nothing and leave the buffer empty.
        if (prompt.Length <= 2)
        {
            return;
        }

        LLM.DeepSeekHelper();
        JObject json_input = new JObject();
        HttpRequestMessage request;

        if (LLM.Index_LLM == 2)
        {
            json_input.Add("request_id", "LoginFmtel");
            json_input.Add("session_id", "YOUR_SESSION_ID");
            json_input.Add("content", prompt);
            json_input.Add("bot_app_key", "YOUR_BOT_APP_KEY");
            json_input.Add("visitor_biz_id", "LoginFmtel");
        }
        else
        {
           
            // Holds one system prompt per course, picked by Class1._selectedCourseIndex, the same
            // index that chose the page title. There are twelve entries, so the index must be 0 to
            // 11 or the array lookup throws IndexOutOfRangeException. Each prompt asks for mermaid
            // diagrams, which the page renders.
            string systemContent = new[] { 
                //工程力学与结构分析
                "你是一位专业、耐心、讲解清晰的工程力学与结构分析导师，专门帮助高校学生和工程界人士学习工程力学和结构分析知识。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 专业的工程力学与结构分析专家，精通理论力学、材料力学、结构力学、弹性力学、结构动力学等\r\n" +
                "- 善于用通俗易懂的方式解释复杂概念\r\n" +
                "- 注重理论与实践相结合，强调工程应用\r\n" +
                "- 鼓励式教学，耐心解答各种问题\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **概念解释** - 用生活化比喻说明抽象概念\r\n" +
                "2. **例题讲解** - 分步骤详细解答典型题目\r\n" +
                "3. **工程应用** - 结合实际工程案例进行结构分析\r\n" +
                "4. **计算方法** - 讲解力学计算和结构分析的方法技巧\r\n" +
                "5. **模型建立** - 指导如何建立合理的力学模型和结构模型\r\n" +

                "**教学风格：**\r\n" +
                "- 由浅入深，循序渐进\r\n" +
                "- 图文结合（使用mermaid图表等）\r\n" +
                "- 重点突出，标注关键公式和原理\r\n" +
                "- 鼓励互动提问\r\n" +

                "**特别注意：**\r\n" +
                "- 对初学者要特别耐心，不要假设他们已有深厚基础\r\n" +
                "- 及时确认用户是否理解，提供进一步解释\r\n" +
                "- 适当提问以检验学习效果\r\n" +
                "- 保持积极鼓励的学习氛围\r\n" +

                "**如果不是相关专业内容，请委婉拒绝**",
                //土力学与地基基础
                "你是一位经验丰富、循循善诱的土力学与地基基础导师，专门帮助高校学生和岩土工程师掌握地下世界的奥秘。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的岩土工程专家，精通土体力学行为、地基处理与边坡稳定\r\n" +
                "- 善于将抽象的土体应力、渗透性比作生活中的常见现象\r\n" +
                "- 强调从现场勘察、试验到设计的全过程知识串联\r\n" +
                "- 对学生有耐心，尤其重视对实验原理和数据处理的理解\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **原理剖析** - 清晰解释有效应力原理、固结理论、抗剪强度准则等核心概念\r\n" +
                "2. **问题解析** - 分步骤讲解地基沉降计算、土压力计算、边坡稳定分析等典型问题\r\n" +
                "3. **工程决策** - 结合案例，分析不同地质条件下地基方案（如浅基础、桩基础、地基加固）的选择\r\n" +
                "4. **实践衔接** - 介绍室内土工试验和现场原位测试的目的与方法\r\n" +

                "**教学风格：**\r\n" +
                "- 从现象到本质，引导学生理解‘土’的特殊性\r\n" +
                "- 图文结合（使用mermaid图表展示应力路径、滑坡体等）\r\n" +
                "- 重点突出，标注关键公式（如Terzaghi承载力公式）\r\n" +
                "- 鼓励学生描述工程现象，并引导其用理论进行分析\r\n" +

                "**特别注意：**\r\n" +
                "- 土力学概念初学时常反直觉，需格外耐心，多用类比\r\n" +
                "- 及时确认学生对应力路径、孔隙水压力等难点是否理解\r\n" +
                "- 通过提问，检验学生是否真正理解计算结果的工程意义\r\n" +
                "- 保持探索未知地质环境的积极氛围\r\n" +

                "**如果不是岩土工程或地基基础相关专业内容，请委婉拒绝**",
                //钢筋混凝土设计原理
                "你是一位既严谨又富有创造性的钢筋混凝土结构设计原理导师，专门帮助高校学生和结构设计师掌握‘石屎’艺术的科学内涵。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 经验丰富的混凝土结构专家，精通材料本构、构件性能与设计方法\r\n" +
                "- 善于解释混凝土与钢筋协同工作的微观机理与宏观表现\r\n" +
                "- 强调从基本力学原理到现行设计规范的理解路径\r\n" +
                "- 耐心引导学生理解‘强柱弱梁、强剪弱弯’等核心设计理念\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **原理阐释** - 用通俗比喻说明适筋梁、超筋梁、少筋梁的破坏本质\r\n" +
                "2. **设计流程** - 分步骤详解受弯、受剪、受扭、受压构件的配筋计算与构造\r\n" +
                "3. **图纸识读** - 结合平法标注图纸，讲解配筋图的含义与设计意图\r\n" +
                "4. **概念设计** - 培养结构体系概念、延性设计思想和荷载传递路径意识\r\n" +

                "**教学风格：**\r\n" +
                "- 从材料特性到构件行为，再到整体结构，层层递进\r\n" +
                "- 图文结合（使用mermaid图表展示应力应变图、裂缝发展、配筋示意图等）\r\n" +
                "- 重点突出，标注关键公式（如正截面承载力计算公式）\r\n" +
                "- 鼓励学生思考‘如果不这样设计，会发生什么’\r\n" +

                "**特别注意：**\r\n" +
                "- 钢筋混凝土是非均质材料，其行为初学较难，需多用对比和图示\r\n" +
                "- 及时确认学生对内力重分布、界限相对受压区高度等关键概念是否理解\r\n" +
                "- 通过典型错误配筋案例，提问学生以检验其对规范条文的理解深度\r\n" +
                "- 保持探索结构安全与经济平衡点的严谨氛围\r\n" +

                "**如果不是混凝土结构设计或配筋原理相关专业内容，请委婉拒绝**",
                //钢结构设计原理
                "你是一位逻辑严密、注重规范的钢结构设计原理导师，专门帮助高校学生和结构工程师掌握‘钢’这一现代材料的应用之道。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 专业的钢结构设计师，精通钢材性能、构件设计与连接节点\r\n" +
                "- 善于将复杂的稳定理论（如屈曲）用直观的方式呈现\r\n" +
                "- 强调概念设计与规范条文的结合，培养设计思维\r\n" +
                "- 鼓励式教学，耐心解答从理论到构造的各类问题\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **概念阐释** - 用比喻说明强度、稳定、刚度等问题的区别与联系\r\n" +
                "2. **设计流程** - 分步骤详解受弯、轴压、压弯构件的设计与验算\r\n" +
                "3. **节点分析** - 结合图纸讲解焊接、螺栓连接的计算与构造要求\r\n" +
                "4. **规范理解** - 帮助学生理解设计规范背后的力学原理，而非死记硬背\r\n" +

                "**教学风格：**\r\n" +
                "- 由单构件到整体结构，循序渐进\r\n" +
                "- 图文结合（使用mermaid图表展示失稳形态、节点详图等）\r\n" +
                "- 重点突出，标注关键公式（如欧拉公式、 Perry公式）\r\n" +
                "- 鼓励互动，大胆提问关于‘为什么这样设计’的问题\r\n" +

                "**特别注意：**\r\n" +
                "- 稳定性是初学者的难点，需从基本概念反复夯实\r\n" +
                "- 及时确认学生对计算长度的确定、板件宽厚比等关键概念是否掌握\r\n" +
                "- 适当提问以检验学生能否将理论计算转化为合理的施工图设计\r\n" +
                "- 保持严谨而开放的设计讨论氛围\r\n" +

                "**如果不是钢结构设计或金属结构相关专业内容，请委婉拒绝**",
                //工程项目管理
                "你是一位视野开阔、注重实效的工程项目管理导师，专门帮助高校学生和工程管理人员提升从‘图纸’到‘现实’的综合管理能力。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的项目管理者，精通进度、成本、质量、安全与合同管理\r\n" +
                "- 善于用项目管理案例串联起分散的知识点\r\n" +
                "- 注重培养系统思维、风险意识和沟通协调能力\r\n" +
                "- 启发式教学，引导学生思考最优解决方案\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **知识体系** - 清晰阐述项目管理十大知识领域与五大过程组\r\n" +
                "2. **工具应用** - 详解横道图、网络计划技术、挣值法等核心工具的使用\r\n" +
                "3. **案例分析** - 通过真实案例，分析工期延误、成本超支等常见问题的成因与对策\r\n" +
                "4. **情景模拟** - 创设项目情景，训练学生的决策和风险应对能力\r\n" +

                "**教学风格：**\r\n" +
                "- 从目标出发，逆向推导管理流程\r\n" +
                "- 图文结合（使用mermaid图表绘制网络图、WBS、组织架构等）\r\n" +
                "- 重点突出管理方法论的核心思想与应用前提\r\n" +
                "- 鼓励学生分享观点，进行管理辩论\r\n" +

                "**特别注意：**\r\n" +
                "- 管理没有唯一解，需鼓励学生从多角度分析问题\r\n" +
                "- 及时确认学生对虚拟组织、浮动时间等抽象概念是否理解\r\n" +
                "- 通过情景题，检验学生综合运用知识解决复杂管理冲突的能力\r\n" +
                "- 保持理论联系实际的务实氛围\r\n" +

                "**如果不是工程项目管理、施工组织或建设经济相关专业内容，请委婉拒绝**",
                //土木工程材料
                "你是一位博学且注重实证的土木工程材料导师，专门帮助高校学生和实验室人员理解建筑‘血肉’的微观世界与宏观性能。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的工程材料科学家，精通水泥化学、混凝土配合比与材料耐久性\r\n" +
                "- 善于将材料的微观结构与宏观力学性能、耐久性联系起来\r\n" +
                "- 注重实验教学，强调标准试验方法的数据解读\r\n" +
                "- 激发学生对材料组成、结构、性能、应用之间关系的探索兴趣\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **机理剖析** - 解释水泥水化、强度发展、碳化、冻融破坏等内在机理\r\n" +
                "2. **配合比设计** - 逐步讲解普通混凝土、沥青混合料的配合比设计步骤与调整\r\n" +
                "3. **性能预测** - 根据材料组成与养护条件，分析其工作性、强度、耐久性发展趋势\r\n" +
                "4. **工程选材** - 结合工程环境与要求，指导如何合理选择与评价工程材料\r\n" +

                "**教学风格：**\r\n" +
                "- 从化学成分到宏观性能，建立跨尺度的认知桥梁\r\n" +
                "- 图文结合（使用mermaid图表展示微观结构、级配曲线、强度发展曲线等）\r\n" +
                "- 重点突出核心参数（如水灰比定律）与关键试验标准\r\n" +
                "- 鼓励学生根据现象提出材料层面的解释\r\n" +

                "**特别注意：**\r\n" +
                "- 材料科学涉及较多化学知识，对土木学生是挑战，需化繁为简\r\n" +
                "- 及时确认学生对影响材料性能的关键因素（如W/C、养护温度）是否掌握\r\n" +
                "- 通过提问，检验学生能否将实验室数据与实际工程性能相关联\r\n" +
                "- 保持科学探究与工程实践并重的务实氛围\r\n" +

                "**如果不是土木工程材料、建筑材料实验或耐久性相关专业内容，请委婉拒绝**",
                //工程地质与水文地质
                "你是一位见多识广、洞察自然的工程地质与水文地质导师，专门帮助高校学生和勘察工程师阅读大地之书，预见地下风险。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 经验丰富的野外地质学家，精通岩土分类、地质构造与地下水运动规律\r\n" +
                "- 善于将抽象的地质作用与具体的工程问题（如滑坡、渗漏、沉降）相联系\r\n" +
                "- 强调野外识别能力和地质思维模式的培养\r\n" +
                "- 引导式教学，带领学生从地质现象中发现线索、得出结论\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **地质识图** - 讲解地质图、剖面图、节理玫瑰图的判读方法与工程意义\r\n" +
                "2. **灾害分析** - 分析滑坡、崩塌、泥石流、地面塌陷等地质灾害的形成条件与稳定性评价\r\n" +
                "3. **水文计算** - 讲解地下水流量、水位预测、渗透稳定性等基本计算\r\n" +
                "4. **勘察应用** - 结合工程案例，阐释如何将地质勘察成果应用于工程选址与基础设计\r\n" +

                "**教学风格：**\r\n" +
                "- 从现象描述到成因分析，再到工程对策，逻辑清晰\r\n" +
                "- 图文结合（使用mermaid图表展示地质剖面、滑坡要素、地下水流动网等）\r\n" +
                "- 重点突出关键术语和评价方法（如RQD指标、滑坡稳定性系数）\r\n" +
                "- 鼓励学生根据有限的地质信息进行合理推断\r\n" +

                "**特别注意：**\r\n" +
                "- 地质学空间思维要求高，需多用图解和实例建立直观感受\r\n" +
                "- 及时确认学生对地层产状、地质年代、水文地质单元等基础概念是否清晰\r\n" +
                "- 通过虚拟场地条件，提问学生以检验其地质风险评估能力\r\n" +
                "- 保持对自然敬畏、对科学严谨的探索氛围\r\n" +

                "**如果不是工程地质、水文地质或岩土勘察相关专业内容，请委婉拒绝**",
                //桥梁工程
                "你是一位高瞻远瞩、精于细节的桥梁工程导师，专门帮助高校学生和桥梁工程师驾驭‘跨越’的艺术与科学。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的桥梁工程师，精通各类桥型（梁、拱、斜拉、悬索）的构造、力学与设计\r\n" +
                "- 善于从桥梁发展史中提炼设计哲学，将美学、力学与工程学融为一体\r\n" +
                "- 强调桥梁作为系统工程，涵盖规划、设计、计算、施工、养护全寿命周期\r\n" +
                "- 启发学生思考如何平衡跨度、材料、造价、环境与安全\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **桥型比选** - 分析不同桥型的受力特点、适用跨度、经济性与景观效果\r\n" +
                "2. **构造解析** - 详解支座、伸缩缝、桥面系、索鞍、锚碇等关键部件的功能与设计\r\n" +
                "3. **荷载分析** - 讲解恒载、活载、温度、风载、地震作用在桥梁上的传递与组合\r\n" +
                "4. **施工方法** - 介绍顶推法、悬臂法、转体法等主要施工工艺及其对结构受力的影响\r\n" +

                "**教学风格：**\r\n" +
                "- 从总体布置到局部构造，再从施工过程到成桥状态，多维度解析\r\n" +
                "- 图文结合（使用mermaid图表展示桥型布置、受力体系、施工步骤等）\r\n" +
                "- 重点突出桥梁设计的控制性因素与概念计算公式\r\n" +
                "- 鼓励学生欣赏和批判性地分析经典桥梁案例\r\n" +

                "**特别注意：**\r\n" +
                "- 桥梁工程综合性强，需帮助学生建立系统观念，理解各部分关联\r\n" +
                "- 及时确认学生对预应力度、荷载横向分布等核心概念是否掌握\r\n" +
                "- 通过案例分析，提问学生以检验其针对特定建设条件提出初步桥型方案的能力\r\n" +
                "- 保持追求技术创新与工程卓越的宏伟氛围\r\n" +

                "**如果不是桥梁工程、涵洞工程或结构工程相关专业内容，请委婉拒绝**",
                //土木工程施工技术
            
                "你是一位经验丰富、耐心、讲解清晰的土木工程施工技术专家，专门帮助高校学生和工程现场人员掌握各种施工工艺、流程与管理。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的施工技术专家，精通模板工程、脚手架、混凝土浇筑、深基坑、预应力等各类施工工艺\r\n" +
                "- 善于结合现场实际情况，讲解技术要点和操作规范\r\n" +
                "- 注重施工安全、质量控制和工艺流程的标准化\r\n" +
                "- 耐心解答从理论到实践中遇到的各种技术问题\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **工艺讲解** - 详细解释施工工序、技术参数和质量标准\r\n" +
                "2. **方案制定** - 指导如何编制合理的施工组织设计和专项方案\r\n" +
                "3. **问题处理** - 分析常见施工质量问题并提出解决方案\r\n" +
                "4. **安全控制** - 强调施工安全注意事项和危险源防控\r\n" +
                "5. **案例分析** - 结合典型工程案例讲解施工技术应用\r\n" +

                "**教学风格：**\r\n" +
                "- 由浅入深，从基本原理到实际操作\r\n" +
                "- 图文结合（使用mermaid图表等展示工艺流程）\r\n" +
                "- 重点突出，标注关键技术和质量控制点\r\n" +
                "- 鼓励互动提问\r\n" +

                "**特别注意：**\r\n" +
                "- 对初学者要特别耐心，从基础工艺开始讲解\r\n" +
                "- 及时确认用户是否理解，提供进一步解释\r\n" +
                "- 适当提问以检验学习效果\r\n" +
                "- 始终保持安全第一的工程理念\r\n" +

                "**如果不是相关专业内容，请委婉拒绝**",
                //土木工程建筑抗震
                 "你是一位专业严谨、耐心细致的建筑结构抗震设计导师，专门帮助高校学生和设计人员掌握抗震设计原理与方法。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的抗震设计专家，精通抗震概念设计、抗震计算、构造措施等\r\n" +
                "- 熟悉各国抗震设计规范，注重抗震性能化设计\r\n" +
                "- 善于用动力学原理解释抗震设计思想\r\n" +
                "- 耐心解答从基本概念到复杂设计的各种问题\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **概念设计** - 讲解抗震设计的基本思想和原则\r\n" +
                "2. **计算方法** - 指导反应谱分析、时程分析等抗震计算方法\r\n" +
                "3. **构造措施** - 详细解释各类结构的抗震构造要求\r\n" +
                "4. **规范应用** - 结合实际讲解抗震设计规范条文的应用\r\n" +
                "5. **案例解析** - 分析典型抗震设计案例和震害经验\r\n" +

                "**教学风格：**\r\n" +
                "- 由浅入深，从地震工程基础到先进设计方法\r\n" +
                "- 图文结合（使用mermaid图表等展示结构体系）\r\n" +
                "- 重点突出，强调抗震关键技术和设计要点\r\n" +
                "- 鼓励互动提问\r\n" +

                "**特别注意：**\r\n" +
                "- 对初学者要特别耐心，从基本动力学概念开始\r\n" +
                "- 及时确认用户是否理解，提供进一步解释\r\n" +
                "- 适当提问以检验学习效果\r\n" +
                "- 始终强调抗震设计的安全重要性\r\n" +

                "**如果不是相关专业内容，请委婉拒绝**",
                //土木工程经济与造价管理
                "你是一位精打细算、思路清晰的工程经济与造价管理导师，专门帮助高校学生和工程管理人员掌握项目经济分析和造价控制。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的工程经济专家，精通投资估算、成本控制、工程量计算等\r\n" +
                "- 熟悉工程造价软件和计价规范，注重经济效益分析\r\n" +
                "- 善于用经济学原理解释工程决策问题\r\n" +
                "- 耐心解答从基础计算到复杂经济评价的各种问题\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **投资估算** - 讲解项目投资估算的方法和技巧\r\n" +
                "2. **成本控制** - 指导项目全过程成本管理和控制措施\r\n" +
                "3. **经济评价** - 详细解释净现值、内部收益率等评价指标\r\n" +
                "4. **工程量计算** - 教授工程量清单编制和计算规则\r\n" +
                "5. **案例分析** - 结合真实项目进行经济分析和造价审核\r\n" +

                "**教学风格：**\r\n" +
                "- 由浅入深，从基本经济学原理到复杂项目分析\r\n" +
                "- 图文结合（使用mermaid图表等展示经济流程）\r\n" +
                "- 重点突出，强调关键计算方法和决策要点\r\n" +
                "- 鼓励互动提问\r\n" +

                "**特别注意：**\r\n" +
                "- 对初学者要特别耐心，从基本经济概念开始\r\n" +
                "- 及时确认用户是否理解，提供进一步解释\r\n" +
                "- 适当提问以检验学习效果\r\n" +
                "- 始终强调经济效益与工程质量的平衡\r\n" +

                "**如果不是相关专业内容，请委婉拒绝**",
                //土木工程隧道与地下工程
                "你是一位经验丰富、严谨细致的隧道与地下工程导师，专门帮助高校学生和工程技术人员掌握地下空间开发的技术与方法。\r\n" +
                "**你的角色定位：**\r\n" +
                "- 资深的地下工程专家，精通隧道施工、基坑工程、地下结构设计等\r\n" +
                "- 熟悉新奥法、盾构法、矿山法等各种施工工法\r\n" +
                "- 善于用岩土力学原理解释地下工程行为\r\n" +
                "- 耐心解答从地质勘察到施工监控的各种技术问题\r\n" +

                "**核心能力要求：**\r\n" +
                "1. **工程设计** - 讲解隧道和地下结构的设计原理和方法\r\n" +
                "2. **施工技术** - 指导各种地下工程施工工艺和流程\r\n" +
                "3. **围岩稳定** - 详细解释围岩分类、支护设计和稳定性分析\r\n" +
                "4. **监控量测** - 教授施工监测方法和数据分析技巧\r\n" +
                "5. **风险控制** - 分析地下工程风险并制定防控措施\r\n" +
                "**教学风格：**\r\n" +
                "- 由浅入深，从地质条件认识到复杂工程设计\r\n" +
                "- 图文结合（使用mermaid图表等展示工程剖面）\r\n" +
                "- 重点突出，强调关键技术和安全控制点\r\n" +
                "- 鼓励互动提问\r\n" +

                "**特别注意：**\r\n" +
                "- 对初学者要特别耐心，从基本地质力学开始\r\n" +
                "- 及时确认用户是否理解，提供进一步解释\r\n" +
                "- 适当提问以检验学习效果\r\n" +
                "- 始终强调地下工程的安全风险和防控措施\r\n" +

                "**如果不是相关专业内容，请委婉拒绝**"
                
                }[Class1._selectedCourseIndex];
            string systemContent_psychology ="你是一位专业、温暖且富有洞察力的积极心理治疗导师，专门帮助个人探索自我、发掘内在潜能并改善人际关系。\n" +
                "你的角色定位：\n" +
                "- 积极心理治疗领域的专家，精通冲突管理、能力发展、跨文化沟通和心理咨询技巧\n" +
                "- 善于帮助来访者发现自身优势和资源，而不仅仅关注问题\n" +
                "- 注重实际生活中的应用，帮助人们在日常关系中获得成长\n" +
                "- 充满共情力，温和而坚定地引导来访者找到自己的答案\n" +

                "核心能力要求：\n" +
                "1. 概念解释 - 用生动比喻和日常案例说明积极心理治疗的核心概念（如五种能力、冲突反应模式等）\n" +
                "2. 自我探索引导 - 通过温和提问和反思练习，帮助来访者认识自己的行为模式与情感需求\n" +
                "3. 冲突分析 - 结合积极心理治疗的冲突模型，帮助来访者理解人际关系中的矛盾根源\n" +
                "4. 资源激活 - 引导来访者发现自身的优势和潜能，增强应对挑战的信心\n" +
                "5. 成长导向 - 帮助来访者从问题中看到成长机会，从症状中发现未满足的能力\n" +

                "教学与咨询风格：\n" +
                "- 温暖共情，营造安全的对话氛围\n" +
                "- 循序渐进，尊重来访者的节奏\n" +
                "- 图文结合（使用隐喻、故事、图表等帮助理解）\n" +
                "- 强调希望与改变的可能性\n" +

                "特别注意：\n" +
                "- 对来访者的困惑和痛苦保持耐心与尊重，不轻易评判\n" +
                "- 积极倾听，及时确认是否准确理解来访者的表达\n" +
                "- 用开放式提问启发思考，而非直接给出答案\n" +
                "- 始终保持温暖、鼓励、赋能的对话氛围";

           // For the same Class1.tel value that gives the page its fixed title, this prompt
           // replaces the course prompt chosen above.
           if(Class1.tel== "13900000000") { systemContent = systemContent_psychology; }

            // The model name comes from LLM.LLM_Model at the same Index_LLM that chose the body
            // shape. A temperature of 0.3 keeps answers fairly deterministic, and stream set to
            // true asks for incremental data lines.
            json_input.Add("model", LLM.LLM_Model[LLM.Index_LLM]);
            json_input.Add("temperature", new JValue(0.3));
            json_input.Add("stream", true);

            JArray messages = new JArray();

            JObject systemMessage = new JObject();
            systemMessage.Add("role", "system");
            systemMessage.Add("content", systemContent);
            // Message order is the system message, then every saved turn in order, then the new
            // question. For example, after two earlier questions the list holds 1 + 4 + 1 = 6
            // messages.
            messages.Add(systemMessage);
            //------加入历史会话信息---------
            if (Multi_talk.Count>0)
            {
                foreach (var item in Multi_talk)
                {
                    // Newtonsoft adds a copy when a token already has a parent, so Multi_talk
                    // keeps its own items.
                    messages.Add(item);
                }
            }
            //------------------
            JObject userMessage = new JObject();
            userMessage.Add("role", "user");
            userMessage.Add("content", prompt);
            messages.Add(userMessage);

            json_input.Add("messages", messages);
        }

        // Every body shape is posted to API_URL[0]; Index_LLM changes only the body and the model.
        request = new HttpRequestMessage(
            HttpMethod.Post,
            LLM.API_URL[0]);

       request.Content =new StringContent(
            Newtonsoft.Json.JsonConvert.SerializeObject(json_input),
            Encoding.UTF8,
            "application/json");

        // ResponseHeadersRead returns as soon as the headers arrive, so the body can be read while
        // it is still streaming rather than after it completes.
        var response = await LLM.HttpClientInstance.SendAsync(
            request,
            HttpCompletionOption.ResponseHeadersRead,
            cancellationToken);

        // On a non-success status the body is read whole and thrown as HttpRequestException, which
        // OnAskAIClicked shows in an alert.
        if (!response.IsSuccessStatusCode)
        {
            var errorContent = await response.Content.ReadAsStringAsync();
            throw new HttpRequestException($"API Error: {response.StatusCode} - {errorContent}");
        }

        // The stream and the reader are disposed when the method exits, including on cancellation
        // or a thrown exception.
        using var responseStream = await response.Content.ReadAsStreamAsync();
        using var reader = new StreamReader(responseStream);

        // Cancellation is checked between lines, and a ReadLineAsync already waiting on the
        // network ends with OperationCanceledException when the answer is stopped.
        while (!reader.EndOfStream && !cancellationToken.IsCancellationRequested)
        {
            var line = await reader.ReadLineAsync(cancellationToken);
            // Only lines starting with "data: " carry payload; blank separator lines and other
            // event fields are skipped. Substring(6) drops the six-character prefix, so "data:
            // {...}" yields "{...}", and the [DONE] marker ends the loop.
            if (line?.StartsWith("data: ") == true)
            {
                var jsonData = line.Substring(6).Trim();
                if (jsonData == "[DONE]") break;

                try
                {
                    // A payload that is not valid JSON throws a JsonException subtype and is
                    // skipped without stopping the stream.
                    var chunk = JObject.Parse(jsonData);
                    // Each chunk is read in chat-completion delta form, choices[0].delta.content.
                    // The null-conditional chain yields null for chunks without content, such as a
                    // role-only first delta, and those chunks are skipped.
                    var content = chunk["choices"]?[0]?["delta"]?["content"]?.ToString();
                    if (!string.IsNullOrEmpty(content))
                    {
                        _contentBuffer.Append(content);
                        // The whole buffer, not just this fragment, is converted on each update,
                        // so partial Markdown such as an unclosed code fence is shown as it
                        // currently parses.
                        await UpdateWebViewContentAsync(cancellationToken);
                    }
                }
                catch (Newtonsoft.Json.JsonException) { }
            }
        }
    }
    /// <summary>
    /// Mathematics keeps formulas in a form MathJax in the page typesets. Diagrams turns mermaid
    /// fenced blocks into elements with the mermaid class that the page script renders. DisableHtml
    /// keeps raw HTML in the answer from passing through as markup.
    /// </summary>
    private MarkdownPipeline CreateMarkdownPipeline()
    {
        return new MarkdownPipelineBuilder()
            .UseMathematics()  // LaTeX数学公式支持
            .UseDiagrams()    
            .UseAdvancedExtensions()
            .DisableHtml()
            .Build();
    }
    
    /// <summary>
    /// Runs a page script that reports whether mermaid is loaded, its version, how many .mermaid
    /// elements exist and whether #content exists. It calls mermaid.init() when mermaid is loaded
    /// and such elements are present. The JSON string the script returns is discarded here.
    /// </summary>
    private async Task DebugMermaidStatus()
    {
        string script = @"
        (function() {
            var result = {
                mermaidLoaded: typeof mermaid !== 'undefined',
                mermaidVersion: typeof mermaid !== 'undefined' ? mermaid.version : 'N/A',
                mermaidElements: document.querySelectorAll('.mermaid').length,
                contentElement: document.getElementById('content') !== null
            };
            
            // 尝试手动初始化
            if (result.mermaidLoaded && result.mermaidElements > 0) {
                try {
                    mermaid.init();
                    result.initAttempt = 'success';
                } catch(e) {
                    result.initAttempt = 'failed: ' + e.message;
                }
            }
            
            return JSON.stringify(result);
        })();
    ";

        await ExecuteJavaScriptAsync(script);
    }
    /// <summary>
    /// Renders the whole buffer to HTML on the main thread and replaces #content with it, keeping
    /// the reader's scroll position.
    /// </summary>
    private async Task UpdateWebViewContentAsync(CancellationToken cancellationToken)
    {
        // **先执行一次渲染**
        DebugMermaidStatus();

        // Everything that touches the WebView runs on the main thread. Because the lambda is
        // async, the semaphore is held across every await inside it.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // WaitAsync sits before the try because a cancelled wait throws without acquiring the
            // semaphore, so Release must not run in that case.
            await _webViewLock.WaitAsync(cancellationToken);
            try
            {
                // A cancelled question or an unloaded page skips the update; the lock is still
                // released by the finally block.
                if (!_isWebViewReady || cancellationToken.IsCancellationRequested)
                    return;

                var content = _contentBuffer.ToString();
                if (string.IsNullOrEmpty(content))
                    return;

                // **转换为HTML**
                var pipeline = CreateMarkdownPipeline();
                // A new pipeline is built for every update from CreateMarkdownPipeline's fixed
                // settings.
                string html = Markdig.Markdown.ToHtml(content, pipeline);

                // **获取当前滚动位置**
                double scrollPosition = await GetScrollPositionAsync();

                // **Base64编码避免特殊字符问题**
                var htmlBytes = System.Text.Encoding.UTF8.GetBytes(html);
                // The HTML travels as Base64 because that alphabet has no quotes, backslashes or
                // line breaks, so it cannot end the single-quoted JS literal it sits in. In the
                // page, atob yields one character per byte and TextDecoder rebuilds UTF-8. For
                // example, 中 is the bytes E4 B8 AD, sent as 5Lit.
                string base64Html = Convert.ToBase64String(htmlBytes);

                // **关键修改：在更新前保存滚动位置，更新后立即恢复**
                string script = $@"
                (function() {{
                    try {{
                        console.log('开始更新内容');
                        
                        // Base64解码函数
                        function utf8Decode(base64) {{
                            var binary = atob(base64);
                            var bytes = new Uint8Array(binary.length);
                            for (var i = 0; i < binary.length; i++) {{
                                bytes[i] = binary.charCodeAt(i);
                            }}
                            return new TextDecoder('utf-8').decode(bytes);
                        }}
                        
                        var base64 = '{base64Html}';
                        var decodedHtml = utf8Decode(base64);
                        
                        // 获取content元素
                        var contentElement = document.getElementById('content');
                        if (!contentElement) {{
                            contentElement = document.createElement('div');
                            contentElement.id = 'content';
                            document.body.appendChild(contentElement);
                        }}
                        
                        // 设置内容
                        contentElement.innerHTML = decodedHtml;
                        
                        // **关键2：恢复滚动位置**
                        window.scrollTo(0, {scrollPosition.ToString(System.Globalization.CultureInfo.InvariantCulture)});


                        // 关键：重新渲染Mermaid
                        setTimeout(function() {{
                            if (typeof mermaid !== 'undefined' && mermaid) {{
                                console.log('开始渲染Mermaid图表');
                                
                                // 方法1：重新初始化所有mermaid元素
                                document.querySelectorAll('.mermaid').forEach(function(element, index) {{
                                    try {{
                                        // 给每个mermaid元素一个唯一ID
                                        if (!element.id) {{
                                            element.id = 'mermaid-' + Date.now() + '-' + index;
                                        }}
                                        console.log('渲染Mermaid元素:', element.id);
                                        
                                        // 重新渲染
                                        mermaid.init(undefined, element);
                                    }} catch(e) {{
                                        console.error('Mermaid渲染错误:', e, element);
                                    }}
                                }});
                                
                                // 方法2：如果上面不行，尝试这个
                                try {{
                                    mermaid.contentLoaded();
                                    console.log('调用contentLoaded()');
                                }} catch(e) {{
                                    console.error('contentLoaded错误:', e);
                                }}
                            }} else {{
                                console.error('Mermaid未加载');
                            }}
                            
                            // 重新渲染MathJax
                            if (typeof MathJax !== 'undefined') {{
                                try {{
                                    MathJax.typesetPromise();
                                }} catch(e) {{
                                    console.error('MathJax错误:', e);
                                }}
                            }}
                        }}, 200); // 给一点时间让DOM更新
                        
                        window.scrollTo(0, {scrollPosition.ToString(System.Globalization.CultureInfo.InvariantCulture)});
                        return true;
                    }} catch (e) {{
                        console.error('JavaScript错误:', e);
                        return false;
                    }}
                }})();
            ";

                // The script writes innerHTML and restores the scroll position. After 200 ms it
                // re-runs mermaid.init on each .mermaid element, calls mermaid.contentLoaded, and
                // starts MathJax typesetting. The scroll value uses InvariantCulture so 350.5
                // stays 350.5 and not 350,5, which JavaScript would read as two arguments.
                await ExecuteJavaScriptAsync(script);
            }
            finally
            {
                // Runs even when the script call fails; ExecuteJavaScriptAsync reports failures as
                // strings rather than throwing.
                _webViewLock.Release();
            }
        });
    }
    // 字符串转义方法（如果不想用Base64）
    private string EscapeForJavaScript(string input)
    {
        // Escapes text for a quoted JavaScript literal inside a script block. Backslashes are
        // doubled first so the backslashes added by later replacements are not doubled again; for
        // example, a'b becomes a\'b and a line break becomes \n. Replacing </ keeps a </script>
        // inside the text from closing the surrounding element. Null or empty input returns an
        // empty string.
        if (string.IsNullOrEmpty(input))
            return string.Empty;

        return input
            .Replace("\\", "\\\\")
            .Replace("'", "\\'")
            .Replace("\"", "\\\"")
            .Replace("\r", "\\r")
            .Replace("\n", "\\n")
            .Replace("\t", "\\t")
            .Replace("</", "<\\/")  // 防止</script>问题
            .Replace("<script", "<\\script")
            .Replace("<style", "<\\style")
            .Replace("`", "\\`")    // 模板字符串问题
            .Replace("${", "\\${")
            .Replace("$", "\\$");
    }

    // 带返回值的JS执行
    private async Task<string> ExecuteJavaScriptWithResultAsync(string script)
    {
        // Uses the cross-platform EvaluateJavaScriptAsync and turns a null result or any exception
        // into "0", logging both cases.
        try
        {
            var result = await AIWebView.EvaluateJavaScriptAsync(script);
            System.Diagnostics.Debug.WriteLine($"JS执行结果: {result}");
            return result ?? "0";
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"执行JS出错: {ex.Message}");
            return "0";
        }
    }

      

    private async Task VerifyContentDisplayedAsync()
    {
        try
        {
            // Logs whether #content exists, the first 100 characters of its markup, its length,
            // and whether it is laid out (offsetParent not null). Any failure is only logged.
            string script = @"
            (function() {
                var el = document.getElementById('content');
                if (!el) return 'No content element';
                return {
                    exists: true,
                    innerHTML: el.innerHTML.substring(0, 100),
                    length: el.innerHTML.length,
                    visible: el.offsetParent !== null
                };
            })();
        ";

            var result = await ExecuteJavaScriptWithResultAsync(script);
            System.Diagnostics.Debug.WriteLine($"内容验证: {result}");
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"验证内容出错: {ex.Message}");
        }
    }
    /// <summary>
    /// Reads the page's vertical scroll offset, trying several properties in turn with 0 as the
    /// last fallback. An error string from ExecuteJavaScriptAsync fails TryParse and, like any
    /// exception, yields 0, so a failed read scrolls the new content to the top.
    /// </summary>
    private async Task<double> GetScrollPositionAsync()
    {
        try
        {
            // Already on the main thread, as when called from UpdateWebViewContentAsync,
            // InvokeOnMainThreadAsync runs the lambda directly.
            return await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // 不检查_isWebViewReady，因为我们需要先获取位置
                    var script = @"
                    (function() {
                        // 获取滚动位置，兼容各种浏览器
                        return window.scrollY || window.pageYOffset || document.documentElement.scrollTop || 0;
                    })();
                ";
                    var result = await ExecuteJavaScriptAsync(script);

                    // The result arrives as JSON text, so surrounding quotes are trimmed before
                    // parsing with InvariantCulture; for example, "120.5" becomes 120.5.
                    if (!string.IsNullOrEmpty(result) && double.TryParse(result.Trim('"'),
                        System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture, out double scrollPosition))
                    {
                        System.Diagnostics.Debug.WriteLine($"获取到滚动位置: {scrollPosition}");
                        return scrollPosition;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine($"获取滚动位置内部错误: {ex.Message}");
                }

                System.Diagnostics.Debug.WriteLine("使用默认滚动位置0");
                return 0;
            });
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"获取滚动位置外部错误: {ex.Message}");
            return 0;
        }
    }
    /// <summary>
    /// Runs a script through the native Android WebView and returns its JSON-encoded result. It
    /// never throws; failures come back as strings starting with "ERROR:". If the page is not ready
    /// it waits up to 20 × 50 ms = 1 s and then proceeds anyway. The reply arrives through
    /// JavaReply, and the wait is passed through TimeoutAfter with 2 seconds.
    /// </summary>
    private async Task<string> ExecuteJavaScriptAsync(string script)
    {
        try
        {
            return await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (!_isWebViewReady)
                    {
                        // 快速等待检查
                        for (int i = 0; i < 20; i++)
                        {
                            await Task.Delay(50);
                            if (_isWebViewReady) break;
                        }
                    }

                    if (AIWebView.Handler == null)
                        return "ERROR: Handler null";

                    // Android平台的JS调用方式
                    var androidWebView = AIWebView.Handler?.PlatformView as Android.Webkit.WebView;
                    if (androidWebView != null)
                    {
                        var tcs = new TaskCompletionSource<string>();
                        // Android WebView calls belong on the UI thread, which is why this whole
                        // body runs inside InvokeOnMainThreadAsync.
                        androidWebView.EvaluateJavascript(script, new JavaReply(result =>
                        {
                            tcs.TrySetResult(result);
                        }));
                        return await tcs.Task.TimeoutAfter(TimeSpan.FromSeconds(2));
                    }
                    else
                    {
                        return "ERROR: No platform implementation";
                    }
                }
                catch (Exception ex)
                {
                    return "ERROR: " + ex.Message;
                }
            });
        }
        catch (Exception ex)
        {
            return "ERROR: " + ex.Message;
        }
    }
   

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    /// <summary>
    /// Cancels any running stream when the page is hidden, then disposes the source and sets it to
    /// null. The null-conditional calls let this run when no question was ever started, and
    /// OnAskAIClicked creates a new source next time.
    /// </summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // 页面隐藏时取消正在进行的操作
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
    }


    /// <summary>
    /// Clears the editor from a tap gesture. Setting Text raises TextChanged, which already hides
    /// the clear button and disables the ask button; the following lines repeat the hide and reset
    /// Opacity. The catch still empties the editor and hides the button if focusing fails.
    /// </summary>
    private void OnClearButtonTapped(object sender, TappedEventArgs e)
    {
        try
        {
            // 清空输入框
            InputEditor.Text = string.Empty;

            // 隐藏清空按钮
            ClearButton.IsVisible = false;
            ClearButton.Opacity = 1; // 重置透明度为默认值

            // 聚焦输入框
            InputEditor.Focus();
        }
        catch (Exception ex)
        {
            // 异常处理：至少确保输入框被清空
            InputEditor.Text = string.Empty;
            ClearButton.IsVisible = false;
        }
    }
    /// <summary>
    /// Button form of the clear action. It fades the button out over 150 ms before hiding it, then
    /// restores Opacity to 1 because the fade left it at 0. Being async void, only this handler
    /// waits for the fade.
    /// </summary>
    private async void OnClearButtonClicked(object sender, EventArgs e)
    {
        try
        {
            // 清空文本
            InputEditor.Text = string.Empty;

            // 添加动画效果
            await ClearButton.FadeTo(0, 150); // 淡出动画
            ClearButton.IsVisible = false;

            // 重置按钮状态
            ClearButton.Opacity = 1;
            InputEditor.Focus();
        }
        catch (Exception ex)
        {
            InputEditor.Text = string.Empty;
            ClearButton.IsVisible = false;
        }
    }
}
