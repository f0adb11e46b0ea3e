// Quick question: Navi's 快问快答 through Class1.GetQuck and SUBMIT_to.
using RENNEREL.Phone;
using RENNEREL.Server;
using Xunit;

namespace RENNEREL.Tests;

public class QuickTests
{
    [Fact]
    public async Task Student_AnswersTheQuickQuestion_OtherClassHasNone()
    {
        var h = await SignInTests.SignedIn("13800000001");
        // Submissions is shared by every test in the run, so only growth past this count belongs
        // to this test.
        int sent = Quiz.Submissions.Count;
        // The answer is given before the tap because the prompt opens during the tap.
        h.Answer("静定结构没有多余约束");
        await h.Tap("快问快答");
        Assert.Equal("快速问答|请输入你的答案:|确定,取消", h.Dialogs[^1]);
        // The answer is sent in the background, so the test polls instead of reading the list at
        // once.
        Assert.True(await h.WaitFor(() => Quiz.Submissions.Count == sent + 1));
        var s = Quiz.Submissions[^1];
        Assert.Equal(("9101", 50, "静定结构没有多余约束"), (s.QuestionId, s.Score, s.Answer));

        await h.Back();
        // Same question, but this student has no quick question to answer.
        await SignInTests.SignIn(h, "13800000002");
        await h.Tap("快问快答");
        Assert.Equal("提示|未发现快问快答|确定", h.Dialogs[^1]);
    }
}
