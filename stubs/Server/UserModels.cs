namespace RENNEREL.Server
{
    public static class UserModels
    {
        public static void Map(WebApplication app)
        {
        }
    }
}
