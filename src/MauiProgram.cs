namespace MauiApp1
{
    public static class MauiProgram
    {
        /// <summary>
        /// Called by each platform head to build the app; App opens the login page.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            return builder.Build();
        }
    }
}
