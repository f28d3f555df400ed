/*
 * Lets a signed-in client file a complaint: the page fills a category picker from the web API when
 * it is built, reloads the subcategory list whenever the category changes, and posts the chosen
 * category, a subcategory ID and the description to the API on submit. Both list fetches read a
 * response whose Data field is itself a JSON string, so it is parsed twice. The two observable
 * collections are bound to the pickers through BindingContext and are refilled in place rather
 * than replaced. A successful save shows the returned complaint number and pushes a fresh main
 * page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using MauiApp1.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace MauiApp1.Client
{
    public partial class RegisterComplaint : ContentPage
    {
        /// <summary>
        /// One client is created per page instance and reused for every list fetch and the submit.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Set only in ComplaintRegister_Clicked from the selected category, and then sent as the
        /// payload's SubCategoryID.
        /// </summary>
        private string SubCategoryID;

        private ObservableCollection<ComplaintCategory> _complaintCategories;
        /// <summary>
        /// Setters raise change notifications so bindings see a replaced collection, though the
        /// page itself only clears and refills the instances made in the constructor.
        /// </summary>
        public ObservableCollection<ComplaintCategory> ComplaintCategories
        {
            get => _complaintCategories;
            set
            {
                _complaintCategories = value;
                OnPropertyChanged(nameof(ComplaintCategories));
            }
        }

        private ObservableCollection<ComplaintSubCategory> _complaintSubCategories;
        public ObservableCollection<ComplaintSubCategory> ComplaintSubCategories
        {
            get => _complaintSubCategories;
            set
            {
                _complaintSubCategories = value;
                OnPropertyChanged(nameof(ComplaintSubCategories));
            }
        }

        public RegisterComplaint()
        {
            InitializeComponent();

            // Falls back to "User" when no name has been saved.
            var userName = Preferences.Get("UserName", "User");
            Logininfo.Text = $"Welcome, {userName}!";
            _httpClient = new HttpClient();

            ComplaintCategories = new ObservableCollection<ComplaintCategory>();
            ComplaintSubCategories = new ObservableCollection<ComplaintSubCategory>();

            // Binding to the page itself is what lets the XAML reach ComplaintCategories and
            // ComplaintSubCategories.
            BindingContext = this;
            // Fire-and-forget: the constructor returns before categories arrive, and any failure
            // surfaces later as an alert.
            LoadComplaintCategories();
        }

        private async Task<List<ComplaintCategory>> GetComplaintCategoriesAsync()
        {
            var url = $"{ApiService.BaseUrl}/API/BindComplaintCategory";
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    var outer = JsonSerializer.Deserialize<OuterResponseCategory>(json, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    // The outer Data holds a JSON string; if it is missing or not a string,
                    // control drops to the throw below even on a success status.
                    if (outer?.Data is string innerJsonString)
                    {
                        var result = JsonSerializer.Deserialize<ApiResponseCategory>(innerJsonString, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });
                        return result?.Table ?? new List<ComplaintCategory>();
                    }
                }
                // Thrown inside the try, so the catch wraps it, e.g. a 404 reaches the user as
                // "Error fetching complaint categories: API Error: NotFound".
                throw new Exception($"API Error: {response.StatusCode}");
            }
            catch (Exception ex)
            {
                throw new Exception("Error fetching complaint categories: " + ex.Message, ex);
            }
        }

        private async void LoadComplaintCategories()
        {
            try
            {
                var categories = await GetComplaintCategoriesAsync();
                // Clearing before adding keeps a reload from duplicating entries.
                ComplaintCategories.Clear();
                foreach (var category in categories)
                {
                    ComplaintCategories.Add(category);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async Task<List<ComplaintSubCategory>> GetComplaintSubCategoriesAsync()
        {
            // With no category selected, no request is made and an empty list clears the
            // subcategory picker.
            var selectedCategory = categoryPicker.SelectedItem as ComplaintCategory;
            if (selectedCategory == null)
            {
                return new List<ComplaintSubCategory>();
            }

            // Escaping keeps spaces or ampersands in a name from breaking the query string.
            var categoryName = Uri.EscapeDataString(selectedCategory.CategoryName);
            var url = $"{ApiService.BaseUrl}/API/BindComplaintSubCategory?CategoryName={categoryName}";
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    var outer = JsonSerializer.Deserialize<OuterResponseSubCategory>(json, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    if (outer?.Data is string innerJsonString)
                    {
                        var result = JsonSerializer.Deserialize<ApiResponseSubCategory>(innerJsonString, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });
                        return result?.Table ?? new List<ComplaintSubCategory>();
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
                // The old list is cleared only after the fetch succeeds, so on an error the
                // previous subcategories stay shown.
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
        /// <summary>
        /// Every category change triggers a new subcategory fetch; overlapping calls each clear and
        /// refill the same collection.
        /// </summary>
        private void categoryPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadComplaintSubCategories();
        }

        private void subCategoryPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private async void ComplaintRegister_Clicked(object sender, EventArgs e)
        {
            var selectedCategory = categoryPicker.SelectedItem as ComplaintCategory;
            if (selectedCategory == null)
            {
                ResultLabel.Text = "Please select a category and enter a description.";
                return;
            }

            // The subcategory ID is chosen from the category ID by this fixed table, not from the
            // subcategory picker; for example CategoryID 2 gives "6", while an unlisted one such
            // as 5 falls to the default.
            if(selectedCategory.CategoryID==1)
            {
                SubCategoryID = "3";
            }
            else if(selectedCategory.CategoryID == 2)
            {
                SubCategoryID = "6";
            }
            else if (selectedCategory.CategoryID == 3)
            {
                SubCategoryID = "7";
            }
            else if(selectedCategory.CategoryID==9)
            {
                SubCategoryID = "14";
            }
            else if (selectedCategory.CategoryID == 10)
            {
                SubCategoryID = "15";
            }
            else if(selectedCategory.CategoryID==11)
            {
                SubCategoryID = "16";
            }
            else if(selectedCategory.CategoryID==12)
            {
                SubCategoryID = "17";
            }
            else
            {
                SubCategoryID = "1"; // Default value for other categories
            }

            var Description = descriptionEditor.Text;
            // The saved "Id" preference becomes LgnCode, defaulting to "User" when absent.
            var ClientId = Preferences.Get("Id", "User");

            // A blank or whitespace-only description stops the submit here with the same message
            // as a missing category.
            if (string.IsNullOrWhiteSpace(selectedCategory.CategoryID.ToString()) ||
                string.IsNullOrWhiteSpace(SubCategoryID) ||
                string.IsNullOrWhiteSpace(Description))
            {
                ResultLabel.Text = "Please select a category and enter a description.";
                return;
            }

            try
            {
                // Anonymous-type member names become the JSON keys: CategoryID, SubCategoryID,
                // Description and LgnCode.
                var complaintPayload = new
                {
                    CategoryID = selectedCategory.CategoryID,
                    SubCategoryID,
                    Description,
                    LgnCode = ClientId
                };

                var content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(complaintPayload),
                    Encoding.UTF8,
                    "application/json");

                string apiUrl = $"{ApiService.BaseUrl}/API/SaveClientComplaint";
                HttpResponseMessage response = await _httpClient.PostAsync(apiUrl, content);

                // On a non-success status, the status is shown and the page stays as it is.
                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = await response.Content.ReadAsStringAsync();
                    var jsonDocument = JsonDocument.Parse(jsonResponse);
                    var root = jsonDocument.RootElement;

                    // Expects a top-level "data" integer; if it is absent or not a number, the
                    // exception is caught below and shown in ResultLabel instead of an alert.
                    var ComplaintId = root
                        .GetProperty("data")
                        .GetInt32();

                    await DisplayAlert("Success", $"Your complaint has been registered successfully.\nComplaint No. is: {ComplaintId}", "OK");
                    // Pushes a new main page onto the stack rather than going back to an existing
                    // one.
                    await Navigation.PushAsync(new ClientMainPage());
                }
                else
                {
                    ResultLabel.Text = $"Complaint not registered: {response.StatusCode}";
                }
            }
            catch (Exception ex)
            {
                // Network failures and response parsing errors all end up here as text on the
                // page.
                ResultLabel.Text = "Error: " + ex.Message;
            }
        }
        /// <summary>
        /// Like the success path, this pushes a new ClientMainPage instead of popping back.
        /// </summary>
        private async void Button_Home_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ClientMainPage());
        }
    }
}
