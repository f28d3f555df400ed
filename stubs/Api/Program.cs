// Stand-in for the app's REST server: every /API endpoint the app calls, doing its work on the
// in-memory ApiData. A list answers {"data": "<JSON text of {"Table": [rows]}>"}, a write {"data": n}.
using System.Text.Json;

namespace Api
{
    public static class ApiServer
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--urls");
            var app = Start(at >= 0 ? args[at + 1] : "http://127.0.0.1:5080");
            Console.WriteLine($"API stand-in listening on {string.Join(", ", app.Urls)}");
            app.WaitForShutdown();
        }

        static IResult Table(IEnumerable<object> rows) =>
            Results.Json(new { data = JsonSerializer.Serialize(new { Table = rows }) });

        static IResult Count(int n) => Results.Json(new { data = n });

        /// <summary>
        /// Starts the server on the given URL and returns once it listens; ApiData is its singleton.
        /// </summary>
        public static WebApplication Start(string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<ApiData>();
            var app = builder.Build();
            app.Urls.Add(url);
            var api = app.MapGroup("/API");

            api.MapPost("/GetLoginAuth", (ApiData db, LoginIn l) =>
                Table(db.Users.Where(u => u.Email == l.email && u.Password == l.passowrd)
                    .Select(u => new { u.Id, u.Email, u.Role, u.Conpersonname, u.Contactpernumber })));

            api.MapPost("/SaveClientProfile", (ApiData db, ProfileIn p) =>
            {
                if (db.Users.Any(u => u.Email == p.Email)) return Count(0);
                var user = new User
                {
                    Id = db.Users.Max(u => u.Id) + 1, FirmId = p.FirmId, Email = p.Email, Password = p.Password,
                    Role = "client", Conpersonname = p.Conpersonname, Contactpernumber = p.Contactpernumber
                };
                db.Users.Add(user);
                return Count(user.Id);
            });

            api.MapGet("/GetFirmDropdown", (ApiData db) => Table(db.Firms.Select(f => new { f.Id, f.Comname })));

            api.MapGet("/BindComplaintCategory", (ApiData db) =>
                Table(db.Categories.Select(c => new { c.CategoryID, c.CategoryName })));

            api.MapGet("/BindComplaintSubCategory", (ApiData db, string CategoryName) =>
                Table(db.SubCategories
                    .Where(s => db.Categories.Any(c => c.CategoryID == s.CategoryID && c.CategoryName == CategoryName))
                    .Select(s => new { s.SubCategoryID, s.SubCategoryName })));

            api.MapPost("/SaveClientComplaint", (ApiData db, ComplaintIn c) =>
            {
                var complaint = new Complaint
                {
                    ComplaintID = db.Complaints.Count + 1, CategoryID = c.CategoryID, SubCategoryID = c.SubCategoryID,
                    Description = c.Description, ClientId = c.LgnCode, Status = "Pending", CreatedDate = DateTime.Now,
                    EnggId = db.Users.First(u => u.Role == "engg").Id
                };
                db.Complaints.Add(complaint);
                return Count(complaint.ComplaintID);
            });

            api.MapGet("/BindClientComplaintGrid", (ApiData db, string UserID) =>
                Table(db.Complaints.Where(c => c.ClientId.ToString() == UserID).Select(c => new
                {
                    c.ComplaintID,
                    db.Categories.First(k => k.CategoryID == c.CategoryID).CategoryName,
                    db.SubCategories.First(s => s.SubCategoryID == c.SubCategoryID).SubCategoryName,
                    Com_Remarks = c.Description, c.CreatedDate, Com_Status = c.Status,
                    EnggName = db.Users.First(u => u.Id == c.EnggId).Conpersonname, UserID = c.ClientId
                })));

            api.MapPost("/InesrtClientComplaintFeedback", (ApiData db, FeedbackIn f) =>
            {
                var complaint = db.Complaints.FirstOrDefault(c => c.ComplaintID.ToString() == f.complaintid);
                if (complaint == null) return Count(0);
                complaint.Rating = f.rating;
                complaint.Feedback = f.remarks;
                return Count(1);
            });

            api.MapGet("/BindEnggAcceptComplaintGrid", (ApiData db, string UserID) =>
                Table(EnggRows(db, UserID, "Pending").Select(r => new { r.ComplaintID, r.Comname, r.ComAddress, r.SubCategoryName, r.Com_Remarks })));

            api.MapPost("/UpdateComplaintStatus", (ApiData db, StatusIn s) => SetStatus(db, s.id, "In Process"));

            api.MapGet("/BindPendingComplaintGrid", (ApiData db, string UserID) => Table(EnggRows(db, UserID, "In Process")));

            api.MapGet("/GetAllComplaintSubCategory", (ApiData db) =>
                Table(db.SubCategories.Select(s => new { s.SubCategoryID, s.SubCategoryName })));

            api.MapGet("/GetSubCategoryBalance", (ApiData db, int SubCategoryID) =>
                Table(db.SubCategories.Where(s => s.SubCategoryID == SubCategoryID).Select(s => new { bal = s.Balance })));

            api.MapPost("/InsertIssueStock", (ApiData db, List<IssueStock> rows) =>
            {
                // Rows of one type are added up first, so two rows cannot each pass on the same stock.
                var wanted = rows.GroupBy(r => r.Id).Select(g => (Stock: db.SubCategories.FirstOrDefault(s => s.SubCategoryID == g.Key), Quantity: g.Sum(r => r.IssueQuantity))).ToList();
                if (wanted.Any(w => w.Stock == null || w.Quantity > w.Stock.Balance))
                    return Results.BadRequest();
                foreach (var w in wanted) w.Stock.Balance -= w.Quantity;
                db.IssuedStock.AddRange(rows);
                foreach (var row in rows) SetStatus(db, row.ComplaintID.ToString(), "Solved");
                return Count(rows.Count);
            });

            api.MapPost("/UpdateClientLogin", (ApiData db, PasswordIn p) =>
            {
                var user = db.Users.FirstOrDefault(u => u.Id.ToString() == p.CleintID);
                if (user == null) return Count(0);
                user.Password = p.CPassword;
                return Count(1);
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static IResult SetStatus(ApiData db, string id, string status)
        {
            var complaint = db.Complaints.FirstOrDefault(c => c.ComplaintID.ToString() == id);
            if (complaint == null) return Count(0);
            complaint.Status = status;
            return Count(1);
        }

        /// <summary>
        /// The engineer's complaints in one status, each with the firm of the client who raised it.
        /// </summary>
        static IEnumerable<EnggRow> EnggRows(ApiData db, string userId, string status) =>
            db.Complaints.Where(c => c.EnggId.ToString() == userId && c.Status == status).Select(c =>
            {
                var firm = db.Firms.FirstOrDefault(f => f.Id == db.Users.First(u => u.Id == c.ClientId).FirmId);
                return new EnggRow(c.ComplaintID, firm?.Comname, firm?.ComAddress,
                    db.SubCategories.First(s => s.SubCategoryID == c.SubCategoryID).SubCategoryName, c.Description, c.Status);
            });
    }

    public record LoginIn(string email, string passowrd);
    public record PasswordIn(string CleintID, string CPassword);
    public record ProfileIn(int FirmId, string Conpersonname, string Contactpernumber, string Email, string Password);
    public record ComplaintIn(int CategoryID, int SubCategoryID, string Description, int LgnCode);
    public record FeedbackIn(string complaintid, string remarks, double rating);
    public record StatusIn(string id);
    public record EnggRow(int ComplaintID, string Comname, string ComAddress, string SubCategoryName, string Com_Remarks, string Com_Status);
}
