/*
 * Data shapes for several complaint-related API replies. Each record type comes with two wrappers:
 * an Outer type whose Data string holds serialized JSON, and an ApiResponse type whose Table list
 * is what that string decodes to. A reply is therefore deserialized twice, first into the Outer
 * type and then Data into the ApiResponse type. The view models use FirmName and ForwardComplaint
 * this way. No property carries a serialization attribute, so JSON keys must match property names,
 * case-insensitively where the caller enables that option.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MauiApp1.Models
{
    public class ComplaintFeedback
    {
        public string ComplaintId { get; set; }
        /// <summary>
        /// Lower-case like its key, so it binds by exact name even without case-insensitive
        /// matching.
        /// </summary>
        public double rating { get; set; }
        public string Remarks { get; set; }
    }

    public class ApiResponseComplaintFeedback
    {
        public List<ComplaintFeedback> Table { get; set; }
    }

    public class OuterResponseComplaintFeedback
    {
        public string Data { get; set; }
    }

    public class ComplaintInformation
    {
        public int ComplaintID { get; set; }
        public string CategoryName { get; set; }
        public string SubCategoryName { get; set; }
        public string Com_Remarks { get; set; }
        /// <summary>
        /// System.Text.Json expects an ISO 8601 style date string for this field and throws on
        /// other formats.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string Com_Status { get; set; }
        public string EnggName { get; set; }
        public int UserID { get; set; }
    }

    public class ApiResponseCleintComplaintInfo
    {
        public List<ComplaintInformation> Table { get; set; }
    }

    public class OuterResponseCleintComplaintInfo
    {
        public string Data { get; set; }
    }

    public class ComplaintSubCategory
    {
        public int SubCategoryID { get; set; }
        public string SubCategoryName { get; set; }
        /// <summary>
        /// Nullable, so a JSON null here deserializes without error.
        /// </summary>
        public int? bal { get; set; }
    }

    public class ApiResponseSubCategory
    {
        public List<ComplaintSubCategory> Table { get; set; }
    }

    public class OuterResponseSubCategory
    {
        public string Data { get; set; }
    }

    public class EnggAcceptComplaint
    {
        public int ComplaintID { get; set; }
        public string Comname { get; set; }
        public string ComAddress { get; set; }
        public string SubCategoryName { get; set; }
        public string Com_Remarks { get; set; }
    }

    public class ApiResponseEnggAcceptComplaint
    {
        public List<EnggAcceptComplaint> Table { get; set; }
    }

    public class OuterResponseEnggAcceptComplaint
    {
        public string Data { get; set; }
    }

    public class EnggUpdateProfile
    {
        public int Id { get; set; }
        public string CategoryName { get; set; }
    }

    public class ApiResponseEnggUpdate
    {
        public List<EnggUpdateProfile> Table { get; set; }
    }

    public class OuterResponseEnggUpdate
    {
        public string Data { get; set; }
    }

    /// <summary>
    /// Item type of the firm dropdown lists in both the engineer update and firm name view models.
    /// </summary>
    public class FirmName
    {
        public int Id { get; set; }
        public string Comname { get; set; }
    }
    public class ApiResponseFirmName
    {
        public List<FirmName> Table { get; set; }
    }
    public class OuterResponseFirmName
    {
        public string Data { get; set; }
    }

    public class ForwardComplaint
    {
        /// <summary>
        /// Numeric, so a quoted number in the JSON fails deserialization under default number
        /// handling.
        /// </summary>
        public int ComplaintID { get; set; }
        public string Comname { get; set; }
        public string ComAddress { get; set; }
        public string SubCategoryName { get; set; }
        public string Com_Remarks { get; set; }
        public string Com_Status { get; set; }
    }
    public class ApiResponseForwardComplaint
    {
        public List<ForwardComplaint> Table { get; set; }
    }
    public class OuterResponseForwardComplaint
    {
        public string Data { get; set; }
    }
}
