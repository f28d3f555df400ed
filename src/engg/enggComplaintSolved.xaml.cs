/*
 * Lets an engineer pick stock types, enter quantities and post them as issued stock for a
 * complaint. On creation the page greets the stored user name, adds one input row and fetches the
 * subcategory list into a shared collection that every row's picker shows. Choosing a type in a
 * row fetches that type's balance and keeps it in Preferences under a key built from the
 * subcategory ID. The quantity checks on entry completion and on submit both read that stored
 * value. Submit gathers the rows in the order they were added, attaches the last known device
 * location, the engineer Id and the ComplaintID from Preferences, and posts them all as one JSON
 * array.
 */
using Microsoft.Maui.Devices.Sensors;
using MauiApp1.MVVM;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.Json;
using Microsoft.Maui.Controls.Platform;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using MauiApp1.Models;
namespace MauiApp1.engg
{
    public partial class enggComplaintSolved : ContentPage
    {
        /// <summary>
        /// Shared by the subcategory and balance lookups; the submit creates its own client for its
        /// POST.
        /// </summary>
        private readonly HttpClient _httpClient;

        private ObservableCollection<ComplaintSubCategory> _complaintSubCategories;
        /// <summary>
        /// Every row's picker gets this exact instance as ItemsSource, not a binding, so the list
        /// must be refilled in place with Clear and Add; assigning a new collection would leave
        /// existing pickers showing the old one.
        /// </summary>
        public ObservableCollection<ComplaintSubCategory> ComplaintSubCategories
        {
            get => _complaintSubCategories;
            set
            {
                _complaintSubCategories = value;
                OnPropertyChanged(nameof(ComplaintSubCategories));
            }
        }
       
        /// <summary>
        /// Mirrors the rows in StockContainer, in the order they were added. Submit reads rows from
        /// this list, not from the container, so adding or removing a row must change both.
        /// </summary>
        private List<StackLayout> stockEntries = new List<StackLayout>();

        public enggComplaintSolved()
        {
            InitializeComponent();
            var userName = Preferences.Get("UserName", "User");

            Logininfo.Text = $"Welcome, {userName}!";

            _httpClient = new HttpClient();
            ComplaintSubCategories = new ObservableCollection<ComplaintSubCategory>();
            // The first row is built before any subcategories arrive; its picker starts empty and
            // fills when the shared collection is filled.
            AddStockEntry();
            // This async void call is not awaited, so the constructor returns before the list
            // arrives, and a failure surfaces only as an alert.
            LoadComplaintSubCategories();
            LoadGoogleMap();
        }

