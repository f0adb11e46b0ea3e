// User-model stand-in of the school server (OpenModel's 我的模型): the category tree and the questions
// (model texts) sit in data/models.json. The question list also answers the quiz pages' form
// (numberIds=…) from Quiz.cs's questions.
using static RENNEREL.Server.SchoolServer;

namespace RENNEREL.Server
{
    public static class UserModels
    {
        public sealed class Node
        {
            public int Id { get; set; }
            public string Text { get; set; } = "";
            public List<Node> Children { get; set; } = new();
        }
        public sealed class Question
        {
            public int NumberId { get; set; }
            public int Category { get; set; }
            public string Content { get; set; } = "";
        }
        public sealed class Store
        {
            public List<Node> Tree { get; set; } = new();
            public List<Question> Questions { get; set; } = new();
        }

        static readonly Store Data = Load<Store>("models.json");

        public static void Map(WebApplication app)
        {
            app.MapPost("/api/teacher/category/tree", async (HttpRequest req) =>
                SignIn.Auth(await req.ReadFormAsync()) == null ? No() : Ok(Data.Tree));
            app.MapPost("/api/guest/practice/question/list", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                string category = form["category"].ToString();
                IEnumerable<object> list = category != ""
                    ? Data.Questions.Where(q => q.Category.ToString() == category).Select(q => new { numberId = q.NumberId, content = q.Content })
                    : Quiz.Bodies(form["numberIds"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s, out int n) ? n : 0));
                return Ok(list);
            });
        }
    }
}
