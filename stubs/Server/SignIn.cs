// Sign-in stand-in of the school server: the users sit in data/users.json; each sign-in gets a fresh
// token kept in memory. Other areas find the signed-in user of a request with SignIn.Auth(form).
using System.Collections.Concurrent;
using static RENNEREL.Server.SchoolServer;

namespace RENNEREL.Server
{
    public sealed class ClassRef
    {
        public string NumberId { get; set; } = "";
        public string Name { get; set; } = "";
    }

    public sealed class User
    {
        public string Tel { get; set; } = "";
        public string Password { get; set; } = "";
        public string UserType { get; set; } = "";
        public string School { get; set; } = "";
        public string ClassId { get; set; } = "";      // students: their class
        public string ClassName { get; set; } = "";
        public List<ClassRef> Classes { get; set; } = new(); // teachers: the classes they teach
    }

    public static class SignIn
    {
        public static readonly List<User> Users = Load<List<User>>("users.json");

        static readonly ConcurrentDictionary<string, string> Tokens = new(); // token → tel

        /// <summary>The user whose tel and token (joinUserInfo) the form carries; null if not signed in.</summary>
        public static User? Auth(IFormCollection form)
        {
            string tel = form["tel"].ToString(), token = form["token"].ToString();
            return token != "" && Tokens.TryGetValue(token, out var t) && t == tel ? Users.Find(u => u.Tel == tel) : null;
        }

        static object Info(User u, string token) =>
            new { userType = u.UserType, school = u.School, className = u.ClassName, token };

        public static void Map(WebApplication app)
        {
            app.MapPost("/api/user/login", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                var u = Users.Find(x => x.Tel == form["tel"].ToString() && x.Password == form["password"].ToString());
                if (u == null) return No("手机号或密码错误");
                string token = Guid.NewGuid().ToString("N");
                Tokens[token] = u.Tel;
                return Ok(Info(u, token));
            });
            app.MapPost("/api/user/info", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                var u = Auth(form);
                return u == null ? No() : Ok(Info(u, form["token"].ToString()));
            });
        }
    }
}