    /// <summary>
    /// Reads a reply encoded twice: the outer object's Data is itself a JSON string that is parsed
    /// again for its Table rows. A non-success status throws, and so does a success whose Data is
    /// null. Every error is rethrown with a prefix, e.g. "Error fetching subcategories: API Error:
    /// NotFound".
    /// </summary>
    private async Task<List<ComplaintSubCategory>> GetComplaintSubCategoriesAsync()
        {
            string apiUrl = $"{Client.ApiService.BaseUrl}/API/GetAllComplaintSubCategory";

            try
            {
                var response = await _httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    var outerResponse = JsonSerializer.Deserialize<OuterResponseSubCategory>(jsonString, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    if (outerResponse?.Data != null)
                    {
                        var apiResponse = JsonSerializer.Deserialize<ApiResponseSubCategory>(outerResponse.Data, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                        // A parsed reply without Table gives an empty list rather than an error.
                        return apiResponse?.Table ?? new List<ComplaintSubCategory>();
                    }
                }

                throw new Exception($"API Error: {response.StatusCode}");
            }
            catch (Exception ex)
            {
                throw new Exception("Error fetching subcategories: " + ex.Message, ex);
            }
        }

        private async void LoadComplaintSubCategories()
        {
            try
            {
                var subCategories = await GetComplaintSubCategoriesAsync();
                // Clearing first keeps a reload from adding the same subcategories twice.
                ComplaintSubCategories.Clear();
                foreach (var subCategory in subCategories)
                {
                    ComplaintSubCategories.Add(subCategory);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        public class ComplaintSubCategory2
        {
            public int Id { get; set; }
            public string SubCategoryName { get; set; }
        }

        public class BalanceResponse
        {
            public decimal BalanceAmount { get; set; }
        }


        private async void Button_Home_Clicked(object sender, EventArgs e)
        {
           // Pushes a new dashboard on top of this page rather than going back to an existing one.
           await Navigation.PushAsync(new enggDashboard());
        }


        private void AddStockEntry()
        {
            // Create the parent StackLayout
            var stockLayout = new StackLayout
            {
                Spacing = 10,
                Padding = 10,
                BackgroundColor = Colors.LightGray
            };
            var stockPicker = new Picker
            {
                Title = "Select Type",
                ItemsSource = ComplaintSubCategories,
                ItemDisplayBinding = new Binding("SubCategoryName")
            };

// Attach event handler for selection changes
            stockPicker.SelectedIndexChanged += async (sender, args) =>
            {
                // -1 means nothing is selected, and the balance lookup is skipped then.
                if (stockPicker.SelectedIndex != -1)
                {
                    // The index maps straight into ComplaintSubCategories because that collection
                    // is this picker's ItemsSource.
                    var selectedSubCategory = this.ComplaintSubCategories[stockPicker.SelectedIndex];
                    // The balance lands in Preferences only when the reply comes back, so a
                    // quantity completed before then is checked against a missing balance, read as
                    // 0.
                    await GetBalanceAsync(selectedSubCategory.SubCategoryID);
                }
            };

            // Stock Quantity Entry
            var stockEntry = new Entry
            {
                Placeholder = "Enter Stock Quantity",
                Keyboard = Keyboard.Numeric
            };

            // Completed event to validate the entry input
            stockEntry.Completed += (sender, e) =>
            {
                // Reads the balance that GetBalanceAsync stored for this row's own type. A blank or
                // non-numeric quantity lands in the else branch and is cleared. A missing balance
                // parses as 0, so any positive quantity is then rejected.
                if (decimal.TryParse(Preferences.Get($"Balance{(stockPicker.SelectedItem as ComplaintSubCategory)?.SubCategoryID}", "0"), out decimal balance) && ( decimal.TryParse(stockEntry.Text, out decimal enteredStock)))
                {
                     // A quantity equal to the balance is allowed: with balance 5, 5 is accepted,
                     // while 6 is rejected and cleared.
                     if (enteredStock > balance)
                    {
                        // The alert is not awaited, so the field is cleared while the alert is
                        // still open.
                        Application.Current.MainPage.DisplayAlert("Invalid Input", $"Stock quantity cannot exceed the balance ({balance}).", "OK");
                        stockEntry.Text = string.Empty;
                    }
                    else
                    {
                    Application.Current.MainPage.DisplayAlert("Success", $"Stock quantity accepted: {enteredStock}.", "OK");
                    }
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Invalid Input", "Please enter a valid numeric stock quantity.", "OK");
                    stockEntry.Text = string.Empty;
                }
            };

            // Remove Button
            var removeButton = new Button
            {
                Text = "Remove",
                BackgroundColor = Colors.Red,
                TextColor = Colors.White,
                IsVisible = stockEntries.Count > 0 // Show the button conditionally
            };
            // Visibility is fixed when the row is made. The first row, made while the list is
            // empty, never gets a Remove button, so that row cannot be removed.
            removeButton.Clicked += (sender, e) =>
            {
                // Removing the row from both places keeps submit from posting a row that is no
                // longer on screen.
                stockEntries.Remove(stockLayout);
                StockContainer.Children.Remove(stockLayout);
            };

            // Add child controls directly to the parent layout
            stockLayout.Children.Add(stockPicker);
            // The order of these children is relied on: submit casts Children[0] to Picker and
            // Children[1] to Entry, so inserting anything before them breaks those casts.
            stockLayout.Children.Add(stockEntry);
            stockLayout.Children.Add(removeButton);

            // Add the layout to the list and UI container
            stockEntries.Add(stockLayout);
            StockContainer.Children.Add(stockLayout);
        }

     /// <summary>
     /// The balance is stored by subcategory ID, not by row. Rows sharing a type share one balance,
     /// and each row is checked against the whole of it on its own, without adding up the
     /// quantities of those rows.
     /// </summary>
     private async Task GetBalanceAsync(int subCategoryId)
        {
            // A lookup that fails or answers no data leaves no balance, so no earlier one is used.
            Preferences.Remove($"Balance{subCategoryId}");
            try
            {
                var apiUrl = $"{Client.ApiService.BaseUrl}/API/GetSubCategoryBalance?SubCategoryID={subCategoryId}";
                var response = await _httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    // Uses the same two-step parse as the subcategory list. If Table is empty or
                    // its first row has no bal, "0" is stored, so only a quantity of 0 passes.
                    var jsonResponse = await response.Content.ReadAsStringAsync();

                    // Parse the outer JSON object
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseSubCategory>(jsonResponse, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    // When Data is null, nothing is stored and no alert is shown, so the balance
                    // stays missing and parses as 0.
                    if (outerResponse?.Data != null)
                    {
                        // Parse the nested JSON string in the "Data" property
                        var apiResponse = JsonSerializer.Deserialize<ApiResponseSubCategory>(outerResponse.Data, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                        // Extract the bal value
                        string balance = (apiResponse?.Table != null && apiResponse.Table.Count > 0 && apiResponse.Table[0]?.bal.HasValue == true)
                            ? apiResponse.Table[0]?.bal.Value.ToString() ?? "0"
                            : "0";

                        // Save the balance value in Preferences
                        Preferences.Set($"Balance{subCategoryId}", balance);
                    }
                }
                else
                {
                    // Only a non-success status shows an alert here; the balance removed above
                    // stays missing.
                    await DisplayAlert("Error", "No balance data available.", "OK");
                }
            }
            catch (Exception ex)
            {
                // Failures in the request or in parsing land here, also leaving the balance
                // missing.
                await DisplayAlert("Error", $"An error occurred: {ex.Message}", "OK");
            }
        }

        private void AddStockEntry_Clicked(object sender, EventArgs e)
        {
            // Each click appends another row; rows added now, with the list no longer empty, get a
            // visible Remove button.
            AddStockEntry();
        }

        private async void SubmitEntries_Clicked(object sender, EventArgs e)
        {
            // Get Latitude and Longitude from the device (Geolocation API)
            double Latitude = 0.0;
            double Longitude = 0.0;

            // Uses the device's cached last fix rather than requesting a new one; when there is
            // none, 0 and 0 are sent.
            var location = await Geolocation.GetLastKnownLocationAsync();
            if (location != null)
            {
                Latitude = location.Latitude;
                Longitude = location.Longitude;
            }
            else
            {
                Latitude = 0.0;
                Longitude = 0.0;
            }
         
            // Falls back to the literal "User" when no Id is stored, and that string is then sent
            // as EnggId.
            var EnggId = Preferences.Get("Id", "User");
            // Create a list to store the issued stock
            var issueStockList = new List<IssueStock>();

            // A row with no type selected is skipped without a message, even if it holds a
            // quantity. If no row has a type, an empty array is still posted.
            foreach (var stockEntry in stockEntries)
            {
                var picker = (Picker)stockEntry.Children[0];
                var entry = (Entry)stockEntry.Children[1];

                if (picker.SelectedItem is ComplaintSubCategory selectedSubCategory)
                {
                   string selectedSubCategoryId = selectedSubCategory.SubCategoryID.ToString();
                // An empty or non-integer quantity, or one over this row's balance, stops the
                // submit, whether or not its entry was completed. A decimal like "1.5" passes the
                // Completed check but is refused here.
                if (!int.TryParse(entry.Text, out var issueQty))
                {
                    await DisplayAlert("Invalid Input", "Please enter a valid numeric stock quantity.", "OK");
                    return;
                }
                // A missing balance parses as 0. With "12.5" stored, 12 passes and 13 stops the
                // submit.
                decimal.TryParse(Preferences.Get($"Balance{selectedSubCategoryId}", "0"), out decimal balance);
                if (issueQty > balance)
                {
                    await DisplayAlert("Invalid Input", $"Stock quantity cannot exceed the balance ({balance}).", "OK");
                    return;
                }
                    // Read for each row though it is the same for all of them. Preferences must
                    // hold an integer string here, or Convert.ToInt32 throws, and this runs
                    // outside the try below.
                    int ComplaintID = Convert.ToInt32(Preferences.Get("ComplaintID", "User"));
                    // Add data to the IssueStockList
                    issueStockList.Add(new IssueStock
                    {
                        Id = selectedSubCategoryId,
                        IssueQuantity = issueQty,
                        Latitude = Latitude,
                        Longitude = Longitude,
                        EnggId = EnggId,
                        ComplaintID = ComplaintID,
                    });
                }
            }

            // Prepare the API URL
            var apiUrl = $"{Client.ApiService.BaseUrl}/API/InsertIssueStock";

            // Serialize the list to JSON
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(issueStockList), Encoding.UTF8, "application/json");

            // Send a POST request to the API using HttpClient
            using (var client = new HttpClient())
            {
                try
                {
                    // Posts with a fresh client that the using block disposes once the reply has
                    // been handled.
                    var response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        // Success handling
                        await DisplayAlert("Success", "Stock entries inserted successfully!", "OK");
                        await Navigation.PushAsync(new enggDashboard());
                    }
                    else
                    {
                        // Error handling
                        await DisplayAlert("Error", "Failed to insert stock entries.", "OK");
                        // A rejected POST also moves on to the dashboard, so the rows entered here
                        // are left behind.
                        await Navigation.PushAsync(new enggDashboard());
                    }
                }
                catch (Exception ex)
                {
                    // A network failure is shown, and the page keeps its rows for a retry.
                    await DisplayAlert("Error", $"An error occurred: {ex.Message}", "OK");
                }
            }
        }
      

       
        private void LoadGoogleMap()
        {

           
        }
    }
}
