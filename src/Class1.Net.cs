namespace RENNEREL
{
    public static partial class Class1
    {
        // User
        public static string tel = "", userType = "", userSchool = "", userClass = "", token = "";

        public static Task<string> PostAsync(string data, string url) => throw new NotImplementedException();
        public static string Post(string data, string url) => throw new NotImplementedException();
        public static string joinUserInfo(string data) => throw new NotImplementedException();
        public static string ConvertDateTimeInt(DateTime time) => throw new NotImplementedException();
        public static void INFO_LOGO(bool flag) => throw new NotImplementedException();
    }
}
