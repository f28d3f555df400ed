/*
 * Covers sign-in for each seeded role, missing or wrong credentials, and registering a new client
 * account along with its refusals. FillNewProfile walks the registration form with a chosen email
 * and confirm password and taps Register, leaving each test to check the result.
 */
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
            // A wrong password keeps the login page, and the message shown is the invalid-role
            // one.
            SignIn("engg@example.com", "wrong");
            Assert.StartsWith("== LoginPage\n", Screen);
            Assert.Contains("Invalid role. Please contact support.", Screen);
        }

        void FillNewProfile(string email, string confirmPassword) => Do(
            "tap Don't have an account? Register here", "pick firmPicker 1", "type ContactPersonEntry Kiran Rao",
            "type MobileEntry 9876543210", $"type EmailEntry {email}", "type PasswordEntry pass1",
            $"type ConfirmPasswordEntry {confirmPassword}", "tap Register");

        [Fact]
        public void NewClientAccountSignsIn()
        {
            Start();
            FillNewProfile("kiran@example.com", "pass1");
            Assert.Contains("!! Success: Your account has been registered.", Screen);
            Do("ok");
            Assert.StartsWith("== LoginPage\n", Screen);
            var user = Data.Users.Last();
            // The account is saved as a client, and the firm picked at index 1 is stored as firm
            // id 2.
            Assert.Equal(("client", 2, "Kiran Rao"), (user.Role, user.FirmId, user.Conpersonname));

            SignIn("kiran@example.com", "pass1");
            Assert.StartsWith("== ClientMainPage\nWelcome, Kiran Rao!", Screen);
        }

        [Fact]
        public void NewClientAccountIsRefusedWhenPasswordsDifferOrEmailIsTaken()
        {
            Start();
            FillNewProfile("kiran@example.com", "pass2");
            Assert.Contains("Password and Confirm password should be same.", Screen);
            // The confirmation is corrected but the email is switched to a seeded one, so the
            // second refusal is for the duplicate email alone.
            Do("type ConfirmPasswordEntry pass1", "type EmailEntry client@example.com", "tap Register");
            Assert.Contains("This email is already registered.", Screen);
            // Only the three users the API starts with remain, so neither refused attempt added an
            // account.
            Assert.Equal(3, Data.Users.Count);
        }
    }
}
