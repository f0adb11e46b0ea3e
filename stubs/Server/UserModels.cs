// User-model stand-in of the school server (OpenModel's 我的模型): the category tree and the questions
// (model texts) sit in data/models.json. The question list also answers the quiz pages' form
// (numberIds=…) through ByNumberIds, which Quiz.cs sets from its own data.
using System.Text.Json;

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

        static readonly Store Data = JsonSerializer.Deserialize<Store>(
            File.ReadAllText(Path.Combine(SchoolServer.DataDir, "models.json")),
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;

        /// <summary>The question bodies ({numberId, content}) for "numberIds=1,2,…", in that order; set by Quiz.</summary>
        public static Func<string, IEnumerable<object>>? ByNumberIds;

        public static void Map(WebApplication app)
        {
            app.MapPost("/api/teacher/category/tree", async (HttpRequest req) =>
                SignIn.Auth(await req.ReadFormAsync()) == null
                    ? Results.Json(new { code = "0", msg = "未登录" })
                    : Results.Json(new { code = "1", payLoad = Data.Tree }));
            app.MapPost("/api/guest/practice/question/list", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                string category = form["category"].ToString();
                IEnumerable<object> list = category != ""
                    ? Data.Questions.Where(q => q.Category.ToString() == category).Select(q => new { numberId = q.NumberId, content = q.Content })
                    : ByNumberIds?.Invoke(form["numberIds"].ToString()) ?? Enumerable.Empty<object>();
                return Results.Json(new { code = "1", payLoad = list });
            });
        }
    }
}
