/*
 * Lets a client rate and remark on a complaint, then posts that feedback as JSON to the REST
 * service from ApiService.BaseUrl. The constructor greets the user by the stored "UserName"
 * preference. Slider moves refresh the rating label. Submit reads the stored "ComplaintID"
 * preference along with the entry and slider values, posts them, and shows an alert with the
 * outcome.
 */
using Microsoft.Maui.Controls;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace MauiApp1.Client
{
    public partial class ClientFeedback : ContentPage
    {
        private readonly HttpClient _httpClient;
        Random random = new Random();
        public ClientFeedback()
        {
            InitializeComponent();
            _httpClient = new HttpClient();
            string username = Preferences.Get("UserName", "User");
            Logininfo.Text = "Welcome, " + username + "!";
        }

        private async void Button_Home_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ClientMainPage());
        }
        private void OnRatingChanged(object sender, EventArgs e)
        {
            // Rounding only affects the label, so 7.456 shows as "Rating: 7.46/10", while submit
            // sends the unrounded slider value.
            double ratingValue = Math.Round(ratingSlider.Value, 2);
            ratingLabel.Text = $"Rating: {ratingValue}/10";
        } 

        private async void OnSubmitClicked(object sender, EventArgs e)
        {
            // If no complaint id was stored earlier, the literal "complaintID" is sent as the id.
            string complaintid = Preferences.Get("ComplaintID", "complaintID");
            string remarks = remarksEntry.Text;
            double rating = ratingSlider.Value;

            
            var jsonBody = new
            {
                complaintid = complaintid,
                remarks = remarks,
                rating = rating,
            };

            // The anonymous object's member names become the JSON keys, giving
            // {"complaintid":…,"remarks":…,"rating":…}.
            var content = new StringContent(JsonConvert.SerializeObject(jsonBody), Encoding.UTF8, "application/json");

            string url = $"{ApiService.BaseUrl}/API/InesrtClientComplaintFeedback";


            try
            {
                var response = await _httpClient.PostAsync(url, content);

                if (response.IsSuccessStatusCode)
                {

                    var responseString = await response.Content.ReadAsStringAsync();

                    var jsonDocument = JsonDocument.Parse(responseString);


                    var jsonResult = jsonDocument.RootElement;
                    jsonResult = jsonResult.GetProperty("data");
                    // Throws if the response has no numeric "data" property, so the success alert is
                    // then skipped and the error is shown instead.
                    int result = jsonResult.GetInt32();

                    await DisplayAlert("Success", "Your feedback registered successfully.", "OK");
                    await Navigation.PushAsync(new ClientMainPage());
                }
                else
                {
                    // A non-success status shows its code, and the page stays open with the
                    // entered values.
                    await DisplayAlert("Error", $"Feedback not registered: {response.StatusCode}", "OK");
                }
            }
            catch (Exception ex)
            {
                // Network failures and parse errors from the response body both end here, and no
                // navigation happens.
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
