using System.Net.Http;
using System.Text.Json;

namespace MauiApp1.Client
{
    class ApiService
    {
        /// <summary>
        /// The REST service every page calls, kept as the preference "ApiUrl".
        /// </summary>
        public static string BaseUrl => Preferences.Get("ApiUrl", "https://service.example");

        public ApiService()
        {

        }
    }
}
