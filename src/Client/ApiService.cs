using System.Net.Http;
using System.Text.Json;

namespace MauiApp1.Client
{
    class ApiService
    {
        public ApiService()
        {

        }
    }
}
