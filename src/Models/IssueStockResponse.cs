/*
 * Stock issue record with quantity, coordinates and linked complaint, plus the Outer and
 * ApiResponse wrappers used for the same two-pass JSON decoding as the other models.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MauiApp1.Models
{
    public class IssueStock
    {
        public string Id { get; set; }
        public int IssueQuantity { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string EnggId { get; set; }
        public int ComplaintID { get; set; }
    }

    public class ApiResponseIssueStock
    {
        public List<IssueStock> Table { get; set; }
    }

    public class OuterResponseIssueStock
    {
        public string Data { get; set; }
    }
}
