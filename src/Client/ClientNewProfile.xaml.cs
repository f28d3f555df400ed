/*
 * Registers a new client account. The button handler reads the firm picker and the entries, and
 * writes missing fields or mismatched passwords to the result label. It then posts the profile as
 * JSON to SaveClientProfile and reads the new account's Id from the response. A failed status, a
 * zero Id or any exception is shown in the label; only a nonzero Id shows a success alert and pops
 * back to the previous page.
 */
using System.Text;
using System.Text.Json;
using MauiApp1.Models;
using Newtonsoft.Json;

namespace MauiApp1.Client
{
    public partial class ClientNewProfile : ContentPage
    {
        private readonly HttpClient _httpClient;

        public ClientNewProfile()
        {
            InitializeComponent();
            _httpClient = new HttpClient();
        }

        private async void Register_Clicked(object sender, EventArgs e)
        {
            // The "as" cast gives null when nothing is picked or the item is not a FirmName, and
            // the check below rejects that.
            var firm = firmPicker.SelectedItem as FirmName;
            string name = ContactPersonEntry.Text;
            string mobile = MobileEntry.Text;
            string email = EmailEntry.Text;
            string password = PasswordEntry.Text;

            if (firm == null || string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(mobile) ||
                string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
            {
                ResultLabel.Text = "Please select a firm and fill in every field.";
                return;
            }

            // An exact, case-sensitive comparison with no trimming; a null confirm text differs
            // from any password that passed the blank check.
            if (password != ConfirmPasswordEntry.Text)
            {
                ResultLabel.Text = "Password and Confirm password should be same.";
                return;
            }

            try
            {
                // The anonymous type's property names become the JSON keys of the request, so
                // renaming one changes what the server receives.
                var profile = new
                {
                    FirmId = firm.Id,
                    Conpersonname = name,
                    Contactpernumber = mobile,
                    Email = email,
                    Password = password
                };
                var content = new StringContent(JsonConvert.SerializeObject(profile), Encoding.UTF8, "application/json");

                HttpResponseMessage response = await _httpClient.PostAsync($"{ApiService.BaseUrl}/API/SaveClientProfile", content);
                if (!response.IsSuccessStatusCode)
                {
                    ResultLabel.Text = $"Registration failed: {response.StatusCode}";
                    return;
                }

                // "data" holds the new account's Id, or 0 when the email is already registered.
                var jsonDocument = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
                // GetProperty throws if "data" is absent, and GetInt32 throws if it is not an
                // integer; both end in the catch and show as "Error: ...".
                int userId = jsonDocument.RootElement.GetProperty("data").GetInt32();
                if (userId == 0)
                {
                    ResultLabel.Text = "This email is already registered.";
                    return;
                }

                await DisplayAlert("Success", "Your account has been registered. Please log in.", "OK");
                // Runs only after the alert is dismissed, because the alert is awaited, and
                // returns to the page that pushed this one.
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                ResultLabel.Text = "Error: " + ex.Message;
            }
        }
    }
}
