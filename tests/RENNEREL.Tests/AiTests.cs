using Microsoft.Maui.Controls;
using RENNEREL.Phone;
using Xunit;

namespace RENNEREL.Tests;

public class AiTests
{
    /// <summary>随身智问 (AI_) on top of the sign-in page, as Navi's button pushes it.</summary>
    static async Task<Host> OpenAi()
    {
        TestServer.Start();
        var host = Host.Start();
        await host.CurrentPage.Navigation.PushAsync(new AI_());
        await host.Settle();
        return host;
    }

    [Fact]
    public async Task ChapterQuestionShowsTheStreamedAnswer()
    {
        var host = await OpenAi();
        await host.Tap("内嵌知识点");
        Assert.Contains("[稳定分析]", host.Screen());
        await host.Tap("力法");
        await host.Tap("下一章");
        Assert.Contains("转角位移方程", host.Screen());
        await host.Tap("上一章");
        await host.Tap("力法的基本未知量");
        Assert.True(await host.WaitFor(() => host.Screen().Contains("本机的对话服务替身")), host.Screen() + string.Join("\n", host.Dialogs));
        System.IO.File.WriteAllText("/tmp/ai/screen1.txt", host.Screen());
        var web = (Android.Webkit.WebView)host.CurrentPage.FindByName<WebView>("Wbb").Handler.PlatformView;
        System.IO.File.WriteAllText("/tmp/ai/scripts1.txt", string.Join("\n=====\n", web.Scripts));
    }
}
