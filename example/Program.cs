using System;
using Log;

namespace Example
{
    /// <summary>
    /// Adds the salon whose title is given as the argument, then prints every salon with its id.
    /// The server and database come from LOG_SERVER and LOG_DB.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            string server = Environment.GetEnvironmentVariable("LOG_SERVER") ?? "127.0.0.1,55432";
            string name = Environment.GetEnvironmentVariable("LOG_DB") ?? "Log";
            Database database = new Database(server, name, Environment.UserName, "");

            if (args.Length > 0)
            {
                Exception error = Salon.Add(database, new Salon { Title = args[0] });
                if (error != null)
                {
                    Console.Error.WriteLine(error.Message);
                    return 1;
                }
            }

            Salon[] salons = Salon.GetList(database);
            foreach (Salon salon in salons ?? new Salon[0])
                Console.WriteLine(salon.SalonId + "\t" + salon.Title);
            return 0;
        }
    }
}
