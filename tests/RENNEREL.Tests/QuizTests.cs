// Classroom quiz: Navi → Test → WorkQ for a student and for a teacher with two classes.
using RENNEREL.Phone;
using RENNEREL.Server;
using SkiaSharp;
using Xunit;

namespace RENNEREL.Tests;

public class QuizTests
{
    [Fact]
    public async Task Student_TakesTheQuiz_SummaryCountsAndSubmissions()
    {
        var h = await SignInTests.SignedIn("13800000001");
        // Baseline count, because the submissions list keeps entries from earlier tests.
        int sent = Quiz.Submissions.Count;
        await h.Tap("课堂小测");
        Assert.Contains("静定结构小测", h.Screen());
        Assert.Contains("[第4题]", h.Screen());

        await h.Tap("第1题");                        // fill-in with a model drawing
        Assert.Contains("跨中弯矩", h.Screen());
        await h.Tap("提交");
        // An empty entry is refused with an alert, and the quiz stays on question 1.
        Assert.Equal("提示|需要输入内容再提交|确定", h.Dialogs[^1]);
        h.Type("Entry", "1/8");
        await h.Tap("提交");                          // right
        // The right answer moves the quiz on, so the counter reads question 2 of 4.
        Assert.Contains("2/4", h.Screen());
        await h.Tap("错误");                          // true/false: wrong
        Assert.Contains("( ) FP·l/2", h.Screen());
        // Counting images here lets the next step check that moving on draws exactly one new
        // image.
        int drawn = h.Pngs.Count;
        await h.Tap("后一题");                        // the four-option question stays unanswered
        Assert.Contains("几根杆件？\n（填阿拉伯数字）", h.Screen());  // Text_tr
        Assert.Equal(drawn + 1, h.Pngs.Count);        // the stored image, drawn: black lines, no blue members
        using (var png = SKBitmap.Decode(h.Pngs[^1]))
            Assert.True(png.Pixels.Count(c => c.Red < 60 && c.Blue < 60) > 1000);
        h.Type("Entry", "3");
        await h.Tap("提交");                          // right

        // The last submit opens the summary as the newest dialog.
        string summary = h.Dialogs[^1];
        Assert.StartsWith("作业完成|📊 作业结果", summary);
        Assert.Contains("第3题\n   你的答案：❌ 未作答\n", summary);
        // Question 3 was skipped and counts as wrong, so 2 right plus 2 wrong covers all 4
        // questions.
        Assert.Contains("✅ 正确：2 ❌ 错误：2", summary);
        // Only the three answered questions are sent; 9003 never appears.
        await h.WaitFor(() => Quiz.Submissions.Count == sent + 3);
        var got = Quiz.Submissions.Skip(sent).ToList();
        // A right answer scores 100 and a wrong one scores 0.
        Assert.Equal(new[] { "9001:100:1/8", "9002:0:错误", "9004:100:3" }, got.Select(s => $"{s.QuestionId}:{s.Score}:{s.Answer}"));
        Assert.All(got, s => Assert.Equal("13800000001", s.Tel));
    }

    [Fact]
    public async Task Teacher_PicksOneOfTwoClasses_SeesTheQuiz_SendsNothing()
    {
        var h = await SignInTests.SignedIn("13800000010");
        int sent = Quiz.Submissions.Count;
        // The class is chosen ahead, for the picker that opens because this teacher has two
        // classes.
        h.Answer("土木2302班");
        await h.Tap("课堂小测");
        // The dialog text reads title|message|options, and the title here has an empty message.
        Assert.Equal("请选择教学班||土木2301班,土木2302班", h.Dialogs[^1]);
        Assert.Contains("静定结构小测", h.Screen());
        await h.Tap("第2题");
        await h.Tap("正确");
        Assert.Contains("3/4", h.Screen());
        // The teacher's answer is checked on screen, but the submissions list does not grow.
        Assert.Equal(sent, Quiz.Submissions.Count);
    }

    [Fact]
    public async Task Teacher_QuizTimesThatDoNotParseInThePhonesCulture_SkipTheQuiz()
    {
        var h = await SignInTests.SignedIn("13800000010");
        h.Answer("土木2301班");
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ar-SA"); // "2026/12/13 17:00" does not parse
        try { await h.Tap("课堂小测"); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Equal("提示|未发现有效小测|确定", h.Dialogs[^1]);
        // After the alert the page is usable again and not left disabled.
        Assert.True(h.CurrentPage.IsEnabled);
    }
}
