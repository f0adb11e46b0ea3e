// 我的模型: OpenModel loads the user's models from the server stand-in's category tree and question list.
using System.Net;
using System.Net.Sockets;
using RENNEREL.Phone;
using SkiaSharp;
using Xunit;

namespace RENNEREL.Tests;

public class UserModelTests
{
    /// <summary>
    /// Shared setup: sign in as the first student and open the model-loading page.
    /// </summary>
    static async Task<Host> OpenModels()
    {
        var h = await SignInTests.SignedIn("13800000001");
        await h.Tap("加载模型");
        return h;
    }

    [Fact]
    public async Task MyModels_LoadsUserModels_CategoryNarrows_SystemModelsReturn()
    {
        var h = await OpenModels();
        await h.Tap("我的模型");
        string s = h.Screen();
        // Four models sit under the visible categories, while 动力学模型 and 隐藏 stay out of the tree.
        Assert.Contains("模型展示1/4", s);
        Assert.True(s.Contains("主目录") && s.Contains("静定梁与刚架") && s.Contains("超静定结构"));
        Assert.False(s.Contains("动力学模型") || s.Contains("隐藏"));
        await h.Tap("静定梁与刚架");
        // Choosing a category narrows the list from 4 models to 2.
        Assert.Contains("模型展示1/2", h.Screen());
        // The canvas shows the category's first model, the cantilever: its member drawn in blue.
        Assert.Equal((1, 2, 1), (Class1.N_ele, Class1.N_nod, Class1.N_s));
        using (var png = SKBitmap.Decode(h.Pngs[^1]))
            Assert.True(png.Pixels.Count(c => c == SKColors.Blue) > 100);
        await h.Tap("系统模型");
        // Going back to system models lists 56 and drops the user category tree.
        Assert.Contains("模型展示1/56", h.Screen());
        Assert.DoesNotContain("主目录", h.Screen());
    }

    [Fact]
    public async Task MyModels_ServerDown_Alerts()
    {
        var h = await OpenModels();
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int closedPort = ((IPEndPoint)l.LocalEndpoint).Port;
        // Binding to port 0 and stopping again leaves a free port that nothing listens on, so the
        // request is refused.
        l.Stop();
        string server = Environment.GetEnvironmentVariable("RENNEREL_SERVER");
        Environment.SetEnvironmentVariable("RENNEREL_SERVER", $"http://127.0.0.1:{closedPort}");
        try { await h.Tap("我的模型"); }
        finally { Environment.SetEnvironmentVariable("RENNEREL_SERVER", server); }
        // The alert text is matched by substring because the dialog carries more than this
        // message.
        Assert.Contains(h.Dialogs, d => d.Contains("未读取到SMIA存贮于用户自建模型的数据"));
    }
}
