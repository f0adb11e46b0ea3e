// Stand-in for the chat-completion service that LLMShow and LLM_Free call (LLM.API_URL[0], .../v1/chat/completions,
// reached through the server setting). For "stream": true it streams, as server-sent events, a Markdown answer built
// from the request (the last user question, the number of messages, the first line of the system prompt, the earlier
// question) in several `data: {"choices":[{"delta":{"content":…}}]}` lines, ending with `data: [DONE]`.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace RENNEREL.Server
{
    public static class Chat
    {
        static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static void Map(WebApplication app)
        {
            app.MapPost("/v1/chat/completions", async (HttpContext ctx) =>
            {
                var body = await JsonNode.ParseAsync(ctx.Request.Body);
                if (body?["stream"]?.GetValue<bool>() != true)
                {
                    // No caller of the app asks for a whole answer in one piece.
                    ctx.Response.StatusCode = 400;
                    await ctx.Response.WriteAsJsonAsync(new { error = new { message = "only \"stream\": true is served" } });
                    return;
                }
                var messages = body["messages"]?.AsArray() ?? new JsonArray();
                string answer = Answer(messages, body["model"]?.ToString());
                Console.WriteLine($"chat: {messages.Count} messages, asked: {Last(messages, "user", 0)}");

                ctx.Response.ContentType = "text/event-stream; charset=utf-8";
                ctx.Response.Headers.CacheControl = "no-cache";
                await Send(ctx, new { choices = new[] { new { delta = new { role = "assistant" } } } });
                for (int i = 0, n; i < answer.Length; i += n)
                {
                    n = Math.Min(16, answer.Length - i);
                    if (char.IsHighSurrogate(answer[i + n - 1]) && i + n < answer.Length) n++;
                    await Send(ctx, new { choices = new[] { new { delta = new { content = answer.Substring(i, n) } } } });
                    await Task.Delay(10);
                }
                await ctx.Response.WriteAsync("data: [DONE]\n\n");
            });
        }

        /// <summary>The Markdown answer: what was asked, how many messages came and which tutor the system prompt sets.</summary>
        static string Answer(JsonArray messages, string? model)
        {
            string system = Last(messages, "system", 0).Split('\n')[0].Trim();
            string earlier = Last(messages, "user", 1);
            return $"### 问：{Last(messages, "user", 0)}\n\n" +
                   $"- 消息数：{messages.Count}\n" +
                   $"- 系统提示：{system}\n" +
                   (earlier == "" ? "" : $"- 上一个问题：{earlier}\n") +
                   $"- 模型：{model}\n\n" +
                   "> 本回答由本机的对话服务替身依据请求生成。\n";
        }

        /// <summary>The content of the skip-th last message of the role, "" when there is none.</summary>
        static string Last(JsonArray messages, string role, int skip) =>
            messages.Where(m => m?["role"]?.ToString() == role).Reverse().Skip(skip).FirstOrDefault()?["content"]?.ToString() ?? "";

        static async Task Send(HttpContext ctx, object chunk)
        {
            await ctx.Response.WriteAsync("data: " + JsonSerializer.Serialize(chunk, Plain) + "\n\n");
            await ctx.Response.Body.FlushAsync();
        }
    }
}
