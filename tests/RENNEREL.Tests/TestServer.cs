using RENNEREL.Server;
using Xunit;

// Class1 and Application.Current are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENNEREL.Tests;

/// <summary>Starts the server stand-in in-process once, on a free 127.0.0.1 port, and points RENNEREL_SERVER at it.</summary>
public static class TestServer
{
    static string url;

    public static string Start()
    {
        lock (typeof(TestServer))
        {
            if (url == null)
            {
                var app = SchoolServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
                app.StartAsync().GetAwaiter().GetResult();
                url = app.Urls.First();
            }
            Environment.SetEnvironmentVariable("RENNEREL_SERVER", url);
            return url;
        }
    }
}
