/*
 * User record as returned for login, with the usual pair of wrappers: the outer one carries a Data
 * string, and the inner one's Table lists these records.
 */
namespace MauiApp1.Models
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    public class UserLoginResult
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Role { get; set; }
        public string Conpersonname { get; set; }
        public string Contactpernumber { get; set; }
    }

    public class ApiResponse
    {
        public List<UserLoginResult> Table { get; set; }
    }

    public class OuterResponse
    {
        public string Data { get; set; } // This will be the serialized `ApiResponse` object
    }
}
