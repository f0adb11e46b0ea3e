// Quiz stand-in of the school server (课堂小测, 快问快答): the quizzes, quick questions and question bodies sit
// in data/quiz.json. A quiz's open window is set around the server's own clock at each request, so the
// data never expires. Each submission is kept in Submissions and printed to the console.
using static RENNEREL.Server.SchoolServer;

namespace RENNEREL.Server
{
    public static class Quiz
    {
        public sealed class Work
        {
            public string NumberId { get; set; } = "";
            public string Name { get; set; } = "";
            public List<string> Classes { get; set; } = new();
            public List<int> QuestionIds { get; set; } = new();
        }
        public sealed class Question
        {
            public int NumberId { get; set; }
            public string Content { get; set; } = "";
        }
        public sealed class Store
        {
            public List<Work> Works { get; set; } = new();
            public List<Work> Quick { get; set; } = new();
            public List<Question> Questions { get; set; } = new();
        }
        public sealed record Submission(string Tel, string Title, string QuestionId, int Score, string Text, string Answer);

        static readonly Store Data = Load<Store>("quiz.json");

        /// <summary>Every submission received, in order.</summary>
        public static readonly List<Submission> Submissions = new();

        /// <summary>
        /// "小测：&lt;start&gt;-&lt;end&gt;N里N面N是N名N字N&lt;name&gt;SCR&lt;id&gt;", open from an hour ago to two hours on,
        /// the times written without "-" (Navi splits the range on it).
        /// </summary>
        static string Title(Work w)
        {
            DateTime now = DateTime.Now;
            string f(DateTime t) => t.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            return "小测：" + f(now.AddHours(-1)) + "-" + f(now.AddHours(2)) + "N里N面N是N名N字N" + w.Name + "SCR" + w.NumberId;
        }

        /// <summary>The question bodies ({numberId, content}) of the ids, in that order, unknown ids left out.</summary>
        public static IEnumerable<object> Bodies(IEnumerable<int> ids) =>
            ids.Select(id => Data.Questions.Find(q => q.NumberId == id)).Where(q => q != null).Select(q => new { numberId = q!.NumberId, content = q.Content });

        /// <summary>The reply of the student's current quiz or quick question: {title, questions:[{numberId, content}]}.</summary>
        static IResult Current(User? u, List<Work> works, Func<Work, string> title, string none)
        {
            var w = u == null ? null : works.Find(x => x.Classes.Contains(u.ClassId));
            return w == null ? No(none) : Ok(new { title = title(w), questions = Bodies(w.QuestionIds) });
        }

        public static void Map(WebApplication app)
        {
            app.MapPost("/api/teacher/practice/class/list", async (HttpRequest req) =>
            {
                var u = SignIn.Auth(await req.ReadFormAsync());
                return u == null ? No() : Ok(new { total = u.Classes.Count, data = u.Classes.Select(c => new { numberId = c.NumberId, name = c.Name }) });
            });
            app.MapPost("/api/teacher/practice/work/list", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                var u = SignIn.Auth(form);
                if (u == null) return No();
                var jobs = Data.Works.Where(w => w.Classes.Contains(form["theClass"].ToString()))
                    .Select(w => new { numberId = w.NumberId, title = Title(w), questionCount = w.QuestionIds.Count, questionIds = w.QuestionIds }).ToList();
                return Ok(new { total = jobs.Count, jobs });
            });
            app.MapPost("/api/student/practice/work/current", async (HttpRequest req) =>
                Current(SignIn.Auth(await req.ReadFormAsync()), Data.Works, Title, "未发现课堂小测"));
            app.MapPost("/api/student/practice/quick/current", async (HttpRequest req) =>
                Current(SignIn.Auth(await req.ReadFormAsync()), Data.Quick, w => "快问：" + w.Name, "未发现快问快答"));
            app.MapPost("/api/student/practice/work/submit", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                var u = SignIn.Auth(form);
                if (u == null) return No();
                var s = new Submission(u.Tel, form["title"].ToString(), form["questionId"].ToString(),
                    int.TryParse(form["score"], out int score) ? score : 0, form["text"].ToString(), form["answer"].ToString());
                lock (Submissions) Submissions.Add(s);
                Console.WriteLine($"[提交] {s.Tel} {s.Title} 题{s.QuestionId} 得分{s.Score} 答案：{s.Answer}\n{s.Text}");
                return Ok("");
            });
        }
    }
}
