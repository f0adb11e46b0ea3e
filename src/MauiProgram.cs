namespace RENNEREL
{
    public static class MauiProgram
    {
        /// <summary>
        /// Builds the app. The one server setting (RENNEREL_SERVER, e.g. http://127.0.0.1:5080), when set,
        /// points the chat service's URLs at that scheme and host; Class1 does the same for its requests.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            for (int i = 0; i < LLM.API_URL.Length; i++)
                LLM.API_URL[i] = Class1.Server_URL(LLM.API_URL[i]);
            return builder.Build();
        }
    }
}
