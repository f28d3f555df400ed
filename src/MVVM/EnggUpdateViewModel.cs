/*
 * Backs a view with two bindable lists, complaint categories and firms, each paired with a
 * selected item. The constructor sets both lists to empty collections and then starts one HTTP GET
 * per list without awaiting it, so each list is filled later, when its response arrives. Each
 * loader reads a JSON envelope whose Data string is itself JSON holding a Table array. It then
 * swaps in a new collection, and the setter raises PropertyChanged so bound controls rebind.
 * Failures are written to the console and leave the list as it was.
 */
using MauiApp1.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;

namespace MauiApp1.MVVM
{
    public class EnggUpdateViewModel : BindableObject
    {
        private ObservableCollection<ComplaintCategory> _categories;
        private ComplaintCategory _selectedCategory;
        private ObservableCollection<FirmName> _firmName;
        private FirmName _selectedFirmName;

        public ObservableCollection<ComplaintCategory> Categories
        {
            get => _categories;
            // The loaders replace the whole collection rather than editing its items, so this
            // notification is the only way bound views learn of new data.
            set { _categories = value; OnPropertyChanged(nameof(Categories)); }
        }

        public ComplaintCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged(nameof(SelectedCategory));
            }
        }
        /// <summary>
        /// One client serves both loaders, whose requests can be in flight at the same time.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        public EnggUpdateViewModel()
        {
            // Each list is set before its loader starts, so bindings see an empty collection
            // rather than null until data arrives.
            Categories = new ObservableCollection<ComplaintCategory>();
            // Not awaited: the loader runs until its first await and then returns here, so the
            // category and firm requests overlap.
            LoadComplaintCategories();

            FirmName = new ObservableCollection<FirmName>();
            LoadFirmName();
        }

        private async void LoadComplaintCategories()
        {
            var apiUrl = $"{Client.ApiService.BaseUrl}/API/BindComplaintCategory";

            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    // First pass: the body is an envelope whose Data property holds a JSON string.
                    // Case-insensitive matching lets a key such as data fill Data.
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseCategory>(
                        json,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                    );

                    // A null envelope or missing Data ends the method silently, leaving Categories
                    // unchanged and logging nothing.
                    if (outerResponse?.Data != null)
                    {
                        var apiResponse = JsonSerializer.Deserialize<ApiResponseCategory>(
                            outerResponse.Data,
                            new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                        );

                        // A null Table yields an empty collection, so a Data of {"Table":null}
                        // replaces the list with an empty one instead of assigning null.
                        Categories = new ObservableCollection<ComplaintCategory>(
                            apiResponse?.Table ?? new List<ComplaintCategory>()
                        );
                        return;
                    }
                }
                else
                {
                    // Thrown only to reach the catch below, so a non-success status is logged the
                    // same way as a network or JSON error.
                    throw new Exception($"API Error: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching complaint categories: " + ex.Message);
            }
        }
        public ObservableCollection<FirmName> FirmName
        {
            get => _firmName;
            set { _firmName = value; OnPropertyChanged(nameof(FirmName)); }
        }

        public FirmName SelectedFirmName
        {
            get => _selectedFirmName;
            set
            {
                _selectedFirmName = value;
                OnPropertyChanged(nameof(SelectedFirmName));
            }
        }

        private async void LoadFirmName()
        {
            var apiUrl = $"{Client.ApiService.BaseUrl}/API/GetFirmDropdown";

            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseFirmName>(
                        json,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                    );

                    if (outerResponse?.Data != null)
                    {
                        // Same two-pass decode as the category loader, but it fills FirmName.
                        var apiResponse = JsonSerializer.Deserialize<ApiResponseFirmName>(
                            outerResponse.Data,
                            new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                        );

                        FirmName = new ObservableCollection<FirmName>(
                            apiResponse?.Table ?? new List<FirmName>()
                        );
                        return;
                    }
                }
                else
                {
                    throw new Exception($"API Error: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching complaint categories: " + ex.Message);
            }

        }


    }
}
