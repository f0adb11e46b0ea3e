// Stand-in for the Android phone and the MAUI platform (no Android device and no MAUI workload exist here):
// starts the app through its own Android start, gives pages, web views and canvases stand-in handlers,
// answers dialogs and shows the current screen as text.
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

namespace RENNEREL.Phone;

/// <summary>
/// Starts the app as Android would, through its application's OnCreate and its main-launcher
/// activity, then gives the window, pages, canvases and web views handlers of its own and builds
/// the screen as text from the visible element tree. Tap, Type and Back act on the current page,
/// and Settle then polls Screen until the text stays the same for 300 ms. Dialogs that MAUI looks
/// up through the keyed services go to Dialog, which answers from a queue filled by Answer, waits
/// for input in console mode, or otherwise returns null.
/// </summary>
public sealed class Host
{
    Window window = null!;
    IMauiContext context = null!;
    readonly Queue<string?> answers = new();
    TaskCompletionSource<string?>? pending;
    readonly Dictionary<SKCanvasView, string> drawn = new();
    static int saved;

    public List<string> Dialogs { get; } = new();
    public List<string> Pngs { get; } = new();
    /// <summary>Console mode: a dialog waits in <see cref="Pending"/> for <see cref="Answer"/>.</summary>
    public bool Interactive { get; set; }
    /// <summary>The dialog waiting for an answer (console mode), as it is printed.</summary>
    public string? Pending { get; private set; }

