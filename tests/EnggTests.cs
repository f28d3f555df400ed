/*
 * Exercises the engineer role: the dashboard layout, accepting a complaint through a confirmation,
 * refusal or failure leaving it Pending, and opening a complaint for action. Complaints are
 * registered by the client first and reach this engineer through the starting data.
 */
using Xunit;

namespace Tests
{
    public class EnggTests : AppTest
    {
        [Fact]
        public void DashboardGreetsByNameAndLogsOut()
        {
            Start();
            SignIn("engg@example.com", "engg123");
            // The dashboard lists Logout twice, as item 1 and item 5; tapping 1 is enough to
            // leave.
            Assert.Equal("== enggDashboard\nWelcome, Ravi Engineer!\n[1] <Logout>\n[2] <Accept Complaint>\n[3] <Complaint Action>\n[4] <Profile Update>\n[5] <Logout>\n", Screen);
            Do("tap 1");
            Assert.StartsWith("== LoginPage\n", Screen);
        }

        [Fact]
        public void AcceptedComplaintGoesInProcess()
        {
            Start();
            RegisterComplaint("Fan hums");
            SignIn("engg@example.com", "engg123");
            Do("tap Accept Complaint");
            Assert.Contains("[2] 1 | Sunrise Traders | 12 Market Road | Switch Board | Fan hums", Screen);
            // Item 2 is the complaint row; confirming sets In Process on the server and drops the
            // row from the accept list.
            Do("tap 2");
            Assert.Contains("!! Confirmation: Do you want to mark the complaint as 'In Process'?", Screen);
            Do("ok");
            Assert.Equal("In Process", Data.Complaints[0].Status);
            Assert.DoesNotContain("Fan hums", Screen);
            Do("tap Home", "tap Complaint Action");
            Assert.Contains("1 | Sunrise Traders | 12 Market Road | Switch Board | Fan hums | In Process", Screen);
        }

        [Fact]
        public void AnswerNoOrAFailedUpdateLeavesComplaintPending()
        {
            Start();
            RegisterComplaint("Fan hums");
            SignIn("engg@example.com", "engg123");
            Do("tap Accept Complaint", "tap 2", "cancel");
            Assert.Equal("Pending", Data.Complaints[0].Status);
            Assert.Contains("[2] 1 | Sunrise Traders", Screen);

            // With the API gone, confirming shows the connection error and the complaint stays
            // Pending on the server.
            StopServer();
            Do("tap 2", "ok");
            Assert.Contains("!! Error: Connection refused", Screen);
            Assert.Equal("Pending", Data.Complaints[0].Status);
        }

        [Fact]
        public void ComplaintActionOpensTheTappedComplaint()
        {
            Start();
            RegisterComplaint("Fan hums");
            RegisterComplaint("Light flickers");
            // Statuses are set directly in the API data, so both complaints show under Complaint
            // Action without being accepted.
            Data.Complaints.ForEach(c => c.Status = "In Process");
            SignIn("engg@example.com", "engg123");
            // Item 3 is the second complaint row, so the ComplaintID preference holds that
            // complaint's number, 2.
            Do("tap Complaint Action", "tap 3");
            Assert.StartsWith("== enggComplaintSolved\n", Screen);
            Assert.Equal("2", Preferences.Get("ComplaintID", ""));
        }
    }
}
