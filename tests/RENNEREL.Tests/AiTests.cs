using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;
using RENNEREL.Phone;
using Xunit;

namespace RENNEREL.Tests;

public class AiTests
{
    /// <summary>随身智问 (AI_), pushed as Navi's button does; server, when given, replaces the stand-in's address.</summary>
    static async Task<Host> OpenAi(string server = null)
    {
        TestServer.Start();
        // This only sets a process-wide variable, so it stays set after the test that asked for
        // it.
        if (server != null) Environment.SetEnvironmentVariable("RENNEREL_SERVER", server);
        var host = Host.Start();
        await host.CurrentPage.Navigation.PushAsync(new AI_());
        await host.Settle();
        return host;
    }

    [Fact]
    public async Task ChapterQuestionShowsTheStreamedAnswerOnce()
    {
        var host = await OpenAi();
        await host.Tap("内嵌知识点");
        Assert.All(Class1.Q_C_LLM, q => Assert.NotEmpty(q)); // every line of the data file names one of the chapters
        // The chapter groups together hold as many entries as Q_LLM holds questions.
        Assert.Equal(Class1.Q_LLM.Length, Class1.Q_C_LLM.Sum(q => q.Count));
        await host.Tap("力法");
        // 下一章 moves to the chapter after 力法, whose list names 转角位移方程; 上一章 goes back so that the 力法
        // question can be tapped.
        await host.Tap("下一章");
        Assert.Contains("转角位移方程", host.Screen());
        await host.Tap("上一章");
        await host.Tap("力法的基本未知量");

        Assert.True(await host.WaitFor(() => host.Screen().Contains("依据请求生成")), host.Screen());
        var screen = host.Screen();
        Assert.Single(Regex.Matches(screen, "消息数：2"));  // one request, its stream not mixed with another
        Assert.Contains("问：力法的基本未知量、基本体系和基本方程是什么？", screen);
        // The platform view records the scripts run on the page, so the list item sent with the
        // answer can be checked there.
        var web = (Android.Webkit.WebView)host.CurrentPage.FindByName<WebView>("Wbb").Handler.PlatformView;
        Assert.Contains(web.Scripts, s => s.Contains("<li>消息数：2</li>"));
    }

    [Fact]
    public async Task ChapterQuestionReportsAnUnreachableService()
    {
        try
        {
            // The address set here outlives the test, so the finally calls TestServer.Start once
            // more, the same call OpenAi makes before each page.
            var host = await OpenAi("http://127.0.0.1:1"); // nothing listens there
            await host.Tap("内嵌知识点");
            await host.Tap("力法");
            await host.Tap("力法的基本未知量");
            Assert.True(await host.WaitFor(() => host.Dialogs.Any(d => d.StartsWith("错误|加载失败: "))), string.Join("\n", host.Dialogs));
        }
        finally { TestServer.Start(); }
    }

    [Fact]
    public async Task GetResReturnsTheStreamedAnswer()
    {
        await OpenAi();
        var llm = typeof(AI_).Assembly.GetType("RENNEREL.LLM");
        // LLM is found by name in AI_'s assembly and called by reflection, DeepSeekHelper first
        // with no arguments and then GetRes.
        llm.GetMethod("DeepSeekHelper").Invoke(null, null);
        var answer = await (Task<string>)llm.GetMethod("GetRes").Invoke(null, new object[] { "什么是弯矩？" });
        Assert.Contains("问：什么是弯矩？", answer);
        Assert.Contains("依据请求生成", answer);
    }

    [Fact]
    public async Task FreeAnswerKeepsTheFormulaAndDiagramPage()
    {
        var host = await OpenAi();
        // The answer is given ahead of the tutor choice that 自由问答 asks for, and the page then
        // carries that course's name.
        host.Answer("工程力学与结构分析");
        await host.Tap("自由问答");
        host.Type("InputEditor", "什么是弯矩？");
        await host.Tap("AI智问");
        Assert.True(await host.WaitFor(() => host.Screen().Contains("依据请求生成")), host.Screen());
        var web = (Android.Webkit.WebView)host.CurrentPage.FindByName<WebView>("AIWebView").Handler.PlatformView;
        // The page keeps its MathJax and Mermaid scripts after the answer is written in.
        Assert.Contains("mathjax@3/es5/tex-mml-chtml.js", web.Html);
        Assert.Contains("mermaid@10.6.1/dist/mermaid.min.js", web.Html);
    }