    public static Host Start()
    {
        DispatcherProvider.SetCurrent(new InlineDispatcher());
        var h = new Host();
        var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        app.OnCreate();
        h.context = new MauiContext(new Services(app.Services, h));
        var main = typeof(MainApplication).Assembly.GetTypes()
            .First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
        var activity = (MauiAppCompatActivity)Activator.CreateInstance(main)!;
        activity.OnCreate(null);
        var w = h.window = (Window)activity.Window!;
        h.Attach(w);
        w.DescendantAdded += (_, e) => h.Attach(e.Element);
        h.Attach(w.Page!);
        if (w.Page is Shell s)
            ((IShellContentController)s.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        h.Settle().Wait();
        return h;
    }

    public Page CurrentPage => window.Page is Shell s ? s.CurrentPage ?? s : window.Page!;

    void Attach(Element e)
    {
        if (e.Handler != null) return;
        IElementHandler? h = e switch
        {
            Window => new StubElement(),
            WebView => new WebHandler(),
            Page or SKCanvasView => new StubView(),
            _ => null,
        };
        if (h == null) return;
        h.SetMauiContext(context);
        e.Handler = h;
        if (e is SKCanvasView c)
        {
            c.Drawn += (_, _) => Save(c);
            Draw(c);
        }
    }

    static void Draw(SKCanvasView c)
    {
        try { c.InvalidateSurface(); }
        catch (Exception ex) { Console.Error.WriteLine("canvas: " + ex.Message); }
    }

    void Save(SKCanvasView c)
    {
        var dir = Environment.GetEnvironmentVariable("RENNEREL_SCREENS") ?? "screens";
        Directory.CreateDirectory(dir);
        lock (Pngs)
        {
            var path = Path.Combine(dir, $"{++saved:000}-{PageOf(c)?.GetType().Name ?? "canvas"}.png");
            using (var data = c.Snapshot!.Encode(SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(path, data.ToArray());
            Pngs.Add(path);
            drawn[c] = path;
        }
    }

    string? Png(SKCanvasView c)
    {
        lock (Pngs) return drawn.TryGetValue(c, out var png) ? "<png " + png + ">" : null;
    }

    static Page? PageOf(Element e) => e as Page ?? (e.Parent is { } p ? PageOf(p) : null);

    // ---- the screen as text

    public string Screen()
    {
        var p = CurrentPage;
        var sb = new StringBuilder($"== {p.Title} ==\n");
        foreach (var (e, enabled) in Visible(p))
        {
            string? line = e switch
            {
                Label l => TextOf(l),
                Button b => $"[{b.Text}]" + (enabled ? "" : " (disabled)"),
                RadioButton r => (r.IsChecked ? "(x) " : "( ) ") + TextOf(r),
                InputView i when i is Entry or Editor => Field(p, i),
                WebView w => w.Handler?.PlatformView is Android.Webkit.WebView v ? Web(v) : null,
                SKCanvasView c => Png(c),
                _ => null,
            };
            if (!string.IsNullOrWhiteSpace(line)) sb.AppendLine(line);
        }
        if (Pending != null) sb.AppendLine(Pending);
        return sb.ToString();
    }

    /// <summary>The visible elements of a page in tree order, each with whether it and its parents are enabled.</summary>
    static IEnumerable<(Element, bool)> Visible(Element e, bool enabled = true)
    {
        if (e is VisualElement v)
        {
            if (!v.IsVisible) yield break;
            enabled &= v.IsEnabled;
        }
        yield return (e, enabled);
        if (e is RadioButton) yield break;
        foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().ToList())
            foreach (var x in Visible(c, enabled)) yield return x;
    }

    static string TextOf(Element e) => e switch
    {
        Label l => l.FormattedText?.ToString() ?? l.Text ?? "",
        Button b => b.Text ?? "",
        RadioButton r => r.Content as string ?? (r.Content is Element c ? TextOf(c) : ""),
        _ => string.Join(" ", Visible(e).Skip(1).Select(x => x.Item1).OfType<Label>().Select(TextOf)),
    };

    static string? NameOf(Page p, Element e) => p.GetType()
        .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
        .FirstOrDefault(f => ReferenceEquals(f.GetValue(p), e))?.Name;

    static string Field(Page p, InputView i)
    {
        var text = i is Entry { IsPassword: true } ? new string('*', i.Text?.Length ?? 0) : i.Text;
        return $"{NameOf(p, i) ?? i.GetType().Name} ({i.Placeholder}): {text}";
    }

    /// <summary>The text of the HTML last put into the web view, plus the content its scripts last set.</summary>
    static string Web(Android.Webkit.WebView v)
    {
        string? set = null;
        lock (v.Scripts)
            foreach (var s in v.Scripts)
            {
                var m = Regex.Match(s, @"`((?:\\.|[^`\\])*)`");
                if (m.Success) set = Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1");
                else if ((m = Regex.Match(s, @"'([A-Za-z0-9+/]{8,}={0,2})'")).Success)
                    try { set = Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value)); } catch (FormatException) { }
            }
        return (Plain(v.Html) + "\n" + Plain(set)).Trim();
    }

