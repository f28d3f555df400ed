// Stand-in for a phone: starts the app in a text screen and reads typed taps from the console.
// Usage: PhoneHost API_URL [--location LAT,LON]
namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--location");
            var phone = new Phone(args.Length > 0 ? args[0] : "http://127.0.0.1:5080", at >= 0 ? args[at + 1] : null);
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    phone.Do(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"!! {ex.GetType().Name}: {ex.Message}");
                }
                Console.Write(phone.Screen());
            }
        }
    }
}
