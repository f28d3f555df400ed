/*
 * Tests issuing stock against a complaint and the engineer's password change. OpenComplaint
 * registers a complaint, forces it to In Process in the API data, signs the engineer in and opens
 * it. The stock controls are driven by screen number: 2 and 3 for the first row, and 4 and 5 for a
 * row added with Add More. Balance reads a subcategory's stock from the API data and throws unless
 * exactly one subcategory has that name.
 */
using Xunit;

namespace Tests
{
    public class StockAndProfileTests : AppTest
    {
        /// <summary>
        /// The engineer opens complaint 1, which is In Process, for stock issue.
        /// </summary>
        void OpenComplaint(string location = null)
        {
            Start(location);
            RegisterComplaint("Fan hums");
            Data.Complaints[0].Status = "In Process";
            SignIn("engg@example.com", "engg123");
            Do("tap Complaint Action", "tap 2");
        }

        int Balance(string type) => Data.SubCategories.Single(s => s.SubCategoryName == type).Balance;

        [Fact]
        public void IssuedStockLowersBalancesKeepsLocationAndSolves()
        {
            OpenComplaint("12.97,77.59");
            Do("pick 2 0", "type 3 4", "enter 3");
            Assert.Contains("!! Success: Stock quantity accepted: 4.", Screen);
            Do("ok", "tap ➕ Add More", "pick 4 7", "type 5 5", "enter 5", "ok", "tap Submit");
            Assert.Contains("!! Success: Stock entries inserted successfully!", Screen);
            Do("ok");
            Assert.StartsWith("== enggDashboard\n", Screen);
            // Wiring starts at 10, since issuing 2 leaves 8 in RemovedRowIsNotSent, so issuing 4
            // leaves 6; Cable drops by the 5 issued.
            Assert.Equal((6, 15), (Balance("Wiring"), Balance("Cable")));
            // Every issued row carries the coordinates given as the start location, engineer id 2
            // and complaint 1.
            Assert.All(Data.IssuedStock, row => Assert.Equal((12.97, 77.59, 2, 1), (row.Latitude, row.Longitude, row.EnggId, row.ComplaintID)));
            Assert.Equal("Solved", Data.Complaints[0].Status);
        }

        [Fact]
        public void EachRowIsCheckedAgainstItsOwnBalance()
        {
            OpenComplaint();
            // The added row takes option 7 with quantity 10 and passes, while the first row is
            // switched to option 1, whose balance of 4 refuses 6.
            Do("tap ➕ Add More", "pick 4 7", "pick 2 1", "type 5 10", "enter 5");
            Assert.Contains("!! Success: Stock quantity accepted: 10.", Screen);
            Do("ok", "type 3 6", "enter 3");
            Assert.Contains("!! Invalid Input: Stock quantity cannot exceed the balance (4).", Screen);
            Do("ok");
            // After the refusal, the first quantity box is cleared back to its placeholder.
            Assert.Contains("[3] (Enter Stock Quantity) \n", Screen);

            // Submit repeats the balance check and also refuses a fractional quantity as not
            // numeric.
            Do("type 3 6", "tap Submit");
            Assert.Contains("!! Invalid Input: Stock quantity cannot exceed the balance (4).", Screen);
            Do("ok", "type 3 1.5", "tap Submit");
            Assert.Contains("!! Invalid Input: Please enter a valid numeric stock quantity.", Screen);
            Do("ok", "type 3 2");
            StopServer();
            Do("tap Submit");
            // A failed send is reported with an "An error occurred" prefix; the page then stays
            // open and no stock is stored.
            Assert.Contains("!! Error: An error occurred: Connection refused", Screen);
            Do("ok");
            Assert.StartsWith("== enggComplaintSolved\n", Screen);
            Assert.Empty(Data.IssuedStock);
        }

        [Fact]
        public void RemovedRowIsNotSent()
        {
            OpenComplaint();
            Do("pick 2 0", "type 3 2", "tap ➕ Add More", "pick 4 1", "type 5 1", "tap Remove", "tap Submit", "ok");
            // Remove dropped the added Fan row, so only the Wiring row is stored, with id 1, and
            // Fan's balance of 4 is untouched.
            Assert.Equal((1, 8, 4), (Data.IssuedStock.Single().Id, Balance("Wiring"), Balance("Fan")));
        }

        [Fact]
        public void NewPasswordSignsInAndOldDoesNot()
        {
            Start();
            SignIn("engg@example.com", "engg123");
            Do("tap Profile Update");
            Assert.Contains("(Name) Ravi Engineer\n(Email) engg@example.com\n(Mobile Number) 9000000002\n", Screen);
            Do("type EPassword new1", "type ConPassword new1", "tap Update Login");
            Assert.Contains("!! Success: Your Password update successfully!.", Screen);
            Do("ok", "tap Logout");
            SignIn("engg@example.com", "engg123");
            Assert.StartsWith("== LoginPage\n", Screen);
            SignIn("engg@example.com", "new1");
            Assert.StartsWith("== enggDashboard\n", Screen);
        }

        [Fact]
        public void BlankOrDifferentPasswordsSendNothing()
        {
            Start();
            SignIn("engg@example.com", "engg123");
            Do("tap Profile Update", "tap Update Login");
            Assert.Contains("!! Error: Please enter both Password and Confirm password should be Same.", Screen);
            Do("ok", "type EPassword new1", "type ConPassword new2", "tap Update Login");
            Assert.Contains("!! Error: Please enter both Password and Confirm password should be Same.", Screen);
            // Users[1] is the engineer, whose password is still the original after both refusals.
            Assert.Equal("engg123", Data.Users[1].Password);
        }
    }
}
