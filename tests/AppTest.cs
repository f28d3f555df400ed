using Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test gets its own API stand-in on a free loopback port and starts the app on the phone
    /// stand-in against it.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly WebApplication Server = ApiServer.Start("http://127.0.0.1:0");
        protected Phone Phone;

        protected ApiData Data => Server.Services.GetRequiredService<ApiData>();

        protected void Start(string location = null) => Phone = new Phone(Server.Urls.First(), location);

        protected string Screen => Phone.Screen();

        protected void Do(params string[] commands)
        {
            foreach (var command in commands) Phone.Do(command);
        }

        protected void SignIn(string email, string password) =>
            Do($"type EmailEntry {email}", $"type PasswordEntry {password}", "tap Login");

        /// <summary>
        /// The client registers a complaint in category 1 and goes home; the starting data gives it
        /// to the engineer.
        /// </summary>
        protected void RegisterComplaint(string description)
        {
            SignIn("client@example.com", "client123");
            Do("tap Register Complaint", "pick categoryPicker 0", $"type descriptionEditor {description}", "tap Submit Complaint", "ok", "tap Logout");
        }

        /// <summary>
        /// Takes the API away, as a lost network would; stopped off the UI thread, which waits on it.
        /// </summary>
        protected void StopServer() => Task.Run(() => Server.StopAsync()).Wait();

        public void Dispose() => StopServer();
    }
}
