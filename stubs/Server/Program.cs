// Stand-in for the school server (sign-in, classes, quizzes, questions, categories, submissions) and a plain
// chat-completion service: a small working replacement whose data sits in stubs/Server/data/.
// Run: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System.Text.Json;
using RENNEREL.Server;

SchoolServer.Build(args).Run();

namespace RENNEREL.Server
{
    public static class SchoolServer
    {
        /// <summary>The folder of the data files (copied beside the program).</summary>
        public static string DataDir => Path.Combine(AppContext.BaseDirectory, "data");

        /// <summary>Reads data/file (JSON, names in any case).</summary>
        public static T Load<T>(string file) => JsonSerializer.Deserialize<T>(
            File.ReadAllText(Path.Combine(DataDir, file)), new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;

        /// <summary>The replies the pages parse: {"code":"1","payLoad":…}, or {"code":"0","msg":…} (by default: not signed in).</summary>
        public static IResult Ok(object payLoad) => Results.Json(new { code = "1", payLoad });
        public static IResult No(string msg = "未登录") => Results.Json(new { code = "0", msg });

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            SignIn.Map(app);
            UserModels.Map(app);
            Quiz.Map(app);
            Chat.Map(app);
            return app;
        }
    }
}