    static string Plain(string? html)
    {
        if (html == null) return "";
        html = Regex.Replace(html, @"<(script|style|head)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        html = Regex.Replace(html, @"<[^>]*>", " ");
        return Regex.Replace(WebUtility.HtmlDecode(html), @"\s+", " ").Trim();
    }

    // ---- commands

    public async Task Tap(string text)
    {
        SynchronizationContext.SetSynchronizationContext(MainContext.Instance);
        var hits = Visible(CurrentPage).Where(x => x.Item1 is Button or RadioButton
            || x.Item1 is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList();
        var (e, enabled) = hits.FirstOrDefault(x => TextOf(x.Item1).Trim() == text);
        if (e == null) (e, enabled) = hits.FirstOrDefault(x => TextOf(x.Item1).Contains(text));
        if (e == null) throw new ArgumentException("nothing to tap: " + text);
        if (!enabled) throw new InvalidOperationException("disabled: " + text);
        if (e is Button b) b.SendClicked();
        else if (e is RadioButton r) r.IsChecked = true;
        else
            foreach (var g in ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                if (g.Command?.CanExecute(g.CommandParameter) == true) g.Command.Execute(g.CommandParameter);
                (typeof(TapGestureRecognizer).GetField("Tapped", BindingFlags.Instance | BindingFlags.NonPublic)?
                    .GetValue(g) as EventHandler<TappedEventArgs>)?.Invoke(e, new TappedEventArgs(g.CommandParameter));
            }
        await Settle();
    }

    public void Type(string name, string text)
    {
        var p = CurrentPage;
        var i = Visible(p).Select(x => x.Item1).OfType<InputView>()
            .FirstOrDefault(i => (NameOf(p, i) ?? i.GetType().Name) == name || i.Placeholder == name)
            ?? throw new ArgumentException("no entry: " + name);
        i.Text = text;
    }

    public async Task Back()
    {
        var p = CurrentPage;
        if (p.Navigation.NavigationStack.Count > 1) await p.Navigation.PopAsync();
        await Settle();
        foreach (var c in Visible(CurrentPage).Select(x => x.Item1).OfType<SKCanvasView>()) Draw(c);
    }

    /// <summary>Waits until the screen has not changed for 300 ms, the page is enabled and nothing shows it is busy (at most 10 s).</summary>
    public async Task Settle()
    {
        string last = "";
        var since = DateTime.Now;
        await WaitFor(() =>
        {
            if (Pending != null) return true;
            var s = Screen();
            if (s != last) { last = s; since = DateTime.Now; }
            return DateTime.Now - since > TimeSpan.FromMilliseconds(300) && CurrentPage.IsEnabled
                && !Visible(CurrentPage).Any(x => x.Item1 is ActivityIndicator { IsRunning: true });
        }).ConfigureAwait(false);
    }

    public async Task<bool> WaitFor(Func<bool> cond, double seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (true)
        {
            try { if (cond()) return true; } catch (Exception) { }
            if (DateTime.Now > end) return false;
            await Task.Delay(50).ConfigureAwait(false);
        }
    }

    // ---- dialogs

    public void Answer(string? reply)
    {
        lock (answers)
        {
            if (pending != null) { Pending = null; var t = pending; pending = null; t.SetResult(reply); }
            else answers.Enqueue(reply);
        }
    }

    Task<string?> Dialog(string? title, string? message, IEnumerable<string?> buttons)
    {
        var text = $"{title}|{message}|{string.Join(",", buttons.Where(b => b != null))}";
        lock (answers)
        {
            Dialogs.Add(text);
            if (answers.Count > 0) return Task.FromResult(answers.Dequeue());
            // Outside console mode, a dialog with no queued answer gets null at once instead of
            // waiting for the user, so an alert gives false, a sheet gives its cancel button and a
            // prompt gives null.
            if (!Interactive) return Task.FromResult<string?>(null);
            Pending = $"** dialog: {title} / {message} / {string.Join(" ", buttons.Where(b => b != null).Select(b => $"[{b}]"))} (the next line answers)";
            pending = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
            return pending.Task;
        }
    }

    async Task<bool> Alert(Page p, AlertArguments a) =>
        await Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }) is { } r && r == a.Accept;

    async Task<string> Sheet(Page p, ActionSheetArguments a)
    {
        var all = a.Buttons.Append(a.Destruction).Append(a.Cancel).Where(b => b != null).ToList();
        var r = await Dialog(a.Title, null, all);
        return (r == null ? null : all.FirstOrDefault(b => b == r) ?? all.FirstOrDefault(b => b!.Contains(r))) ?? a.Cancel!;
    }

