/*
 * Handles sign-in. It checks that both fields are filled, posts the credentials to the login
 * endpoint and reads a response whose Data field is itself a JSON string, so it is deserialized
 * twice. The first row of its Table decides the role. A recognised role stores the user's details
 * in Preferences and opens that role's dashboard. Any other outcome is shown in ResultLabel. A tap
 * gesture opens the client registration page instead.
 */
using MauiApp1.admin;
using MauiApp1.engg;
using MauiApp1.Models;
using System.Net.Http.Json;
using System.Text.Json;


namespace MauiApp1;

public partial class LoginPage : ContentPage
{
    /// <summary>
    /// One client is created per page instance and reused for every login attempt on that page.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;
    public LoginPage()
	{
		// Must run before any handler touches EmailEntry, PasswordEntry or ResultLabel, which the
		// XAML defines.
		InitializeComponent();
        _httpClient = new HttpClient();
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        string email = EmailEntry.Text;
        string password = PasswordEntry.Text;

        // Whitespace-only input counts as empty, so no request is sent.
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
        {
            ResultLabel.Text = "Please enter both email and password.";
            return;
        }

        try
        {
            // Build the login URL
            string url = $"{Client.ApiService.BaseUrl}/API/GetLoginAuth";

            // Send POST request, with the email and password in its body rather than the URL
            HttpResponseMessage response = await _httpClient.PostAsJsonAsync(url, new { email, passowrd = password });

            // A non-2xx reply skips parsing and shows the status name, for example "Login failed:
            // Unauthorized".
            if (response.IsSuccessStatusCode)
            {
                // Read the response content as a string
                string jsonStringdata = await response.Content.ReadAsStringAsync();

                // Deserialize the JSON response
                var responseData = JsonSerializer.Deserialize<OuterResponse>(jsonStringdata, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                // Covers both an outer body that deserializes to null and a body without Data.
                if (responseData?.Data == null)
                {
                    ResultLabel.Text = "Login failed: No data received.";
                    return;
                }
                // Deserialize the nested `Data` field
                var dataResponse = JsonSerializer.Deserialize<ApiResponse>(responseData.Data, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });


                // Check status and handle user data
                var user = dataResponse?.Table?.FirstOrDefault();

                // Only the first returned row is checked. The role match is exact and
                // case-sensitive, so "Engg" falls through to the invalid-role message.
                if (user != null && user.Role == "engg")
                {
                    // Store user data in Preferences
                    string userId = Convert.ToString(user.Id);
                    // All three role branches write the same five keys, so later pages can read
                    // them whatever the role.
                    Preferences.Set("IsLoggedIn", true);
                    Preferences.Set("UserName", user.Conpersonname);
                    Preferences.Set("Email", user.Email);
                    Preferences.Set("Mobile", user.Contactpernumber);
                    Preferences.Set("Id", userId);

                    // PushAsync keeps the login page on the stack beneath the dashboard.
                    await Navigation.PushAsync(new enggDashboard());
                }
                else if (user != null && user.Role == "client")
                {
                    string userId = Convert.ToString(user.Id);
                    // Store user data in Preferences
                    Preferences.Set("IsLoggedIn", true);
                    Preferences.Set("UserName", user.Conpersonname);
                    Preferences.Set("Email", user.Email);
                    Preferences.Set("Mobile", user.Contactpernumber);
                    Preferences.Set("Id", userId);

                    await Navigation.PushAsync(new Client.ClientMainPage());
                }
                else if (user != null && user.Role == "admin")
                {
                    string userId = Convert.ToString(user.Id);
                    // Store user data in Preferences
                    Preferences.Set("IsLoggedIn", true);
                    Preferences.Set("UserName", user.Conpersonname);
                    Preferences.Set("Email", user.Email);
                    Preferences.Set("Mobile", user.Contactpernumber);
                    Preferences.Set("Id", userId);
                    await Navigation.PushAsync(new AdminDashboard());
                }
                else
                {
                    // Also reached when Table is missing or empty, because user is then null.
                    ResultLabel.Text = "Invalid role. Please contact support.";
                }
            }
            else
            {
                ResultLabel.Text = $"Login failed: {response.StatusCode}";
            }
        }
        catch (Exception ex)
        {
            // Network errors, malformed JSON and navigation failures all end here.
            ResultLabel.Text = $"Error: {ex.Message}";
        }
    }

    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Opens the client registration page on top of the login page.
        await Navigation.PushAsync(new Client.ClientNewProfile());
    }
}
