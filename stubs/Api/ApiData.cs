// Stand-in for the app's REST server: the data it keeps, in memory, with the starting accounts.
namespace Api
{
    public class Firm { public int Id; public string Comname; public string ComAddress; }

    public class User
    {
        public int Id; public int FirmId; public string Email; public string Password;
        public string Role; public string Conpersonname; public string Contactpernumber;
    }

    public class Category { public int CategoryID; public string CategoryName; }

    public class SubCategory { public int SubCategoryID; public int CategoryID; public string SubCategoryName; public int Balance; }

    public class Complaint
    {
        public int ComplaintID; public int CategoryID; public int SubCategoryID; public string Description;
        public int ClientId; public int EnggId; public string Status; public DateTime CreatedDate;
        public double? Rating; public string Feedback;
    }

    public record IssueStock(int Id, int IssueQuantity, double Latitude, double Longitude, int EnggId, int ComplaintID);

    public class ApiData
    {
        public List<Firm> Firms = new()
        {
            new Firm { Id = 1, Comname = "Sunrise Traders", ComAddress = "12 Market Road" },
            new Firm { Id = 2, Comname = "Bluewater Foods", ComAddress = "4 Harbour Lane" },
        };

        public List<User> Users = new()
        {
            new User { Id = 1, Email = "admin@example.com", Password = "admin123", Role = "admin", Conpersonname = "Asha Admin", Contactpernumber = "9000000001" },
            new User { Id = 2, Email = "engg@example.com", Password = "engg123", Role = "engg", Conpersonname = "Ravi Engineer", Contactpernumber = "9000000002" },
            new User { Id = 3, FirmId = 1, Email = "client@example.com", Password = "client123", Role = "client", Conpersonname = "Meera Client", Contactpernumber = "9000000003" },
        };

        public List<Category> Categories = new()
        {
            new Category { CategoryID = 1, CategoryName = "Electrical" },
            new Category { CategoryID = 2, CategoryName = "Plumbing" },
            new Category { CategoryID = 3, CategoryName = "Network" },
        };

        public List<SubCategory> SubCategories = new()
        {
            new SubCategory { SubCategoryID = 1, CategoryID = 1, SubCategoryName = "Wiring", Balance = 10 },
            new SubCategory { SubCategoryID = 2, CategoryID = 1, SubCategoryName = "Fan", Balance = 4 },
            new SubCategory { SubCategoryID = 3, CategoryID = 1, SubCategoryName = "Switch Board", Balance = 8 },
            new SubCategory { SubCategoryID = 4, CategoryID = 2, SubCategoryName = "Tap", Balance = 6 },
            new SubCategory { SubCategoryID = 5, CategoryID = 2, SubCategoryName = "Pipe", Balance = 12 },
            new SubCategory { SubCategoryID = 6, CategoryID = 2, SubCategoryName = "Drain", Balance = 3 },
            new SubCategory { SubCategoryID = 7, CategoryID = 3, SubCategoryName = "Router", Balance = 5 },
            new SubCategory { SubCategoryID = 8, CategoryID = 3, SubCategoryName = "Cable", Balance = 20 },
        };

        public List<Complaint> Complaints = new();

        public List<IssueStock> IssuedStock = new();
    }
}