    async Task<string> Prompt(Page p, PromptArguments a) =>
        await Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }) is { } r && r != a.Cancel ? r : null!;

    // ---- platform pieces

    /// <summary>The main thread's context, as LLMShow asks for one: work posted to it runs on the pool with it still current.</summary>
    sealed class MainContext : SynchronizationContext
    {
        public static readonly MainContext Instance = new();
        /// <summary>
        /// A UI thread's context runs posted work one item at a time on that thread; here each
        /// posted item runs on a pool thread, so two items can run at the same time.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) =>
            ThreadPool.QueueUserWorkItem(_ => { SetSynchronizationContext(this); d(state); });
        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>Runs the app's main-thread work at once on the calling thread.</summary>
    sealed class InlineDispatcher : IDispatcher, IDispatcherProvider
    {
        /// <summary>
        /// MAUI's Android dispatcher requires dispatch off the main thread and posts the work to
        /// the main looper. Here dispatch is never required, Dispatch runs the action inline on the
        /// calling thread, and CreateTimer throws instead of giving a timer.
        /// </summary>
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action a) { a(); return true; }
        public bool DispatchDelayed(TimeSpan d, Action a) { Task.Delay(d).ContinueWith(_ => a()); return true; }
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        public IDispatcher? GetForCurrentThread() => this;
    }

    /// <summary>The app's services, plus the three dialog delegates MAUI looks up by key.</summary>
    sealed class Services(IServiceProvider inner, Host host) : IKeyedServiceProvider
    {
        public object? GetService(Type t) => inner.GetService(t);
        public object? GetKeyedService(Type t, object? key) => key switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(host.Alert),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>(host.Sheet),
            "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string>>(host.Prompt),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(t, key),
        };
        public object GetRequiredKeyedService(Type t, object? key) =>
            GetKeyedService(t, key) ?? throw new InvalidOperationException($"no service {t} for {key}");
    }

    sealed class StubView() : ViewHandler<IView, object>(new PropertyMapper<IView>())
    {
        /// <summary>
        /// The platform view is a plain object and the mapper is empty, so no property change
        /// reaches any native control.
        /// </summary>
        protected override object CreatePlatformView() => new();
    }

    sealed class StubElement() : ElementHandler<IElement, object>(new PropertyMapper<IElement>())
    {
        protected override object CreatePlatformElement() => new();
    }

    /// <summary>Keeps the HTML it is given in the Android web view stand-in and reports each load as done.</summary>
    sealed class WebHandler() : ViewHandler<IWebView, Android.Webkit.WebView>(Props, Commands), IWebViewDelegate
    {
        static readonly PropertyMapper<IWebView, WebHandler> Props = new()
        {
            [nameof(IWebView.Source)] = (h, v) => v.Source?.Load(h),
        };
        static readonly CommandMapper<IWebView, WebHandler> Commands = new()
        {
            [nameof(IWebView.EvaluateJavaScriptAsync)] = (h, v, a) =>
            {
                var r = (EvaluateJavaScriptAsyncRequest)a!;
                // Scripts are not run: the Android web view here records each one and always
                // answers "null", where a real web view returns the script's JSON result.
                r.SetResult(h.PlatformView.Eval(AsWritten(r.Script)));
            },
        };
        /// <summary>Android gets a script as written: undoes the eval('…') wrapping MAUI adds on other platforms.</summary>
        static string AsWritten(string s)
        {
            var m = Regex.Match(s, @"^try\{JSON\.stringify\(eval\('(.*)'\)\)\}catch\(e\)\{'null'\};$", RegexOptions.Singleline);
            return !m.Success ? s : Regex.Replace(m.Groups[1].Value, @"\\(u202[89]|.)", x => x.Groups[1].Value switch
            {
                "n" => "\n", "r" => "\r", "u2028" => "\u2028", "u2029" => "\u2029", var c => c,
            });
        }
        protected override Android.Webkit.WebView CreatePlatformView() => new();
        public void LoadHtml(string? html, string? baseUrl)
        {
            PlatformView.Html = html;
            lock (PlatformView.Scripts) PlatformView.Scripts.Clear(); // a new page drops what scripts put in the old one
            VirtualView.Navigated(WebNavigationEvent.NewPage, baseUrl ?? "about:blank", WebNavigationResult.Success);
        }
        /// <summary>
        /// No page is fetched; every URL is reported as loaded at once with success.
        /// </summary>
        public void LoadUrl(string? url) =>
            VirtualView.Navigated(WebNavigationEvent.NewPage, url ?? "", WebNavigationResult.Success);
    }
}
