/*
 * Complaint form that loads categories from SQL Server when constructed, reloads sub-categories
 * whenever a category is chosen, and submits both IDs with a description through a stored
 * procedure. The two dictionaries map database IDs to the names shown in the pickers. A selected
 * name is turned back into its ID by searching the matching dictionary, so each handler relies on
 * the previous step having filled it. Every database call opens its own connection and runs
 * synchronously on the calling thread.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace MauiApp1
{
    public partial class FirstPage : ContentPage
    {
        /// <summary>
        /// Integrated Security makes the connection authenticate as the Windows account running the
        /// process, so the string holds no user name or password.
        /// </summary>
        private const string connectionString = "Data Source=sqlserver.example\\SQLEXPRESS;Initial Catalog=Duplex;Persist Security Info=False;Integrated Security=True";

        /// <summary>
        /// Keyed by database ID; name lookups scan the values, so if two categories share a name,
        /// whichever matching entry is enumerated first wins.
        /// </summary>
        private Dictionary<int, string> categories = new Dictionary<int, string>();
        /// <summary>
        /// Cleared and refilled on every category change, so it holds only the sub-categories of
        /// the current category.
        /// </summary>
        private Dictionary<int, string> subCategories = new Dictionary<int, string>();

        public FirstPage()
        {
            InitializeComponent();
            LoadCategories();
        }

        private void LoadCategories()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                var cmd = new SqlCommand("SELECT CategoryID, CategoryName FROM Categories", conn);
                var reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    int id = reader.GetInt32(0);
                    string name = reader.GetString(1);
                    categories[id] = name;
                    categoryPicker.Items.Add(name);
                }
            }
        }

        private void OnCategorySelected(object sender, EventArgs e)
        {
            subCategoryPicker.Items.Clear();
            subCategories.Clear();
            int selectedIndex = categoryPicker.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected; both sub-category collections were
            // already cleared above, so they stay empty.
            if (selectedIndex == -1)
                return;

            int categoryId = -1;
            foreach (var kvp in categories)
            {
                if (kvp.Value == categoryPicker.Items[selectedIndex])
                {
                    categoryId = kvp.Key;
                    break;
                }
            }

            // No category name matched, so no query runs and the sub-category picker stays empty.
            if (categoryId == -1)
                return;

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                var cmd = new SqlCommand("SELECT SubCategoryID, SubCategoryName FROM SubCategories WHERE CategoryID = @CategoryID", conn);
                // Sends the ID as a parameter value rather than putting it into the SQL text.
                cmd.Parameters.AddWithValue("@CategoryID", categoryId);
                var reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    int subCategoryId = reader.GetInt32(0);
                    string subCategoryName = reader.GetString(1);
                    subCategories[subCategoryId] = subCategoryName;
                    subCategoryPicker.Items.Add(subCategoryName);
                }
            }
        }

private void OnSubmitComplaint(object sender, EventArgs e)
{
    if (categoryPicker.SelectedIndex == -1 || subCategoryPicker.SelectedIndex == -1)
    {
        DisplayAlert("Error", "Please select both category and sub-category.", "OK");
        return;
    }

    int categoryId = -1;
    int subCategoryId = -1;

    // Retrieve selected category and subcategory IDs
    foreach (var kvp in categories)
    {
        if (kvp.Value == categoryPicker.Items[categoryPicker.SelectedIndex])
        {
            categoryId = kvp.Key;
            break;
        }
    }

    // Searches only the sub-categories loaded for the currently selected category.
    foreach (var kvp in subCategories)
    {
        if (kvp.Value == subCategoryPicker.Items[subCategoryPicker.SelectedIndex])
        {
            subCategoryId = kvp.Key;
            break;
        }
    }

    string description = descriptionEditor.Text;

    // Insert data into database using the stored procedure
    using (SqlConnection conn = new SqlConnection(connectionString))
    {
        conn.Open();
        var cmd = new SqlCommand("sp_InsertComplaint", conn)
        {
            CommandType = CommandType.StoredProcedure
        };
        cmd.Parameters.AddWithValue("@CategoryID", categoryId);
        cmd.Parameters.AddWithValue("@SubCategoryID", subCategoryId);
        cmd.Parameters.AddWithValue("@Description", description);
        // An exception thrown here leaves the handler before the success alert or the form reset.
        cmd.ExecuteNonQuery();
    }

    DisplayAlert("Success", "Complaint submitted successfully!", "OK");

    // Clear the form
    categoryPicker.SelectedIndex = -1;
    // Only the picker items are cleared; the subCategories dictionary keeps its entries until the
    // next category selection clears it.
    subCategoryPicker.Items.Clear();
    descriptionEditor.Text = string.Empty;
}
    }
}
