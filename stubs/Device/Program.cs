// Stand-in for the phone: the console that types the user's taps, one command a line.
using System;
using System.IO;

namespace Device
{
    static class Program
    {
        const string Help = "commands: tap ID [N] | menu ITEM | search TEXT | pick TEXT | back | wait SECONDS | quit";

        static void Main(string[] args)
        {
            string dataDir = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "device-data");
            var phone = new Phone(dataDir);
            Console.WriteLine(Help);
            Console.Write(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Console.Write(phone.Run(line));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("! " + ex.Message);
                }
            }
        }
    }
}
