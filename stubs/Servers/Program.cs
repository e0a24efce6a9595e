// Starts the stand-ins from the command line (see the README):
//   StandInServers center <port> <packageDir>    the update center and the analytics collector
//   StandInServers box <serialPort>              the central control box; type "must" or "ask" to
//                                                send its shut-down request
using System;

namespace StandInServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "center")
            {
                using var center = new UpdateCenter(int.Parse(args[1]), args[2]);
                center.Start();
                Console.WriteLine($"update center and collector on {center.Address}; Enter ends it");
                Console.ReadLine();
                return;
            }

            if (args.Length == 2 && args[0] == "box")
            {
                using var box = new CentralControlBox(args[1]);
                box.Start();
                Console.WriteLine($"central control box on {args[1]}; type must or ask, an empty line ends it");
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                {
                    box.SendShutDown(line.Trim() == "must");
                }
                return;
            }

            Console.WriteLine("usage: StandInServers center <port> <packageDir> | box <serialPort>");
        }
    }
}
