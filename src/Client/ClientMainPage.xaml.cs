/*
 * Shows the signed-in client's complaints. The constructor greets the stored user name, makes the
 * page its own binding context and starts an unawaited load. That load fetches the client's
 * complaint grid by the stored Id and adds each row to Complaints. Tapping a row stores its
 * ComplaintID in preferences and opens ClientFeedback. The buttons open RegisterComplaint, or log
 * out by clearing the login keys and popping to the root page.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using MauiApp1.Models;

namespace MauiApp1.Client
{
    public partial class ClientMainPage : ContentPage
    {
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Filled in place, row by row, so a list bound to it shows new rows without its items
        /// source being replaced.
        /// </summary>
        public ObservableCollection<ComplaintInformation> Complaints { get; } = new ObservableCollection<ComplaintInformation>();

        public ClientMainPage()
        {
            InitializeComponent();
            var userName = Preferences.Get("UserName", "User");
            Logininfo.Text = $"Welcome, {userName}!";
            _httpClient = new HttpClient();

            BindingContext = this;
            LoadComplaints();
        }

        /// <summary>
        /// Async void because the constructor cannot await it; failures are shown as an alert.
        /// </summary>
        private async void LoadComplaints()
        {
            var clientId = Preferences.Get("Id", "User");
            var url = $"{ApiService.BaseUrl}/API/BindClientComplaintGrid?UserID={clientId}";
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(url);
                // A non-success status is turned into an exception so that it reaches the same
                // alert as network and parsing failures.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($"API Error: {response.StatusCode}");
                }
                string json = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                // Data holds the table as a JSON string, so it is parsed a second time.
                var outer = JsonSerializer.Deserialize<OuterResponseCleintComplaintInfo>(json, options);
                // A missing or null Data leaves the list empty with no alert; a null Table inside
                // it also adds nothing, through the empty list below.
                if (outer?.Data != null)
                {
                    var result = JsonSerializer.Deserialize<ApiResponseCleintComplaintInfo>(outer.Data, options);
                    foreach (var complaint in result?.Table ?? new List<ComplaintInformation>())
                    {
                        Complaints.Add(complaint);
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Error fetching complaints: " + ex.Message, "OK");
            }
        }

        private async void RegisterComplaint_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegisterComplaint());
        }

        private async void Complaint_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is not ComplaintInformation complaint) return;

            // ClientFeedback reads the tapped complaint's number back as a string.
            Preferences.Set("ComplaintID", Convert.ToString(complaint.ComplaintID));
            ((ListView)sender).SelectedItem = null;
            // The tapped complaint's number must be in preferences before this push, since the
            // next page reads it from there.
            await Navigation.PushAsync(new ClientFeedback());
        }

        private async void Logout_Clicked(object sender, EventArgs e)
        {
            // Only the login flag and name are removed; keys such as "Id" and "ComplaintID" stay
            // stored.
            Preferences.Remove("IsLoggedIn");
            Preferences.Remove("UserName");
            await Navigation.PopToRootAsync();
        }
    }
}
