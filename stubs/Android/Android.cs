// Plain stand-ins of the Android and Java types the app names (attributes, enums, the WebView and its
// callback). They do no Android work; the phone (stubs/Phone) drives them.
namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    public class Application : Java.Lang.Object { }

    public class Activity : Java.Lang.Object { }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTop }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400,
        SmallestScreenSize = 0x800, Density = 0x1000,
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer }
}

namespace Android.Views
{
    public enum LayerType { Hardware }
}

namespace Java.Lang
{
    public class Object { }

    /// <summary>A Java string, as EvaluateJavascript hands its result over.</summary>
    public class String(string value) : Object
    {
        public override string ToString() => value;
    }
}

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool SupportZoom { get; private set; }
        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    /// <summary>
    /// The platform web view: it keeps the HTML it was given and every script it was asked to run;
    /// having no script engine, it answers each script with "null".
    /// </summary>
    public class WebView : Java.Lang.Object
    {
        public WebSettings Settings { get; } = new();
        public Android.Views.LayerType LayerType { get; private set; }
        public string? Html { get; set; }
        public List<string> Scripts { get; } = new();

        public void SetLayerType(Android.Views.LayerType layerType, object? paint) => LayerType = layerType;

        public string Eval(string script)
        {
            lock (Scripts) Scripts.Add(script);
            return "null";
        }

        public void EvaluateJavascript(string script, IValueCallback? callback) =>
            callback?.OnReceiveValue(new Java.Lang.String(Eval(script)));
    }
}

namespace Microsoft.Maui
{
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>Stand-in of MAUI's Android application: OnCreate builds the MauiApp.</summary>
    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) { }

        public static MauiApplication Current { get; private set; } = null!;
        public IServiceProvider Services { get; private set; } = null!;
        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public virtual void OnCreate()
        {
            Current = this;
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    /// <summary>Stand-in of MAUI's Android activity: OnCreate asks the App for its window.</summary>
    public class MauiAppCompatActivity : Android.App.Activity
    {
        public IWindow? Window { get; private set; }

        public virtual void OnCreate(Android.OS.Bundle? savedInstanceState) =>
            Window = MauiApplication.Current.Application.CreateWindow(null);
    }
}
