using Xunit;

namespace Tests
{
    public class ClientTests : AppTest
    {
        [Fact]
        public void RegisteredComplaintShowsItsNumberAndIsListedPending()
        {
            Start();
            SignIn("client@example.com", "client123");
            Do("tap Register Complaint", "pick categoryPicker 1", "type descriptionEditor Tap is leaking", "tap Submit Complaint");
            Assert.Contains("Complaint No. is: 1", Screen);
            Do("ok");
            Assert.StartsWith("== ClientMainPage\n", Screen);
            // The home list row shows Pending and the engineer that the starting data assigns,
            // without any engineer action.
            Assert.Contains("1 | Plumbing | Drain | Tap is leaking | Pending | Ravi Engineer", Screen);
        }

        [Fact]
        public void ComplaintWithoutDescriptionIsRefused()
        {
            Start();
            SignIn("client@example.com", "client123");
            // Submit is refused with neither field set and again with only a category, and neither
            // attempt stores a complaint.
            Do("tap Register Complaint", "tap Submit Complaint");
            Assert.Contains("Please select a category and enter a description.", Screen);
            Do("pick categoryPicker 1", "tap Submit Complaint");
            Assert.Contains("Please select a category and enter a description.", Screen);
            Assert.Empty(Data.Complaints);
        }

        [Fact]
        public void RatingFromTheHomeListIsStored()
        {
            Start();
            RegisterComplaint("Fan hums");
            SignIn("client@example.com", "client123");
            // Tap 3 opens the feedback page for the single listed complaint; the slider value is
            // shown out of 10 and stored as 8.0.
            Do("tap 3", "slide ratingSlider 8");
            Assert.Contains("Rating: 8/10", Screen);
            Do("type remarksEntry Fixed quickly", "tap Submit");
            Assert.Contains("!! Success: Your feedback registered successfully.", Screen);
            Do("ok");
            Assert.StartsWith("== ClientMainPage\n", Screen);
            Assert.Equal((8.0, "Fixed quickly"), (Data.Complaints[0].Rating, Data.Complaints[0].Feedback));

            Do("tap 3");
            // With the API stopped, the second submit fails, and the app stays on the feedback
            // page showing the connection error instead of going home.
            StopServer();
            Do("tap Submit");
            Assert.StartsWith("== ClientFeedback\n", Screen);
            Assert.Contains("!! Error: Connection refused", Screen);
        }

        [Fact]
        public void LogoutReturnsToTheLoginPage()
        {
            Start();
            SignIn("client@example.com", "client123");
            Do("tap Logout");
            Assert.StartsWith("== LoginPage\n", Screen);
        }
    }
}
