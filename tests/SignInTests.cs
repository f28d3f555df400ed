using Xunit;

namespace Tests
{
    public class SignInTests : AppTest
    {
        [Theory]
        [InlineData("engg@example.com", "engg123", "enggDashboard")]
        [InlineData("client@example.com", "client123", "ClientMainPage")]
        [InlineData("admin@example.com", "admin123", "AdminDashboard")]
        public void EachRoleLandsOnItsPage(string email, string password, string page)
        {
            Start();
            SignIn(email, password);
            Assert.StartsWith($"== {page}\n", Screen);
        }

        [Fact]
        public void EmptyPasswordAsksForBoth()
        {
            Start();
            Do("type EmailEntry engg@example.com", "tap Login");
            Assert.Contains("Please enter both email and password.", Screen);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Start();
            SignIn("engg@example.com", "wrong");
            Assert.StartsWith("== LoginPage\n", Screen);
            Assert.Contains("Invalid role. Please contact support.", Screen);
        }
    }
}
