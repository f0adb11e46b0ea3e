namespace RENNEREL.Server
{
    public static class Chat
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
