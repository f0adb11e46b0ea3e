using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace RENNEREL
{
    public static partial class Class1
    {
        // Quiz
        public static List<QuizWork> data_JB = new List<QuizWork>();
        public static int Num_pr;
        public static string[] User_A, Sys_A, _userAnswerTexts, _correctAnswerTexts;

        /// <summary>A stem is kept on one line: the two characters "\n" in it stand for a line break.</summary>
        public static string Text_tr(string text) => (text ?? "").Replace("\\n", "\n");

        /// <summary>SOLUTION.SYM holds the image as Base64 of its gzip-compressed PNG bytes; gives Base64 of the PNG.</summary>
        public static string DCMP(string sym)
        {
            using var gz = new GZipStream(new MemoryStream(Convert.FromBase64String(sym)), CompressionMode.Decompress);
            using var png = new MemoryStream();
            gz.CopyTo(png);
            return Convert.ToBase64String(png.ToArray());
        }

        /// <summary>Loads the quiz open now in the student's class into data_JB; false when there is none.</summary>
        public static Task<bool> GetQu() => Get_Work("https://school.example/api/student/practice/work/current");

        /// <summary>Loads the quick question open now in the user's class into data_JB; false when there is none.</summary>
        public static Task<bool> GetQuck() => Get_Work("https://school.example/api/student/practice/quick/current");

        /// <summary>
        /// Sends the score and answer of question Num_pr of data_JB[0] (the quiz or the quick question)
        /// for the signed-in user. Runs on a worker thread.
        /// </summary>
        public static void SUBMIT_to(int score, string text, string answer)
        {
            Post(joinUserInfo("title=" + HttpUtility.UrlEncode(data_JB[0].Title) + "&questionId=" + data_JB[0].prbID[Num_pr] + "&score=" + score
                + "&text=" + HttpUtility.UrlEncode(text) + "&answer=" + HttpUtility.UrlEncode(answer)), "https://school.example/api/student/practice/work/submit");
        }

        /// <summary>
        /// Reads a reply {"code":"1","payLoad":{"title":..,"questions":[{"numberId":..,"content":..}]}} into
        /// data_JB the way Navi.LoadClassQuiz stores a teacher's quiz.
        /// </summary>
        static async Task<bool> Get_Work(string url)
        {
            data_JB.Clear();
            string str = await PostAsync(joinUserInfo(""), url);
            if (str.IndexOf('{') != 0) return false;
            JObject json = JObject.Parse(str);
            if (json["code"]?.ToString() != "1") return false;
            JArray qs = (JArray)json["payLoad"]["questions"];
            QuizWork work = default;
            work.N_prb = qs.Count;
            work.Title = json["payLoad"]["title"].ToString();
            Match match = Regex.Match(work.Title, "N里N面N是N名N字N(.*?)SCR");
            work.Name = match.Success ? match.Groups[1].Value : "未命名小测";
            work.MoDe = "0";
            work.prbID = qs.Select(q => int.Parse(q["numberId"].ToString())).ToList();
            work.content = qs.Select(q => q["content"].ToString()).ToList();
            work.IS_DO = new List<bool>();
            work.SCO = qs.Select(q => 0.0).ToList();
            data_JB.Add(work);
            return true;
        }

        /// <summary>
        /// Called by OPen_txt_file with the model text's lines and the index of the first line after the
        /// model's own lines: for a question (Method_Solution 2000x or 10004) reads the stem into Title[2],
        /// the answer into SOLUTION.Answer and an optional image line into SOLUTION.SYM.
        /// </summary>
        static void Read_Question(string[] lines, int next)
        {
            if (Method_Solution != 10004 && (Method_Solution < 20001 || Method_Solution > 20004)) return;
            if (next < lines.Length) Title[2] = lines[next].Trim();
            if (next + 1 < lines.Length) SOLUTION.Answer = lines[next + 1].Trim();
            if (next + 2 < lines.Length && lines[next + 2].Trim() != "")
            {
                SOLUTION.SYM = lines[next + 2].Trim();
                SOLUTION.Type = 1;
                SOLUTION.DorF = 1;
            }
        }
    }
}
