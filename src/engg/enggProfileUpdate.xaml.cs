/*
 * Shows the signed-in engineer's stored name, email and mobile, and lets them set a new password.
 * The button handler checks that both password boxes match, posts the stored Id and new password
 * as JSON to the client login update endpoint, then confirms and opens the engineer dashboard.
 */
using MauiApp1.engg;

namespace MauiApp1.engg;

public partial class enggProfileUpdate : ContentPage
{
    private readonly HttpClient _httpClient;

    public enggProfileUpdate()
	{
		InitializeComponent();
        _httpClient = new HttpClient();

        // Each field shows "User" when its preference is not stored.
        UserName.Text = Preferences.Get("UserName", "User");
        EmailID.Text = Preferences.Get("Email", "User");
        Mobile.Text = Preferences.Get("Mobile", "User");

    }
    private async void Button_Clicked(object sender, EventArgs e)
    {
        string userId = Preferences.Get("Id", "User");

        // Null text becomes empty and whitespace is trimmed, so " abc " and "abc" count as
        // matching.
        string EPassword = (this.EPassword.Text ?? "").Trim();
        string ConPassword = (this.ConPassword.Text ?? "").Trim();


        {
           
            if (EPassword == "" || EPassword != ConPassword)
            {
                await DisplayAlert("Error", "Please enter both Password and Confirm password should be Same.", "OK");
                return;
            }

            try
            {

                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { CleintID = userId, CPassword = ConPassword }), System.Text.Encoding.UTF8, "application/json");
                string clientURL = $"{Client.ApiService.BaseUrl}/API/UpdateClientLogin";

                var response = await _httpClient.PostAsync(clientURL, content);

                // A non-success status shows no alert and stays on this page.
                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    var jsonDoc = System.Text.Json.JsonDocument.Parse(jsonString);
                   
                    var data = jsonDoc.RootElement.GetProperty("data");

                    // GetProperty or GetInt32 throws if "data" is missing or not an integer, and
                    // the catch below shows that message.
                    int result = data.GetInt32();

                    await DisplayAlert("Success", "Your Password update successfully!.", "OK");

                    await Navigation.PushAsync(new enggDashboard());

                }
            }
            catch (Exception ex)
            {

                await DisplayAlert("Error", ex.Message ?? "", "OK");
            }
        }
    }
}
