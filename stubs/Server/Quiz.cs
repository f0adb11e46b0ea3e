namespace RENNEREL.Server
{
    public static class Quiz
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