    [Fact]
    public async Task FreeQuestionsCarryTheEarlierTurnAndTheCoursePrompt()
    {
        var host = await OpenAi();
        host.Answer("土力学与地基基础");
        await host.Tap("自由问答");
        Assert.Contains("土力学与地基基础AI智问", host.Screen());

        host.Type("InputEditor", "什么是有效应力原理？");
        // The counter shows the typed length against 500: 什么是有效应力原理？ is 10 characters.
        Assert.Contains("10/500", host.Screen());
        await host.Tap("AI智问");
        // Waiting for the first reply before asking again is what lets the second request carry
        // the first turn, so the count goes from 2 to 4.
        Assert.True(await host.WaitFor(() => host.Screen().Contains("消息数：2")), host.Screen());
        host.Type("InputEditor", "固结理论呢？");
        await host.Tap("AI智问");

        Assert.True(await host.WaitFor(() => host.Screen().Contains("依据请求生成") && host.Screen().Contains("问：固结理论呢？")), host.Screen());
        var screen = host.Screen();
        Assert.Contains("消息数：4", screen);
        Assert.Contains("上一个问题：什么是有效应力原理？", screen);
        Assert.Contains("系统提示：你是一位经验丰富、循循善诱的土力学与地基基础导师", screen);
    }

    [Fact]
    public async Task PsychologyAccountAsksWithoutChoosingATutor()
    {
        // The phone as its own process (its build output, as `dotnet run` starts it): _selectedCourseIndex is
        // static, and the tests above set it in this one.
        var phone = Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Phone/bin/Debug/net10.0/Phone"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8,
            Environment = { ["RENNEREL_SERVER"] = TestServer.Start() },
        });
        var output = new StringBuilder();
        // Output arrives on another thread, so each append and each read is taken under the same
        // lock.
        phone.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        phone.BeginOutputReadLine();
        async Task<bool> Send(string command, string waitFor)
        {
            phone.StandardInput.WriteLine(command);
            // Send polls the whole output every 200 ms, 100 times, which is about 20 seconds
            // before it gives up with false.
            for (var i = 0; i < 100; i++, await Task.Delay(200))
                lock (output) if (output.ToString().Contains(waitFor)) return true;
            return false;
        }
        try
        {
            // The fields are filled first; the tap of 登录 then signs in with this account, which is
            // offered 积极心理治疗AI助手 with no tutor choice.
            phone.StandardInput.WriteLine("type Tel 13900000000");
            phone.StandardInput.WriteLine("type Pwd 123456");
            Assert.True(await Send("tap 登录", "随身智问"), output.ToString());
            Assert.True(await Send("tap 随身智问", "自由问答"), output.ToString());
            Assert.True(await Send("tap 自由问答", "积极心理治疗AI助手"), output.ToString());
            phone.StandardInput.WriteLine("type InputEditor 考试前很紧张怎么办？");
            Assert.True(await Send("tap AI智问", "消息数：2"), output.ToString());
            phone.StandardInput.WriteLine("type InputEditor 睡不着呢？");
            // the tap prints the screen once the answer has settled; its last line names the earlier question
            Assert.True(await Send("tap AI智问", "上一个问题：考试前很紧张怎么办？"), output.ToString());
            Assert.Contains("消息数：4", output.ToString());
            Assert.Contains("问：睡不着呢？", output.ToString());
            Assert.Contains("系统提示：你是一位专业、温暖且富有洞察力的积极心理治疗导师", output.ToString());
        }
        finally { phone.Kill(); }
    }
}
