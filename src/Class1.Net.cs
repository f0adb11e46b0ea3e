using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace RENNEREL
{
    public static partial class Class1
    {
        // User
        public static string tel = "", userType = "", userSchool = "", userClass = "", token = "";

        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Sends data (an already encoded form body "a=1&amp;b=2") as a form-encoded POST to url, through
        /// Server_URL, and gives back the reply body. A failed request gives "": the callers test
        /// str.IndexOf('{') == 0 and treat anything else as "nothing found".
        /// </summary>
        public static async Task<string> PostAsync(string data, string url)
        {
            try
            {
                var content = new StringContent(data, Encoding.UTF8, "application/x-www-form-urlencoded");
                using var response = await Http.PostAsync(Server_URL(url), content).ConfigureAwait(false);
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>The synchronous twin of PostAsync (INFO_LOGO and SUBMIT_to).</summary>
        public static string Post(string data, string url) => Task.Run(() => PostAsync(data, url)).GetAwaiter().GetResult();

        /// <summary>Appends the signed-in user's credentials (tel, token) to a form body.</summary>
        public static string joinUserInfo(string data)
        {
            return data + (data.Length > 0 ? "&" : "") + "tel=" + HttpUtility.UrlEncode(tel) + "&token=" + HttpUtility.UrlEncode(token);
        }

        /// <summary>Unix time of time, in seconds (the work list's beginTime/endTime).</summary>
        public static long ConvertDateTimeInt(DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();

        /// <summary>
        /// Refreshes the user's information (type, school, class) from the server for the signed-in
        /// credentials (both callers pass true); a failed request leaves the fields as they are.
        /// </summary>
        public static void INFO_LOGO(bool refresh)
        {
            string str = Post(joinUserInfo(""), "https://school.example/api/user/info");
            if (str.IndexOf('{') == 0)
            {
                JObject data = JObject.Parse(str);
                if (data["code"]?.ToString() == "1") User_from(data["payLoad"]);
            }
        }

        /// <summary>The user's type, school and class from the payLoad of a sign-in or user-info reply.</summary>
        internal static void User_from(JToken payLoad)
        {
            userType = payLoad["userType"]?.ToString() ?? "";
            userSchool = payLoad["school"]?.ToString() ?? "";
            userClass = payLoad["className"]?.ToString() ?? "";
        }
    }
}
