namespace RENNEREL.Server
{
    public static class SignIn
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
