// Stand-in for the phone: the console that types the user's taps, one command a line.
using System;
using System.IO;

namespace Device
{
    static class Program
    {
        const string Help = "commands: tap ID [N] | pin N | pref KEY | menu ITEM | search TEXT | pick TEXT | seek ID PROGRESS | back | wait SECONDS | scan TEXT | beacon NAMESPACEHEX INSTANCEHEX | bluetooth on|off | quit";

        static void Main(string[] args)
        {
            string dataDir = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "device-data");
            var phone = new Phone(dataDir);
            try
            {
                Server.MobileServer.Start();
            }
            catch (System.Net.HttpListenerException ex)
            {
                Console.WriteLine("! museum web service: " + ex.Message);
            }
            Console.WriteLine(Help);
            Console.Write(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // A failing command only prints "!" and its message; on a device, an unhandled
                // exception would stop the app.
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
