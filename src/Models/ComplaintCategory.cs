/*
 * Category record plus the two envelope types through which the engineer update view model decodes
 * its category list, Data first and then Table.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MauiApp1.Models
{
    public class ComplaintCategory
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
    }
    public class ApiResponseCategory
    {
        public List<ComplaintCategory> Table { get; set; }
    }
    public class OuterResponseCategory
    {
        public string Data { get; set; }
    }
}
