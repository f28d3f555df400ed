/*
 * Signs the admin in, checks the whole dashboard text (a greeting and one Logout button), then
 * checks that Logout leads back to login.
 */
using Xunit;

namespace Tests
{
    public class AdminTests : AppTest
    {
        [Fact]
        public void DashboardGreetsAndLogsOut()
        {
            Start();
            SignIn("admin@example.com", "admin123");
            Assert.Equal("== AdminDashboard\nWelcome, Asha Admin!\n[1] <Logout>\n", Screen);
            Do("tap Logout");
            Assert.StartsWith("== LoginPage\n", Screen);
        }
    }
}
